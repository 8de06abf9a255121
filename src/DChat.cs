/*
 * Loads chat event definitions from the decrypted "Chat" data into a static table keyed by id, and
 * returns id lists filtered by whether an entry is good.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CChatValue
{
    public int chat;
    public bool isGood;
    public string chatType;
    public int minDuration;
    public int maxDuration;
    public int durationRounding;
    public double minEffect;
    public double maxEffect;
    public double effectRounding;
    public int displayMult;
    public string iconKey;
    public int txt1;
    public bool isHeart;
    public bool isGem;
    public int txt2;
    public string uiBonusType;

    /// <summary>
    /// Columns 1 to 16 map in order onto the fields; numbers are parsed with the invariant culture
    /// and flags with Convert.ToBoolean.
    /// </summary>
    public CChatValue(string[] data)
    {
        this.chat = System.Convert.ToInt32(data[1]);
        this.isGood = System.Convert.ToBoolean(data[2]);
        this.chatType = data[3];
        this.minDuration = System.Convert.ToInt32(data[4]);
        this.maxDuration = System.Convert.ToInt32(data[5]);
        this.durationRounding = System.Convert.ToInt32(data[6]);
        this.minEffect = System.Convert.ToDouble(data[7], System.Globalization.CultureInfo.InvariantCulture);
        this.maxEffect = System.Convert.ToDouble(data[8], System.Globalization.CultureInfo.InvariantCulture);
        this.effectRounding = System.Convert.ToDouble(data[9], System.Globalization.CultureInfo.InvariantCulture);
        this.displayMult = System.Convert.ToInt32(data[10]);
        this.iconKey = data[11];
        this.txt1 = System.Convert.ToInt32(data[12]);
        this.isHeart = System.Convert.ToBoolean(data[13]);
        this.isGem = System.Convert.ToBoolean(data[14]);
        this.txt2 = System.Convert.ToInt32(data[15]);
        this.uiBonusType = data[16];
    }
}

public class CChatComparer : IEqualityComparer<CChatKey>
{
    public bool Equals(CChatKey x, CChatKey y)
    {
        return x.id == y.id;
    }
    public int GetHashCode(CChatKey obj)
    {
        return obj.id.GetHashCode();
    }
}

public class DChat
{
	public static Dictionary<CChatKey, CChatValue> chatTable = new Dictionary<CChatKey, CChatValue>(new CChatComparer());

	public static void LoadData()
	{
		chatTable.Clear();
		string text = DData.DecryptData("Chat");
		string[] lines = text.Split(new char[]
		{
			'\n',
			'\r'
		});
		// Starts at 1 to skip the header; empty entries from CRLF splitting are skipped.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length != 0)
			{
				string[] data = lines[i].Split(new char[]
				{
					'|'
				});
				CChatKey key = new CChatKey(data);
				CChatValue value = new CChatValue(data);
				DChat.chatTable.Add(key, value);
			}
		}
	}

    /// <summary>
    /// type 1 returns good entries only, type 2 bad entries only, and any other value returns all
    /// of them. A "perks08" bonus above zero forces good entries only, whatever the type.
    /// </summary>
    public static List<string> GetChatIdList(int type = 0)
    {
        List<string> list = new List<string>();
        if (CBonus.instance.perkBonusList["perks08"] > 0d)
        {
            list = (from c in chatTable
                    where c.Value.isGood
                    select c.Key.id).ToList<string>();
        }
        else if (type == 1)
        {
            list = (from c in chatTable
                    where c.Value.isGood
                    select c.Key.id).ToList<string>();
        }
        else if (type == 2)
        {
            list = (from c in chatTable
                    where !c.Value.isGood
                    select c.Key.id).ToList<string>();
        }
        else
        {
            list = (from c in chatTable
                    select c.Key.id).ToList<string>();
        }
        return list;
    }
}

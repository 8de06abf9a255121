/*
 * Loads the "SpinRewardMaster" table into a static dictionary keyed by id, each row holding two
 * integer text ids, an amount and a bonus JSON string. Icons come from an array on the scene
 * object that registers itself in Awake, so icon lookups need that object to be awake. Reward JSON
 * may come from this table or from the shop table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CSpinRewardKey
{
    public string id;

    public CSpinRewardKey(string[] data)
    {
        this.id = data[0];
    }

    public CSpinRewardKey(string id)
    {
        this.id = id;
    }
}

public class CSpinRewardValue
{
    public int text1;
    public int text2;
    public double amount;
    public string bonusJSON;

    public CSpinRewardValue(string[] data)
    {
        this.text1 = System.Convert.ToInt32(data[1]);
        this.text2 = System.Convert.ToInt32(data[2]);
        this.amount = System.Convert.ToDouble(data[3], System.Globalization.CultureInfo.InvariantCulture);
        this.bonusJSON = data[4];
    }

    public string GetFinalText()
    {
        // Looks up the text2 string and replaces each "[Amount]" with the amount formatted by
        // CConverter.ToFormatString with argument 2. text1 is not used here.
        return CLocalization.instance.GetStringWithID(text2, string.Empty).Replace("[Amount]", CConverter.ToFormatString(amount, 2, false));
    }
}

public class CSpinRewardComparer : IEqualityComparer<CSpinRewardKey>
{
    public bool Equals(CSpinRewardKey x, CSpinRewardKey y)
    {
        return x.id == y.id;
    }
    public int GetHashCode(CSpinRewardKey obj)
    {
        return obj.id.GetHashCode();
    }
}

public class DSpinRewardMaster : MonoBehaviour
{
    public static Dictionary<CSpinRewardKey, CSpinRewardValue> spinRewardTable = new Dictionary<CSpinRewardKey, CSpinRewardValue>(new CSpinRewardComparer());

    public CSpriteRespository[] spinRewardIcons;

    private static DSpinRewardMaster instance = null;

    private void Awake()
    {
        instance = this;
    }

    public static void LoadData()
    {
        spinRewardTable.Clear();
        string text = DData.DecryptData("SpinRewardMaster");
        string[] lines = text.Split(new char[] { '\n', '\r' });
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] data = lines[i].Split(new char[] { '|' });
            spinRewardTable.Add(new CSpinRewardKey(data), new CSpinRewardValue(data));
        }
    }

    public static CSpriteRespository GetSpinRewardIcon(string key)
    {
        // First throws InvalidOperationException when no icon has that name, unlike
        // GetSouvenirBonusIcon, which returns null.
        return instance.spinRewardIcons.First(s => s.name == key);
    }

    public static string GetRewardJSON(string key)
    {
        // Ids starting with "perks" are read from DShopMaster, so such ids in this table are never
        // returned by this method. An id missing from the table it is routed to throws
        // KeyNotFoundException.
        if (key.StartsWith("perks"))
            return DShopMaster.shopTable[new CShopMasterKey(key)].bonusJSON;

        return spinRewardTable[new CSpinRewardKey(key)].bonusJSON;
    }
}

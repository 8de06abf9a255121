/*
 * Loads achievement definitions from the decrypted "Achievement" data into a static table and
 * answers lookups on it. Each non-empty line after the header is split on '|' into a key and a
 * CAchievementValue, with five tiers of amounts, rewards and platform achievement ids.
 * GetDescriptionText fills the [Amount] placeholder for a star tier. The star sprites come from
 * the instance registered in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CAchievementValue
{
    public int title;
    public int description;
    public double[] amounts;
    public double[] rewards;
    public double defaultValue;
    public bool needFormating;
    public bool isProgressive;
    public bool isReset;
    public string[] googleAchIds;
    public string[] appleAchIds;

    /// <summary>
    /// Column layout: 1 title id, 2 description id, 3 to 7 amounts, 8 to 12 rewards, 13 default, 14
    /// to 16 flags, 17 to 21 Google ids, 22 to 26 Apple ids, so a row needs at least 27 fields.
    /// Numbers are parsed with the invariant culture, so "1.5" reads the same in every locale.
    /// </summary>
    public CAchievementValue(string[] data)
    {
        this.title = System.Convert.ToInt32(data[1]);
        this.description = System.Convert.ToInt32(data[2]);
        this.amounts = new double[5];
        for (int i = 3; i < 8; i++)
        {
            this.amounts[i - 3] = System.Convert.ToDouble(data[i], System.Globalization.CultureInfo.InvariantCulture);
        }
        this.rewards = new double[5];
        for (int i = 8; i < 13; i++)
        {
            this.rewards[i - 8] = System.Convert.ToDouble(data[i], System.Globalization.CultureInfo.InvariantCulture);
        }
        this.defaultValue = System.Convert.ToDouble(data[13], System.Globalization.CultureInfo.InvariantCulture);
        this.needFormating = System.Convert.ToBoolean(data[14]);
        this.isProgressive = System.Convert.ToBoolean(data[15]);
        this.isReset = System.Convert.ToBoolean(data[16]);
        this.googleAchIds = new string[5];
        for (int i = 17; i < 22; i++)
        {
            this.googleAchIds[i - 17] = data[i];
        }
        this.appleAchIds = new string[5];
        for (int i = 22; i < 27; i++)
        {
            this.appleAchIds[i - 22] = data[i];
        }
    }
}

/// <summary>
/// Keys are equal when their ids match; no other field is compared.
/// </summary>
public class CAchievementComparer : IEqualityComparer<CAchievementKey>
{
    public bool Equals(CAchievementKey x, CAchievementKey y)
    {
        return x.id == y.id;
    }
    public int GetHashCode(CAchievementKey obj)
    {
        return obj.id.GetHashCode();
    }
}

public class DAchievement : MonoBehaviour
{
    private const int MAX_STAR_VALUE = 5;
    public static Dictionary<CAchievementKey, CAchievementValue> achievementTable = new Dictionary<CAchievementKey, CAchievementValue>(new CAchievementComparer());

    public CSpriteRespository starOn;
    public CSpriteRespository starOff;

    private static DAchievement instance = null;

    private void Awake()
    {
        instance = this;
    }

    public static void LoadData()
    {
        achievementTable.Clear();
        string text = DData.DecryptData("Achievement");
        // Splitting on both '\n' and '\r' turns each CRLF into an empty entry, which the length
        // check skips; index 0 is the header line.
        string[] lines = text.Split(new char[] { '\n', '\r' });
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] data = lines[i].Split(new char[] { '|' });
            CAchievementKey key = new CAchievementKey(data);
            CAchievementValue value = new CAchievementValue(data);
            // A duplicate id makes Add throw.
            achievementTable.Add(key, value);
        }
    }

    public static string[] GetResetKeys()
    {
        // Returns the ids of achievements whose isReset flag is set.
        return achievementTable.Where(a => a.Value.isReset).Select(a => a.Key.id).ToArray();
    }

    public static string GetDescriptionText(CAchievementKey key, int star)
    {
        CAchievementValue value = achievementTable[key];
        // Star is clamped to the top tier index 4, so star 5 uses amounts[4]; negative values are
        // not clamped.
        if (star >= MAX_STAR_VALUE)
        {
            star = MAX_STAR_VALUE - 1;
        }
        string data = CLocalization.instance.GetStringWithID(value.description, string.Empty);
        if (data.Contains("[Amount]"))
        {
            if (value.needFormating)
            {
                // With needFormating the amount goes through CConverter.ToFormatString; otherwise
                // the double's default ToString is used.
                data = data.Replace("[Amount]", CConverter.ToFormatString(value.amounts[star], 2, false));
            }
            else
            {
                data = data.Replace("[Amount]", value.amounts[star].ToString());
            }
        }
        return data;
    }

    public static CSpriteRespository GetStarOn()
    {
        // Requires an instance to have run Awake.
        return instance.starOn;
    }

    public static CSpriteRespository GetStarOff()
    {
        return instance.starOff;
    }
}

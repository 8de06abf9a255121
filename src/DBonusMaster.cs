/*
 * Loads bonus display rules keyed by their first column and uses them to turn raw bonus values
 * into display strings.
 */
using System.Collections.Generic;

public class CBonusMasterValue
{
    public string prefix;
    public string postfix;
    public double addition;
    public double multiplier;
    public bool isPauseWhenPopup;

    /// <summary>
    /// Columns: 1 prefix, 2 postfix, 3 addition, 4 multiplier, 5 pause flag; numbers are parsed
    /// with the invariant culture.
    /// </summary>
    public CBonusMasterValue(string[] data)
    {
        this.prefix = data[1];
        this.postfix = data[2];
        this.addition = System.Convert.ToDouble(data[3], System.Globalization.CultureInfo.InvariantCulture);
        this.multiplier = System.Convert.ToDouble(data[4], System.Globalization.CultureInfo.InvariantCulture);
        this.isPauseWhenPopup = System.Convert.ToBoolean(data[5]);
    }
}

public class DBonusMaster
{
	public static Dictionary<string, CBonusMasterValue> bonusMasterTable = new Dictionary<string, CBonusMasterValue>();

    public static void LoadData()
    {
        bonusMasterTable.Clear();
        string text = DData.DecryptData("BonusMaster");
        string[] lines = text.Split(new char[] { '\n', '\r' });
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] data = lines[i].Split(new char[] { '|' });
            CBonusMasterValue value = new CBonusMasterValue(data);
            // Keyed by data[0]; a duplicate key makes Add throw.
            bonusMasterTable.Add(data[0], value);
        }
    }

    /// <summary>
    /// Computes value * multiplier + addition and wraps it in prefix and postfix. Example:
    /// multiplier 100, addition 0, prefix "+", postfix "%" and value 0.25 give "+", then the
    /// formatted 25, then "%".
    /// </summary>
    public static string GetBonusStringFormat(string bonusType, double value)
    {
        CBonusMasterValue bonusValue = bonusMasterTable[bonusType];
        double bonusValueCalculation = value * bonusValue.multiplier + bonusValue.addition;
        return string.Format("{0}{1}{2}", bonusValue.prefix, CConverter.ToFormatString(bonusValueCalculation, 2, false), bonusValue.postfix);
    }
}

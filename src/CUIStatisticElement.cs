/*
 * Displays one statistic row. On first use it caches the table entry for statisticKey, then writes
 * the localized description and formats the current value from CStatistic by the entry's
 * conversionType.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIStatisticElement : MonoBehaviour
{
    public string statisticKey;
    CStatisticValue statisticValue;
    
    public Text descriptionText;
    public Text valueText;

    public void UpdateData()
    {
        if (statisticValue == null)
        {
            statisticValue = DStatistic.statisticTable[new CStatisticKey(statisticKey)];
        }

        descriptionText.text = CLocalization.instance.GetStringWithID(statisticValue.description, string.Empty);
        if (statisticValue.conversionType == "Time")
        {
            // The value is cast to whole seconds first, so 59.9 shows as 59.
            valueText.text = CConverter.ToTimeFormat((int)CStatistic.instance.statisticData[statisticKey]);
        }
        else if (statisticValue.conversionType == "Percent")
        {
            valueText.text = CConverter.ToPercentageString(CStatistic.instance.statisticData[statisticKey], 2);
        }
        else if (statisticValue.conversionType == "LPConverter")
        {
            valueText.text = CConverter.ToFormatString(CStatistic.instance.statisticData[statisticKey], 3, false);
        }
        else
        {
            valueText.text = CStatistic.instance.statisticData[statisticKey].ToString();
        }
    }
}

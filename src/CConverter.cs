/*
 * Static helpers that turn numbers, percentages, durations and formula placeholders into display
 * text and adjust text case and line breaks.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public class CConverter
{
	/* 1234567 -> "1.23 M" with the units of DLoveCurrency (1 unit = 1000 of the one before) */
	public static string ToFormatString(double value, int digits, bool isAbsolute = false)
	{
		if (isAbsolute)
		{
			value = Math.Abs(value);
		}

		// The '#' digits drop trailing zeros, so 1.20 prints as 1.2.
		string format = "0." + new string('#', digits);
		int unitIndex = -1;
		// unitIndex stays −1 below 1000; each division by 1000 moves one unit up, stopping at the
		// last unit so larger values keep more than three digits: 1234567 divides twice, giving
		// index 1.
		while (Math.Abs(value) >= 1000d && unitIndex < DLoveCurrency.GetCurrencyLength() - 1)
		{
			value /= 1000d;
			unitIndex++;
		}

		if (unitIndex < 0)
		{
			return value.ToString(format);
		}
		return string.Format("{0} {1}", value.ToString(format), DLoveCurrency.loveCurrency[unitIndex]);
	}

	public static string ToPercentageString(double value, int digits)
	{
		return string.Format("{0}%", (value * 100d).ToString("0." + new string('#', digits)));
	}

	public static string ToFirstLetterUpper(string text)
	{
		if (text.Length == 0)
		{
			return text;
		}
		return char.ToUpper(text[0]) + text.Substring(1);
	}

	public static string ToTitleCase(string text)
	{
		// Lowercased first because ToTitleCase leaves all-capital words as they are.
		return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLower());
	}

	public static string MakeLineBreak(string text)
	{
		// Turns the two characters backslash and n into a real line break.
		return text.Replace("\\n", "\n");
	}

	/* "1h 05m" from an hour up, else "04m 09s" */
	public static string ToTimeFormat(int seconds)
	{
		int hours = seconds / CConst.cSecondPerHour;
		int minutes = (seconds % CConst.cSecondPerHour) / CConst.cSecondPerMinute;
		if (hours > 0)
		{
			return string.Format("{0}h {1:00}m", hours, minutes);
		}
		return string.Format("{0:00}m {1:00}s", minutes, seconds % CConst.cSecondPerMinute);
	}

	public static string ToTimeFormat(TimeSpan timeSpan)
	{
		return ToTimeFormat((int)timeSpan.TotalSeconds);
	}

	/* "[TotalRate*N]" -> N seconds of the current LP income (in the mini game: the rate kept as "LP_RATE") */
	public static string ProcessStringWithFormula(string text)
	{
		return Regex.Replace(text, @"\[TotalRate\*([0-9.]+)\]", match =>
		{
			double rate = CGame.instance != null ? CGame.instance.GetTotalRate() : CPersistentDynamicData.GetFromDynamicMap("LP_RATE");
			// The multiplier is parsed with the invariant culture, so it always uses a dot;
			// "[TotalRate*30]" with a rate of 10 becomes "300".
			return ToFormatString(rate * double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), 2);
		});
	}
}

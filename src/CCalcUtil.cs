using System;

using UnityEngine;

public class CCalcUtil
{
    /// <summary>
    /// Returns minVal plus a whole number of rounding steps, never above maxVal. rounding must be
    /// nonzero. Example: 10, 40, 15 gives 10, 25 or 40.
    /// </summary>
    public static int GetRandomWithRounding(int minVal, int maxVal, int rounding)
    {
        int stepCount = (maxVal - minVal) / rounding;

        // + 1 since we will erase a fraction when rounding, getting zero: 10 / 15 = 0
        int step = UnityEngine.Random.Range(0, stepCount + 1);

        int value = minVal + step * rounding;

        if (value > maxVal)
        {
            value = maxVal;
        }

        return value;
    }

    public static double GetRandomWithRounding(double minVal, double maxVal, double rounding)
    {
        double stepCount = (maxVal - minVal) / rounding;

        // + 1 since we will erase a fraction when rounding, getting zero: 10 / 15 = 0
        double step = UnityEngine.Random.Range(0, (int)(stepCount + 1));

        double value = minVal + step * rounding;

        if (value > maxVal)
        {
            value = maxVal;
        }

        return value;
    }
}

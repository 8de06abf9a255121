using System;

using UnityEngine;

public class CCalcUtil
{
    public static int GetRandomWithRounding(int minVal, int maxVal, int rounding)
    {
        int test1 = (maxVal - minVal) / rounding;

        // + 1 since we will erase a fraction when rounding, getting zero: 10 / 15 = 0
        int test2 = UnityEngine.Random.Range(0, test1 + 1);

        int test3 = minVal + test2 * rounding;

        if (test3 > maxVal)
        {
            test3 = maxVal;
        }

        return test3;
    }

    public static double GetRandomWithRounding(double minVal, double maxVal, double rounding)
    {
        double test1 = (maxVal - minVal) / rounding;

        // + 1 since we will erase a fraction when rounding, getting zero: 10 / 15 = 0
        double test2 = UnityEngine.Random.Range(0, (int)(test1 + 1));

        double test3 = minVal + test2 * rounding;

        if (test3 > maxVal)
        {
            test3 = maxVal;
        }

        return test3;
    }
}

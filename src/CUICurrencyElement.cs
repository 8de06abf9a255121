/*
 * Fills one conversion row as "1 A : 1000 B" and scales it uniformly by 1 + finalScaleAddition, so
 * 0.15 gives a scale of 1.15.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CUICurrencyElement : MonoBehaviour
{
    public Text text1;
    public Text separator;
    public Text text2;

    public void UpdateElement(float finalScaleAddition, string currency1, string currency2)
    {
        gameObject.transform.localScale = Vector3.one * (1f + finalScaleAddition);
        this.text1.text = String.Format("1 {0}", currency1);
        this.separator.text = ":";
        this.text2.text = String.Format("1000 {0}", currency2);
    }
}

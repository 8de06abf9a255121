/*
 * Fades the Text color back and forth between color1 and color2, each leg lasting animTime
 * seconds, by lerping on the elapsed fraction and reversing direction when a leg ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class CAlphaText : MonoBehaviour
{
    // Components and Objects.
    private Text textObject;

    // Values.
    public Color color1;
    public Color color2;
    public float animTime;

    // Private.
    private float currTick;
    private int transitionState = 1;                // 1 = from 1 to 2, -1 from 2 to 1.

    void Awake()
    {
        textObject = GetComponent<Text>();
    }

	void Update()
    {
        if (currTick < animTime)
        {
            if (transitionState == 1)
            {
                textObject.color = Color.Lerp(color1, color2, currTick / animTime);
            }
            else
            {
                textObject.color = Color.Lerp(color2, color1, currTick / animTime);
            }
        }
        else
        {
            currTick = 0f;
            // Flipping the sign swaps which color the next leg starts from.
            transitionState *= -1;
        }

        currTick += Time.deltaTime;
	}
}

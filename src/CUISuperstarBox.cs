/*
 * Drives one superstar bonus box: an entrance wobble of the star image, a click pulse of the bonus
 * icon and text, and the bonus value label. At most one animation coroutine is tracked, and
 * animationState records which one (1 entrance, 2 click) so ResetAnimation can stop it and restore
 * the transforms it touched. Starting either animation resets the current one first, and disabling
 * the object resets as well. UpdateBonusValue does not touch the animations.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class CUISuperstarBox : MonoBehaviour {

    /// <summary>
    /// UpdateBonusValue recognizes "bn-tap-up", "bn-viewer-up" and "bn-critmult-up"; any other
    /// value displays 0.
    /// </summary>
    public string bonusType;

    public Image starImage;
    public Transform starImageTransform;
    public Text starText;

    public Image bonusImage;
    public Transform bonusImageTransform;
    public Text bonusText;
    public Transform bonusTextTransform;

    int animationState = 0;
    Coroutine animationCoroutine = null;

    /// <summary>
    /// Click pulse timing: icon and text each scale from 1 to 1.5 in 0.4 s and back to 1 in 0.3 s,
    /// with the text starting 0.2 s after the icon.
    /// </summary>
    float clIconTick = 0f;
    float clTextTick = 0f;
    bool clIconDone = false;
    bool clTextDone = false;
    float clScaleUp = 1.5f;
    float clScaleUpDuration = 0.4f;
    float clScaleDownDuration = 0.3f;
    float clTextScaleGapTime = 0.2f;

    /// <summary>
    /// Entrance wobble: rotate to -15 degrees and back, then to +10 and back, 0.2 s per leg.
    /// </summary>
    float enCurrentTick = 0f;
    float enRotateLeftDuration = 0.2f;
    float enRotateLeftValue = -15f;
    float enRotateRightDuration = 0.2f;
    float enRotateRightValue = 10f;
        
    public void IconPointerUp()
    {
        ClickAnimation();
    }

    void ClickAnimation()
    {
        ResetAnimation();

        animationState = 2;
        animationCoroutine = StartCoroutine(ClickAnimationFunction());
    }

    /// <summary>
    /// Animates icon and text in one loop with separate clocks. E.g. at an icon tick of 0.2 s the
    /// scale is 1 + 0.5 × 0.5 = 1.25, and at 0.55 s it is 1.5 - 0.5 × 0.5 = 1.25 on the way down.
    /// The loop ends only when both are done, about 0.9 s in all.
    /// </summary>
    IEnumerator ClickAnimationFunction()
    {
        clIconDone = false;
        clTextDone = false;

        clIconTick = 0f;
        clTextTick = 0f;

        Vector3 tempVec = Vector3.one;

        while (!clIconDone || !clTextDone)
        {
            if (!clIconDone)
            {
                if (clIconTick < clScaleUpDuration)
                {
                    tempVec.x = tempVec.y = 1f + ((clScaleUp - 1f) * (clIconTick / clScaleUpDuration));
                    bonusImageTransform.localScale = tempVec;
                }
                else if (clIconTick < (clScaleUpDuration + clScaleDownDuration))
                {
                    tempVec.x = tempVec.y = clScaleUp - ((clScaleUp - 1f) * ((clIconTick - clScaleUpDuration) / clScaleDownDuration));
                    bonusImageTransform.localScale = tempVec;
                }
                else
                {
                    clIconDone = true;
                    bonusImageTransform.localScale = Vector3.one;
                }
                clIconTick += Time.deltaTime;
            }

            if (!clTextDone)
            {
                // The text's clock runs from the start, but its scaling begins only after the 0.2
                // s gap.
                if (clTextTick >= clTextScaleGapTime)
                {
                    float afterGap = clTextTick - clTextScaleGapTime;
                    if (afterGap < clScaleUpDuration)
                    {
                        tempVec.x = tempVec.y = 1f + ((clScaleUp - 1f) * (afterGap / clScaleUpDuration));
                        bonusTextTransform.localScale = tempVec;
                    }
                    else if (afterGap < (clScaleUpDuration + clScaleDownDuration))
                    {
                        tempVec.x = tempVec.y = clScaleUp - ((clScaleUp - 1f) * ((afterGap - clScaleUpDuration) / clScaleDownDuration));
                        bonusTextTransform.localScale = tempVec;
                    }
                    else
                    {
                        clTextDone = true;
                        bonusTextTransform.localScale = Vector3.one;
                    }
                }

                clTextTick += Time.deltaTime;
            }

            yield return CConst.instance.waitForEndofFrame;
        }
        ResetAnimation();
        yield break;
    }

    public void EntranceAnimation()
    {
        ResetAnimation();

        animationState = 1;
        animationCoroutine = StartCoroutine(EntranceAnimationFunction());
    }

    /// <summary>
    /// Runs four linear legs, and the second leg reuses enRotateLeftDuration. Before each next leg
    /// the star snaps to the exact end angle, since the last frame of a leg may fall short.
    /// </summary>
    IEnumerator EntranceAnimationFunction()
    {
        enCurrentTick = 0.0f;
        starImageTransform.localRotation = Quaternion.identity;

        while (enCurrentTick <= enRotateLeftDuration)
        {
            starImageTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, enRotateLeftValue * (enCurrentTick / enRotateLeftDuration));

            enCurrentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        enCurrentTick = 0.0f;
        starImageTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, enRotateLeftValue);

        while (enCurrentTick <= enRotateLeftDuration)
        {
            starImageTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, enRotateLeftValue - (enRotateLeftValue * (enCurrentTick / enRotateLeftDuration)));

            enCurrentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        enCurrentTick = 0.0f;
        starImageTransform.localRotation = Quaternion.identity;

        while (enCurrentTick <= enRotateRightDuration)
        {
            starImageTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, enRotateRightValue * (enCurrentTick / enRotateRightDuration));

            enCurrentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        enCurrentTick = 0.0f;
        starImageTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, enRotateRightValue);

        while (enCurrentTick <= enRotateRightDuration)
        {
            starImageTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, enRotateRightValue - (enRotateRightValue * (enCurrentTick / enRotateRightDuration)));

            enCurrentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        starImageTransform.localRotation = Quaternion.identity;

        // Clears animationState and the stored coroutine so a later call starts fresh.
        ResetAnimation();
        yield break;
    }

    void OnDisable()
    {
        ResetAnimation();
    }

    /// <summary>
    /// Does nothing when no animation is tracked. Otherwise it stops the coroutine and undoes only
    /// the transforms of the animation that was running.
    /// </summary>
    void ResetAnimation()
    {
        if(animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);

            if (animationState == 1)
            {
                ResetEntranceAnimation();
            }
            else if (animationState == 2)
            {
                ResetClickAnimation();
            }

            animationCoroutine = null;
            animationState = 0;
        }
    }

    void ResetEntranceAnimation()
    {
        starImageTransform.localRotation = Quaternion.identity;
    }

    void ResetClickAnimation()
    {
        bonusImageTransform.localScale = Vector3.one;
        bonusTextTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Looks up the level's row in the superstar table, multiplies the field matching bonusType by
    /// its rate (each rate defaults to 1) and shows the result in DBonusMaster's format. The rate
    /// parameters come in tap, crit multiplier, viewer order.
    /// </summary>
    public void UpdateBonusValue(int level, double tapBonusRate = 1.0f, double critMultBonusRate = 1.0f, double viewerBonusRate = 1.0f)
    {
        CSuperstarValue superstarData = DSuperstar.superstarTable[new CSuperstarKey(level)];
        double bonusValue = 0.0f;

        if (bonusType == "bn-tap-up")
        {
            bonusValue = superstarData.tapBonusValue * tapBonusRate;
        }
        else if (bonusType == "bn-viewer-up")
        {
            bonusValue = superstarData.viewerBonusValue * viewerBonusRate;
        }
        else if (bonusType == "bn-critmult-up")
        {
            bonusValue = superstarData.critMultBonusValue * critMultBonusRate;
        }

        bonusText.text = DBonusMaster.GetBonusStringFormat(bonusType, bonusValue);
    }
}

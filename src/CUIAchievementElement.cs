/*
 * Drives one achievement row in the UI, reading the player's progress for achievementKey from
 * CAchievement and that achievement's targets and rewards from DAchievement. UpdateDisplayElement
 * does a full redraw: it lights one star per earned level, sets the title and description, and
 * puts the progress bar in one of three states (finished, reward claimable, in progress). Two
 * coroutines run the effects: one pops the newest star, and one sweeps a highlight across a full
 * bar. Each redraw stops and resets these coroutines before starting them again.
 * ClaimRewardClicked collects the reward and redraws the row with the star animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CUIAchievementElement : MonoBehaviour
{
    [HideInInspector]
    public string achievementKey;

    public Image[] starImages;
    /// <summary>
    /// Index of the highest lit star, or -1 when none is lit; StarAnim animates this star, and the
    /// next redraw resets it.
    /// </summary>
    private int maxStarProgress = -1;
    public Text titleText;
    public Text descriptionText;
    public Text rewardLabelText;
    public Text rewardValueText;
    public Image rewardIcon;
    public Image barImage;
    public RectTransform bar;
    public RectTransform barHighlightRectTransform;
    public Text barText;

    /// <summary>
    /// Bar width at 100% progress; bar.sizeDelta.x is this value scaled by the progress rate.
    /// </summary>
    private const float MAX_BAR_WIDTH = 278f;
    private const float BAR_HEIGHT = 36.5f;
    private const float HIGHLIGHT_MIN_X = -35f;
    private const float HIGHLIGHT_MAX_X = 285f;
    private Coroutine barHighlightCoroutine;
    private Vector2 currentBarHighlightPos = Vector2.zero;

    private float barMoveDurationMin = 1f;
    private float barMoveDurationMax = 1.5f;
    /// <summary>
    /// Recomputed in BarHighlightAnim as HIGHLIGHT_MAX_X - HIGHLIGHT_MIN_X = 285 - (-35) = 320.
    /// </summary>
    private float barHighlightGap = 320f;
    private WaitForSeconds barIdleDuration = new WaitForSeconds(1f);
    private Coroutine starCoroutine;

    private float starScaleBigDuration = 0.4f;
    private Vector3 starBigScale = Vector3.one * 1.5f;
    private float starScaleNormalDuration = 0.2f;

    public void UpdateRewardLabel(string value)
    {
        rewardLabelText.text = value;
    }

    public void UpdateDisplayElement(bool playStarAnim = false)
    {
        CAchievementProgress process = CAchievement.instance.achievementList[achievementKey];
        CAchievementKey key = new CAchievementKey(achievementKey);
        CAchievementValue dataValue = DAchievement.achievementTable[key];

        // A stopped StarAnim can leave the star half scaled and rotated, so that star is reset to
        // normal before the stars are recomputed.
        if (maxStarProgress > -1)
        {
            //초기화
            starImages[maxStarProgress].transform.localScale = Vector3.one;
            starImages[maxStarProgress].transform.localRotation = Quaternion.identity;
            StopStarCoroutine();
        }

        maxStarProgress = -1;
        // Five stars are shown, so starImages needs at least five entries. Example: starValue 3
        // lights stars 0 to 2 and leaves maxStarProgress at 2. starValue 0 leaves it at -1, which
        // skips the animation.
        for (int ii = 0; ii < 5; ii++)
        {
            if (ii < process.starValue)
            {
                DAchievement.GetStarOn().ApplySpriteRepository(ref starImages[ii]);
                maxStarProgress = ii;
            }
            else
            {
                DAchievement.GetStarOff().ApplySpriteRepository(ref starImages[ii]);
            }
        }

        if (playStarAnim == true && maxStarProgress >= 0)
        {
            // The scale starts at zero so StarAnim can grow the star from nothing.
            starImages[maxStarProgress].transform.localScale = Vector3.zero;
            starImages[maxStarProgress].transform.localRotation = Quaternion.identity;
            StopStarCoroutine();
            starCoroutine = StartCoroutine(StarAnim());
        }

        titleText.text = CLocalization.instance.GetStringWithID(dataValue.title);
        descriptionText.text = DAchievement.GetDescriptionText(key, process.starValue);
        StopBarHighlightAnim();
        float barRate;
        // Five stars means the achievement is finished, so there is no next target: the bar is
        // full and the reward widgets are hidden.
        if (process.starValue >= 5)
        {
            barText.text = string.Format("{0}!", CLocalization.instance.GetStringWithID(900000007).ToUpper());
            barText.raycastTarget = false;
            barHighlightCoroutine = StartCoroutine(BarHighlightAnim());

            barRate = 1f;
            rewardLabelText.enabled = false;
            rewardValueText.enabled = false;
            rewardIcon.enabled = false;
        }
        else if (process.progress >= dataValue.amounts[process.starValue])
        {
            barText.text = string.Format("{0}!", CLocalization.instance.GetStringWithID(900000029).ToUpper());
            // Only the claimable state lets the bar text receive pointer events.
            barText.raycastTarget = true;
            barHighlightCoroutine = StartCoroutine(BarHighlightAnim());

            barRate = 1f;
            rewardLabelText.enabled = true;
            rewardValueText.enabled = true;
            rewardValueText.text = dataValue.rewards[process.starValue].ToString();
            rewardIcon.enabled = true;
        }
        else
        {
            if (dataValue.needFormating == true)
            {
                barText.text = string.Format("{0}/{1}", CConverter.ToFormatString(process.progress, 2), CConverter.ToFormatString(dataValue.amounts[process.starValue], 2));
            }
            else
            {
                barText.text = string.Format("{0}/{1}", process.progress, dataValue.amounts[process.starValue]);
            }
            barText.raycastTarget = false;

            barRate = (float)(process.progress / dataValue.amounts[process.starValue]);
            rewardLabelText.enabled = true;
            rewardValueText.enabled = true;
            rewardValueText.text = dataValue.rewards[process.starValue].ToString();
            rewardIcon.enabled = true;
        }

        // Example: a claimable or finished row has barRate 1, which gives a 278 by 36.5 bar.
        bar.sizeDelta = new Vector2(MAX_BAR_WIDTH * barRate, BAR_HEIGHT);
    }

    /// <summary>
    /// Stops any running sweep and parks the highlight at HIGHLIGHT_MIN_X. The first call caches
    /// the highlight's anchored position, so later x-only writes keep its original y.
    /// </summary>
    private void StopBarHighlightAnim()
    {
        if (barHighlightCoroutine != null)
        {
            StopCoroutine(barHighlightCoroutine);
            barHighlightCoroutine = null;
        }

        if (currentBarHighlightPos == Vector2.zero)
        {
            currentBarHighlightPos = barHighlightRectTransform.anchoredPosition;
        }

        currentBarHighlightPos.x = HIGHLIGHT_MIN_X;
        barHighlightRectTransform.anchoredPosition = currentBarHighlightPos;
    }

    /// <summary>
    /// Loops until StopBarHighlightAnim stops it. One pass moves x linearly from -35 to 285, snaps
    /// to 285 and idles for one second. The duration is drawn once per start, between 1 and 1.5 s.
    /// Example: with a 1.2 s duration, at 0.6 s x = -35 + 320 × 0.5 = 125.
    /// </summary>
    private IEnumerator BarHighlightAnim()
    {
        float barMoveDuration = UnityEngine.Random.Range(barMoveDurationMin, barMoveDurationMax);
        barHighlightGap = HIGHLIGHT_MAX_X - HIGHLIGHT_MIN_X;
        while (true)
        {
            float currentTick = 0f;
            while (currentTick < barMoveDuration)
            {
                currentBarHighlightPos.x = HIGHLIGHT_MIN_X + (barHighlightGap * currentTick / barMoveDuration);
                barHighlightRectTransform.anchoredPosition = currentBarHighlightPos;
                currentTick += Time.deltaTime;
                yield return CConst.instance.waitForEndofFrame;
            }

            currentBarHighlightPos.x = HIGHLIGHT_MAX_X;
            barHighlightRectTransform.anchoredPosition = currentBarHighlightPos;
            yield return barIdleDuration;
        }
    }

    private void StopStarCoroutine ()
    {
        if (starCoroutine != null)
        {
            StopCoroutine(starCoroutine);
            starCoroutine = null;
        }
    }

    /// <summary>
    /// Has two phases. Over 0.4 s the star grows from 0 toward 1.5× and turns one full spin; at 0.2
    /// s it is at scale 0.75 and rotated 180°. Over the next 0.2 s it shrinks from the scale it
    /// reached back to 1.
    /// </summary>
    private IEnumerator StarAnim()
    {
        if (maxStarProgress < 0 || maxStarProgress >= starImages.Length)
        {
            yield break;// Handling while first load
        }

        float currentTick = 0f;
        float rotation = 0f;
        while (currentTick < starScaleBigDuration)
        {
            starImages[maxStarProgress].transform.localScale = starBigScale * currentTick / starScaleBigDuration;
            rotation = (currentTick / starScaleBigDuration * 360f);
            starImages[maxStarProgress].transform.localRotation = Quaternion.Euler(0, 0, rotation);
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        currentTick = 0f;
        starImages[maxStarProgress].transform.localRotation = Quaternion.identity;
        // The first phase exits on the frame before currentTick reaches the duration, so the
        // shrink starts from the scale actually reached rather than exactly 1.5.
        Vector3 currentScale = starImages[maxStarProgress].transform.localScale;
        Vector3 vecGap = currentScale - Vector3.one;
        while (currentTick < starScaleNormalDuration)
        {
            starImages[maxStarProgress].transform.localScale = currentScale - vecGap * currentTick / starScaleNormalDuration;
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        starImages[maxStarProgress].transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Dims the bar while it is pressed; ClaimRewardClicked restores the colour.
    /// </summary>
    public void ClaimRewardPointerDown()
    {
        barImage.color = CConst.instance.whiteDisabled;
    }

    public void ClaimRewardClicked()
    {
        barImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CAchievement.instance.CollectAchievementReward(achievementKey);
        // Redraws with the star animation so the star lit by the collected reward pops in.
        UpdateDisplayElement(true);
    }
}

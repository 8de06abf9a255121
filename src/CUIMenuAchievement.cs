/*
 * Drives the achievement popup. Opening it turns scrolling off, localizes the title and reward
 * label once, refreshes every element and plays the popup animation. SetActiveScrollRect then
 * turns scrolling back on and animates the list toward the element that matches the first
 * completed achievement key. A coroutine does this by moving the content's anchored Y in 210-unit
 * steps per element. Closing dims and then restores the close button, plays a click and pops the
 * menu stack, and HideAchievementPopup and ProcessingStackMenu deactivate the popup and hand
 * control back to CUIMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

public class CUIMenuAchievement : MonoBehaviour
{
    public GameObject achievementPopup;
    public Animator animator;
    public Text popupTitle;
    public ScrollRect achievementScrollRect;
    public RectTransform contentRectTransform;
    public Image closeButtonImage;
    public CUIAchievementElement[] elements;

    private float fromY, toY;
    private float currentTick;
    private const float scrollAnimDuration = 0.25f;

    private Coroutine scrollAnimCoroutine;
    /// <summary>
    /// Index of the element last scrolled to; -1 means none yet, so the next scroll request always
    /// starts an animation.
    /// </summary>
    private int lastFindCompleteIndex = -1;

    public void ShowAchievementPopup()
    {
        // Reset on every opening so the first scroll after reopening runs even when it targets the
        // same element as last time.
        lastFindCompleteIndex = -1;

        achievementScrollRect.enabled = false;
        achievementPopup.SetActive(true);
        InitializeAchievement();

        animator.Play("Achievement-Popup");
    }

    public void SetActiveScrollRect()
    {
        // Turns back on the scroll rect that ShowAchievementPopup turned off, then animates to the
        // first completed achievement.
        achievementScrollRect.enabled = true;
        ScrollToCompleteAchievement();
    }

    public void InitializeAchievement()
    {
        // Stays empty once the popup has been localized, so on later openings the loop skips
        // UpdateRewardLabel but still refreshes each element's display.
        string reward = string.Empty;

        if (!CLocalization.instance.CheckHasLocalized(315000))
        {
            popupTitle.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000020));

            // Reward + Colon
            reward = CConverter.ToTitleCase(string.Format("{0}:",
                CLocalization.instance.GetStringWithID(900000005)));

            CLocalization.instance.SetHasLocalized(315000);
        }

        for (int i = 0; i < elements.Length; i++)
        {
            if (!reward.Equals(string.Empty))
                elements[i].UpdateRewardLabel(reward);

            elements[i].UpdateDisplayElement(false);
        }
    }

    public void ScrollToCompleteAchievement(float delay = 0)
    {
        if (CAchievement.instance.achCompletedKeys.Count > 0)
        {
            string target = CAchievement.instance.achCompletedKeys.Select(a => a.Key.key).First();

            if (scrollAnimCoroutine != null)
                StopCoroutine(scrollAnimCoroutine);

            // Looks up the element whose key matches the first completed key; an unmatched key
            // gives -1, which the coroutine treats as nothing to do.
            int findIndex = FindIndexByName(target);

            if (lastFindCompleteIndex == -1 || findIndex != lastFindCompleteIndex)
            {
                scrollAnimCoroutine = StartCoroutine(LerpScrollContent(FindIndexByName(target), delay));
                lastFindCompleteIndex = findIndex;
            }
        }
    }

    IEnumerator LerpScrollContent(int toIndex, float delay = 0)
    {
        // With no matching element the coroutine ends at once and the content stays where it is.
        if (toIndex < 0) yield break;

        yield return new WaitForSeconds(delay);

        fromY = contentRectTransform.anchoredPosition.y;
        // Each element sits 210 units further down the content, so index 3 gives a target Y of
        // 630.
        toY = 210 * toIndex;

        currentTick = 0;
        float gapY = toY - fromY;

        Vector2 vec = new Vector2(0, fromY);

        while (currentTick < scrollAnimDuration)
        {
            // Linear step: going from 0 to 630, at 0.125 s of the 0.25 s duration Y is 315.
            vec.y = fromY + ((currentTick / scrollAnimDuration) * gapY);
            contentRectTransform.anchoredPosition = vec;
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        // The loop stops before the tick reaches the duration, so the exact final position is set
        // here.
        vec.y = toY;
        contentRectTransform.anchoredPosition = vec;
    }

    int FindIndexByName(string name)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            if (elements[i].achievementKey == name)
                return i;
        }

        return -1;
    }

    public void CloseAchievementPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseAchievementClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Achievement-Hide");
    }

    public void HideAchievementPopup()
    {
        achievementPopup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideAchievementPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
}

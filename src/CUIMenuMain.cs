/*
 * Runs the main menu popup. Opening it localizes the title and button labels once, updates the
 * notification badges for achievements, missions and free spins, and plays the popup animation.
 * Each menu button dims its background and icon on pointer down and restores them on release or
 * click. Most buttons then call GoToMenu, which pushes the named menu onto CUIMenu's stack and
 * plays the hide animation, and a flag lets only the first such navigation after each opening take
 * effect. The rate button instead grants a one-time reward and runs the rate action directly, so
 * the popup stays open.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuMain : MonoBehaviour
{
    public GameObject mainPopup;
    public Animator animator;
    public Image closeButtonImage;
    public Text popupTitle;
    public Text missionText;
    public Image missionButton;
    public Image missionIcon;
    public Image missionNotification;
    public Text missionNotificationText;
    public CShakeScale missionNotificationScript;
    public Text spinText;
    public Image spinButton;
    public Image spinIcon;
    public Image spinNotification;
    public Text spinNotificationText;
    public CShakeScale spinNotificationScript;
    public Text statisticText;
    public Image statisticButton;
    public Image statisticIcon;
    public Text achievementText;
    public Image achievementButton;
    public Image achievementIcon;
    public Image achievementNotification;
    public Text achievementNotificationText;
    public CShakeScale achievementNotificationScript;
    public Text socialText;
    public Image socialButton;
    public Image socialIcon;
    public Text supportText;
    public Image supportButton;
    public Image supportIcon;
    public Text settingText;
    public Image settingButton;
    public Image settingIcon;
    public Text redeemText;
    public Image redeemButton;
    public Image redeemIcon;
    public Text rateText;
    public Image rateButton;
    public Image rateIcon;

    /// <summary>
    /// Set by the first GoToMenu call and cleared in ShowMainPopup; while it is true, button
    /// presses still restore colors but play no sound and push no menu.
    /// </summary>
    bool hasClickAnotherMenu;

    public void ShowMainPopup()
    {
        // Cleared on every opening so that navigation works again once the popup is shown anew.
        hasClickAnotherMenu = false;

        mainPopup.SetActive(true);
        LocalizeMainPopup();
        UpdateNotificationMenuIcon();

        animator.Play("Menu-Popup");
    }

    void LocalizeMainPopup()
    {
        // Labels are written only while the 311000 group is unmarked; later openings keep the
        // texts already set.
        if (!CLocalization.instance.CheckHasLocalized(311000))
        {
            popupTitle.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000016));
            missionText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000017));
            spinText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000018));
            statisticText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000019));
            achievementText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000020));

            socialText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000021));
            supportText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000022));
            settingText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000023));
            redeemText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000052));
            rateText.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(317000005));

            CLocalization.instance.SetHasLocalized(311000);
        }
    }

    public void UpdateNotificationMenuIcon()
    {
        // The achievement badge shows the real count, so 3 gives the text "3"; at zero the badge
        // image, its text and its shake script are all turned off.
        int achCount = CAchievement.instance.NotificationAvailableCount();

        if (achCount > 0)
        {
            achievementNotification.enabled = true;
            achievementNotificationText.enabled = true;
            achievementNotificationText.text = achCount.ToString();
            // The shake component runs only while its badge is visible.
            achievementNotificationScript.enabled = true;
        }
        else
        {
            achievementNotification.enabled = false;
            achievementNotificationText.enabled = false;
            achievementNotificationScript.enabled = false;
        }

        // Mission completion is a yes/no check turned into 0 or 1, so this badge can only ever
        // read "1".
        int missionCompleteCount = CMission.instance.IsMissionCompleted() ? 1 : 0;

        if (missionCompleteCount > 0)
        {
            missionNotification.enabled = true;
            missionNotificationText.enabled = true;
            missionNotificationText.text = missionCompleteCount.ToString();
            missionNotificationScript.enabled = true;
        }
        else
        {
            missionNotification.enabled = false;
            missionNotificationText.enabled = false;
            missionNotificationScript.enabled = false;
        }

        // Free spins work the same way as missions: any available spin shows a badge reading "1",
        // not the number of spins.
        int wheelFreeSpinCount = (CWheelSpin.instance.AnyFreeSpin()) ? 1 : 0;

        if (wheelFreeSpinCount > 0)
        {
            spinNotification.enabled = true;
            spinNotificationText.enabled = true;
            spinNotificationText.text = wheelFreeSpinCount.ToString();
            spinNotificationScript.enabled = true;
        }
        else
        {
            spinNotification.enabled = false;
            spinNotificationText.enabled = false;
            spinNotificationScript.enabled = false;
        }
    }

    public void CloseMainPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    /// <summary>
    /// Closing does not go through GoToMenu, so it works whatever the value of hasClickAnotherMenu,
    /// and it pops a menu rather than pushing one.
    /// </summary>
    public void CloseMainClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Menu-Hide");
    }

    public void HideMainPopup()
    {
        mainPopup.SetActive(false);
    }

    /// <summary>
    /// Deactivates this popup before asking CUIMenu to process its stack, so the stack is handled
    /// with this menu already hidden.
    /// </summary>
    public void ProcessingStackMenu()
    {
        HideMainPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    void GoToMenu(string menuName)
    {
        // Only the first call after opening plays the click, pushes the menu and starts the hide
        // animation.
        if (!hasClickAnotherMenu)
        {
            CSound.instance.PlaySfx("Button-Click", 0f, false);
            CUIMenu.instance.AddStack(menuName);
            PlayHideAnim();
        }

        // Set even when the guard blocked the call, so a second tap before the popup is shown
        // again cannot push another menu.
        hasClickAnotherMenu = true;
    }

    public void MissionMenuPointerDown()
    {
        missionButton.color = CConst.instance.whiteDisabled;
        missionIcon.color = CConst.instance.whiteDisabled;
    }

    public void MissionMenuClicked()
    {
        missionButton.color = CConst.instance.whiteEnabled;
        missionIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Mission");
    }

    public void SpinMenuPointerDown()
    {
        spinButton.color = CConst.instance.whiteDisabled;
        spinIcon.color = CConst.instance.whiteDisabled;
    }

    public void SpinMenuClicked()
    {
        spinButton.color = CConst.instance.whiteEnabled;
        spinIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Spin");
    }

    public void StatisticMenuPointerDown()
    {
        statisticButton.color = CConst.instance.whiteDisabled;
        statisticIcon.color = CConst.instance.whiteDisabled;
    }

    public void StatisticMenuClicked()
    {
        statisticButton.color = CConst.instance.whiteEnabled;
        statisticIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Statistic");
    }

    public void SocialMenuPointerDown()
    {
        socialButton.color = CConst.instance.whiteDisabled;
        socialIcon.color = CConst.instance.whiteDisabled;
    }

    /// <summary>
    /// Handles pointer up rather than a click, but restores the colors and navigates through
    /// GoToMenu like the other buttons.
    /// </summary>
    public void SocialMenuPointerUp()
    {
        socialButton.color = CConst.instance.whiteEnabled;
        socialIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Social");
    }

    public void AchievementMenuPointerDown()
    {
        achievementButton.color = CConst.instance.whiteDisabled;
        achievementIcon.color = CConst.instance.whiteDisabled;
    }

    public void AchievementMenuClicked()
    {
        achievementButton.color = CConst.instance.whiteEnabled;
        achievementIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Achievement");
    }

    public void SupportMenuPointerDown()
    {
        supportButton.color = CConst.instance.whiteDisabled;
        supportIcon.color = CConst.instance.whiteDisabled;
    }

    public void SupportMenuPointerUp()
    {
        supportButton.color = CConst.instance.whiteEnabled;
        supportIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("SupportUs");
    }

    public void SettingMenuPointerDown()
    {
        settingButton.color = CConst.instance.whiteDisabled;
        settingIcon.color = CConst.instance.whiteDisabled;
    }

    public void SettingMenuClicked()
    {
        settingButton.color = CConst.instance.whiteEnabled;
        settingIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Setting");
    }

    public void RedeemPointerDown()
    {
        redeemButton.color = CConst.instance.whiteDisabled;
        redeemIcon.color = CConst.instance.whiteDisabled;
    }

    public void RedeemPointerUp()
    {
        redeemButton.color = CConst.instance.whiteEnabled;
        redeemIcon.color = CConst.instance.whiteEnabled;

        GoToMenu("Redeem");
    }

    public void RatePointerDown()
    {
        rateButton.color = CConst.instance.whiteDisabled;
        rateIcon.color = CConst.instance.whiteDisabled;
    }

    /// <summary>
    /// Rate bypasses GoToMenu: it neither checks nor sets hasClickAnotherMenu and does not hide the
    /// popup, so it can be pressed repeatedly.
    /// </summary>
    public void RatePointerUp()
    {
        rateButton.color = CConst.instance.whiteEnabled;
        rateIcon.color = CConst.instance.whiteEnabled;

        CSound.instance.PlaySfx("Button-Click", 0f, false);

        // The bonus from the "Rate" shop entry is added only while a reward remains, and
        // UpdateActionReward then records one use of that action.
        if (CCustomAction.instance.HasRemainingReward("Rate"))
        {
            CShopMasterValue smv = DShopMaster.GetShopMasterValueByAction("Rate");
            CBonus.instance.AddBonusFromJsON(smv.bonusJSON, null);
            CCustomAction.instance.UpdateActionReward(smv.action, 1);
        }

        // The rate action runs on every press, whether or not a reward was given.
        CCustomAction.instance.DoAction("Rate");
    }
}

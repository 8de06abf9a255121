/*
 * Runs the social popup, which offers buttons for invite-or-connect, achievements and leaderboard.
 * InitializeSocialPopup sets the fixed labels once, guarded by a CLocalization flag. On every call
 * it relabels the invite button from the Facebook login state and enables or dims it according to
 * CCustomAction.CanDoAction("InviteFb"). It runs when the popup is shown and again when the
 * application resumes. Each button dims on pointer down and restores on pointer up before acting,
 * and closing goes through CUIMenu's menu stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CUIMenuSocial : MonoBehaviour
{
    private static int ACHIEVEMENT_KEY = 900000020;
    private static int SOCIAL_KEY = 900000021;
    private static int LEADERBOARD_KEY = 900000024;
    private static int INVITE_KEY = 900000025;
    private static int CONNECT_KEY = 900000053;
    /// <summary>
    /// Used only as the already-localized flag key for this popup, not as a text ID.
    /// </summary>
    private static int TITLE_KEY = 316000;

    public GameObject popup;
    public Animator animator;

    public Text popupTitle;

    public Image closeButton;

    public Image inviteButton;
    public Image inviteIcon;
    public Text inviteText;

    public Image achievementButton;
    public Image achievementIcon;
    public Text achievementText;

    public Image leaderboardButton;
    public Image leaderboardIcon;
    public Text leaderboardText;

    public void ShowSocialPopup()
    {
        popup.SetActive(true);

        InitializeSocialPopup();

        animator.Play("Social-Popup");
    }

    /// <summary>
    /// On resume, the invite label and its availability are refreshed, since login or invite state
    /// may have changed while the app was paused.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            InitializeSocialPopup();
        }
    }

    private void InitializeSocialPopup()
    {
        if(!CLocalization.instance.CheckHasLocalized(TITLE_KEY))
        {
            popupTitle.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(SOCIAL_KEY));
            achievementText.text = CLocalization.instance.GetStringWithID(ACHIEVEMENT_KEY).ToUpper();
            leaderboardText.text = CLocalization.instance.GetStringWithID(LEADERBOARD_KEY).ToUpper();
            
            CLocalization.instance.SetHasLocalized(TITLE_KEY);
        }
        
        // Checked on every initialization, outside the once-only block, so the label follows the
        // current login state.
        if(Facebook.Unity.FB.IsLoggedIn)
        {
            inviteText.text = CLocalization.instance.GetStringWithID(INVITE_KEY).ToUpper();
        }
        else
        {
            inviteText.text = CLocalization.instance.GetStringWithID(CONNECT_KEY).ToUpper();
        }
        closeButton.color = CConst.instance.whiteEnabled;

        bool canDoInviteFb = CCustomAction.instance.CanDoAction("InviteFb");

        // With the action unavailable, the button stops receiving pointer events, so the invite
        // handlers below do not run; all three parts are dimmed to match.
        inviteButton.raycastTarget = canDoInviteFb;
        if (canDoInviteFb)
        {
            inviteButton.color = CConst.instance.whiteEnabled;
            inviteIcon.color = CConst.instance.whiteEnabled;
            inviteText.color = CConst.instance.whiteEnabled;
        }
        else
        {
            inviteButton.color = CConst.instance.whiteDisabled;
            inviteIcon.color = CConst.instance.whiteDisabled;
            inviteText.color = CConst.instance.whiteDisabled;
        }
    }

    public void CloseButtonPointerDown()
    {
        closeButton.color = CConst.instance.whiteDisabled;
    }

    public void CloseButtonPointerUp()
    {
        closeButton.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");

        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Social-Hide");
    }

    public void HideSocialPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideSocialPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void InviteButtonPointerDown()
    {
        inviteButton.color = CConst.instance.whiteDisabled;
        inviteIcon.color = CConst.instance.whiteDisabled;
        inviteText.color = CConst.instance.whiteDisabled;
    }

    /// <summary>
    /// When logged in the button sends an invite; otherwise it starts the login action, matching
    /// the label chosen in InitializeSocialPopup.
    /// </summary>
    public void InviteButtonPointerUp()
    {
        CSound.instance.PlaySfx("Button-Click");

        inviteButton.color = CConst.instance.whiteEnabled;
        inviteIcon.color = CConst.instance.whiteEnabled;
        inviteText.color = CConst.instance.whiteEnabled;

        if(Facebook.Unity.FB.IsLoggedIn)
        {
            CCustomAction.instance.DoAction("InviteFb");
        }
        else
        {
            CCustomAction.instance.DoAction("FBLogin");
        }
    }

    /// <summary>
    /// The achievement and leaderboard buttons have no enabled flag; they always respond and hand
    /// off to CSocial.
    /// </summary>
    public void AchievementButtonPointerDown()
    {
        achievementButton.color = CConst.instance.whiteDisabled;
        achievementIcon.color = CConst.instance.whiteDisabled;
    }

    public void AchievementButtonPointerUp()
    {
        CSound.instance.PlaySfx("Button-Click");

        achievementButton.color = CConst.instance.whiteEnabled;
        achievementIcon.color = CConst.instance.whiteEnabled;

        CSocial.instance.ShowAchievementUI();
    }

    public void LeaderboardButtonPointerDown()
    {
        leaderboardButton.color = CConst.instance.whiteDisabled;
        leaderboardIcon.color = CConst.instance.whiteDisabled;
    }

    public void LeaderboardButtonPointerUp()
    {
        CSound.instance.PlaySfx("Button-Click");

        leaderboardButton.color = CConst.instance.whiteEnabled;
        leaderboardIcon.color = CConst.instance.whiteEnabled;
        
        CSocial.instance.ShowLeaderboardUI();
    }
}

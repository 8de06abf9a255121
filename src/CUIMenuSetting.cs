/*
 * Runs the settings popup, which holds localized labels, drag sliders for music and sound-effect
 * volume, a notification toggle stored in PlayerPrefs, and buttons that restore purchases or queue
 * other menus. Each slider is a bar whose width spans MIN_BAR_WIDTH to MAX_BAR_WIDTH, with a
 * circle kept near its right end. Pointer down records the touch start and bar size, Update
 * resizes the bar from the first touch while pressed, and the bar width is turned into a volume
 * from 0 to 1. Pointer up saves that volume through CSound. The Help, Credits, Language and Cloud
 * Save buttons push a menu name onto the CUIMenu stack and start the hide animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuSetting : MonoBehaviour
{
    public GameObject settingPopup;
    public Animator animator;
    
    // Helper for setting BGM & SFX
    const float BAR_HEIGHT = 40.7f;
    const float MIN_BAR_WIDTH = 50f;
    const float MAX_BAR_WIDTH = 400f;
    /// <summary>
    /// Offset from the bar width to the circle's x position; a 225-wide bar puts the circle at x
    /// 175.
    /// </summary>
    const float CIRCLE_DISTANCE = -50f;

    #region Object
    public Text popupTitle;
    public Image closeButtonImage;

    // Music
    public RectTransform musicCircleRectTransform;
    public Image musicCircleImage;
    public Image musicIconImage;
    public RectTransform musicBarRectTransform;
    /// <summary>
    /// Pressing one slider clears the other slider's flag, so at most one drag is followed.
    /// </summary>
    bool isMusicCirclePressed = false;
    /// <summary>
    /// First touch position when the drag started; the bar changes by how far the touch has moved
    /// from here.
    /// </summary>
    Vector2 musicStartPosition;
    Vector2 musicStartSize;
    public Text musicText;

    // Sfx
    public RectTransform sfxCircleRectTransform;
    public Image sfxCircleImage;
    public Image sfxIconImage;
    public RectTransform sfxBarRectTransform;
    bool isSfxCirclePressed = false;
    Vector2 sfxStartPosition;
    Vector2 sfxStartSize;
    public Text sfxText;

    public Image notificationCheckbox;
    public Image notificationCheck;
    public Text notificationText;

    public Image buttonLanguageImage;
    public Text buttonLanguageText;

    public Image buttonCloudSaveImage;
    public Text buttonCloudSaveText;

    public Image buttonRestoreImage;
    public Text buttonRestoreText;

    public Image buttonHelpImage;
    public Text buttonHelpText;

    public Image buttonCreditsImage;
    public Text buttonCreditText;
    #endregion

    #region Popup
    public void ShowSettingPopup()
    {
        settingPopup.SetActive(true);
        InitializeSettingPopup();
        animator.Play("Setting-Popup");
    }

    void InitializeSettingPopup()
    {
        // Labels are written only once per group ID, while the sliders and checkbox below are
        // refreshed on every opening.
        if (!CLocalization.instance.CheckHasLocalized(318000))
        {
            popupTitle.text = CConverter.ToTitleCase(CLocalization.instance.GetStringWithID(900000023, string.Empty));
            musicText.text = string.Format("{0}:", CLocalization.instance.GetStringWithID(318000001, string.Empty));
            sfxText.text = string.Format("{0}:", CLocalization.instance.GetStringWithID(318000002, string.Empty));
            notificationText.text = CLocalization.instance.GetStringWithID(318000003, string.Empty);
            buttonLanguageText.text = CLocalization.instance.GetStringWithID(900000043, string.Empty).ToUpper();
            buttonCloudSaveText.text = CLocalization.instance.GetStringWithID(900000062, string.Empty).ToUpper();
            buttonRestoreText.text = CLocalization.instance.GetStringWithID(318000004, string.Empty);
            buttonHelpText.text = CLocalization.instance.GetStringWithID(900000026, string.Empty).ToUpper();
            buttonCreditText.text = CLocalization.instance.GetStringWithID(900000027, string.Empty).ToUpper();

            CLocalization.instance.SetHasLocalized(318000);
        }

        UpdateBGMBar();
        UpdateSFXBar();
        UpdateNotificationCheckbox();
    }


    public void closeSettingPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseSettingClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Setting-Hide");
    }
    #endregion

    #region  Help Button Pointer

    public void HelpButtonPointerDown()
    {
        buttonHelpImage.color = CConst.instance.whiteDisabled;
    }
    
    public void HelpButtonPointerUp()
    {
        buttonHelpImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        CUIMenu.instance.AddStack("Help");
        PlayHideAnim();
    }

    #endregion

    #region  Credits Button Pointer

    public void CreditsButtonPointerDown()
    {
        buttonCreditsImage.color = CConst.instance.whiteDisabled;
    }

    public void CreditsButtonClicked()
    {
        buttonCreditsImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        CUIMenu.instance.AddStack("Credits");
        PlayHideAnim();
    }

    #endregion

    #region Stack
    public void HideSettingPopup()
    {
        settingPopup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideSettingPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
    #endregion

    #region Setting BGM Sfx
    public void MusicCirclePointerDown()
    {
        musicCircleImage.color = CConst.instance.whiteDisabled;
        musicIconImage.color = CConst.instance.whiteDisabled;

        // The start position is taken only on a fresh press, while the start size is refreshed on
        // every pointer down.
        if (!isMusicCirclePressed)
        {
            // Reads the first touch, so this handler expects touch input.
            musicStartPosition = Input.touches[0].position;
            isSfxCirclePressed = false;
        }

        isMusicCirclePressed = true;
        musicStartSize = musicBarRectTransform.sizeDelta;
    }

    public void MusicCirclePointerUp()
    {
        musicCircleImage.color = CConst.instance.whiteEnabled;
        musicIconImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        isMusicCirclePressed = false;

        // Volume is saved only on release; during the drag it is only assigned.
        CSound.instance.SaveBGMVolume();
    }

    public void SfxCirclePointerDown()
    {
        sfxCircleImage.color = CConst.instance.whiteDisabled;
        sfxIconImage.color = CConst.instance.whiteDisabled;

        if (!isSfxCirclePressed)
        {
            sfxStartPosition = Input.touches[0].position;
            isMusicCirclePressed = false;
        }

        isSfxCirclePressed = true;
        sfxStartSize = sfxBarRectTransform.sizeDelta;
    }

    public void SfxCirclePointerUp()
    {
        sfxCircleImage.color = CConst.instance.whiteEnabled;
        sfxIconImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        isSfxCirclePressed = false;

        CSound.instance.SaveSFXVolume();
    }

    /// <summary>
    /// Keeps the bar width between 50 and 400; for example 30 becomes 50 and 450 becomes 400.
    /// </summary>
    float ClampBarSize(float value)
    {
        if (value < MIN_BAR_WIDTH)
            return MIN_BAR_WIDTH;
        else if (value > MAX_BAR_WIDTH)
            return MAX_BAR_WIDTH;

        return value;
    }

    void Update()
    {
        // With no touch the bar stays where it was, even if a pressed flag is still set.
        if (Input.touchCount > 0)
        {
            // Music is checked first, so if both flags were set only the music bar would move.
            if (isMusicCirclePressed)
            {
                // The offset is measured from the start touch, not the previous frame, and scaled
                // by screenWidthFactor. For example a start width of 200 and a scaled move of 100
                // gives 300, a volume of about 0.71.
                Vector2 diff = Input.touches[0].position - musicStartPosition;
                diff *= CConst.instance.screenWidthFactor;

                Vector2 newSize = musicStartSize;
                newSize.x = ClampBarSize(newSize.x + diff.x);
                UpdateBGMBar(newSize);
                SetBGMVolume();
            }
            else if (isSfxCirclePressed)
            {
                Vector2 diff = Input.touches[0].position - sfxStartPosition;
                diff *= CConst.instance.screenWidthFactor;

                Vector2 newSize = sfxStartSize;
                newSize.x = ClampBarSize(newSize.x + diff.x);
                UpdateSFXBar(newSize);
                SetSFXVolume();
            }
        }
    }

    void SetBGMVolume()
    {
        float barWidth = musicBarRectTransform.sizeDelta.x;
        // Maps width to 0..1: (225 - 50) / 350 = 0.5, while 50 gives 0 and 400 gives 1.
        float BGMValue = (barWidth - MIN_BAR_WIDTH) / (MAX_BAR_WIDTH - MIN_BAR_WIDTH);

        CSound.instance.bgmVolume = BGMValue;
        // SetSFXVolume only stores its value; here setVolumeBgm is also called after bgmVolume is
        // set.
        CSound.instance.setVolumeBgm();
    }

    /// <summary>
    /// With no size given, the width is rebuilt from the stored volume, the inverse of
    /// SetBGMVolume: volume 0.5 gives 0.5 * 350 + 50 = 225. Only in that case is the height
    /// BAR_HEIGHT; a passed size keeps its own height.
    /// </summary>
    void UpdateBGMBar(Vector2? newSize = null)
    {
        Vector2 barSize, posSize;
        if (newSize == null)
        {
            barSize = new Vector2((CSound.instance.bgmVolume * (MAX_BAR_WIDTH - MIN_BAR_WIDTH)) + MIN_BAR_WIDTH, BAR_HEIGHT);
        }
        else
        {
            barSize = newSize.Value;
        }

        musicBarRectTransform.sizeDelta = barSize;

        posSize = new Vector2();
        posSize.x = barSize.x + CIRCLE_DISTANCE;
        posSize.y = 0f;

        musicCircleRectTransform.anchoredPosition = posSize;
    }

    void SetSFXVolume()
    {
        float barWidth = sfxBarRectTransform.sizeDelta.x;
        float sfxValue = (barWidth - MIN_BAR_WIDTH) / (MAX_BAR_WIDTH - MIN_BAR_WIDTH);

        CSound.instance.sfxVolume = sfxValue;
    }

    /// <summary>
    /// Same layout as UpdateBGMBar, driven by sfxVolume.
    /// </summary>
    void UpdateSFXBar(Vector2? newSize = null)
    {
        Vector2 barSize, posSize;
        if (newSize == null)
        {
            barSize = new Vector2((CSound.instance.sfxVolume * (MAX_BAR_WIDTH - MIN_BAR_WIDTH)) + MIN_BAR_WIDTH, BAR_HEIGHT);
        }
        else
        {
            barSize = newSize.Value;
        }
        sfxBarRectTransform.sizeDelta = barSize;

        posSize = new Vector2();
        posSize.x = barSize.x + CIRCLE_DISTANCE;
        posSize.y = 0;

        sfxCircleRectTransform.anchoredPosition = posSize;
    }
    #endregion

    #region  Notification
    public void NotificationPointerDown()
    {
        notificationCheckbox.color = CConst.instance.whiteDisabled;
    }

    public void NotificationPointerUp()
    {
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        notificationCheckbox.color = CConst.instance.whiteEnabled;

        // The stored value flips between 1 and -1 on each tap; with no key yet, the first tap
        // stores -1, shown as unchecked.
        int notifCheck = -1;
        if (PlayerPrefs.HasKey("NotifCheck"))
        {
            notifCheck = PlayerPrefs.GetInt("NotifCheck") * -1;
        }
        PlayerPrefs.SetInt("NotifCheck", notifCheck);
        PlayerPrefs.Save();

        UpdateNotificationCheckbox(notifCheck);
    }

    void UpdateNotificationCheckbox()
    {
        // A missing key is treated as 1 and stored, so notifications start checked.
        int notifCheck = 1;
        if (PlayerPrefs.HasKey("NotifCheck"))
        {
            notifCheck = PlayerPrefs.GetInt("NotifCheck");
        }
        else
        {
            PlayerPrefs.SetInt("NotifCheck", 1);
            PlayerPrefs.Save();
        }

        // Only the value 1 shows the check mark; -1 or any other value hides it.
        notificationCheck.enabled = notifCheck == 1 ? true : false;
    }

    /// <summary>
    /// Used after a tap with the already flipped value, instead of reading PlayerPrefs again.
    /// </summary>
    void UpdateNotificationCheckbox(int notifCheck)
    {
        notificationCheck.enabled = notifCheck == 1 ? true : false;
    }

    #endregion

    #region Purchase Restore IAP

    public void RestorePurchasePointerDown()
    {
        buttonRestoreImage.color = CConst.instance.whiteDisabled;
    }

    public void RestorePurchasePointerUp()
    {
        buttonRestoreImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CPurchaser.instance.RestorePurchase();
    }

    #endregion

    #region Language Pointer

    public void LanguagePointerDown()
    {
        buttonLanguageImage.color = CConst.instance.whiteDisabled;
    }

    public void LanguagePointerUp()
    {
        buttonLanguageImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        CUIMenu.instance.AddStack("Language");
        PlayHideAnim();
    }
    #endregion

    #region Cloud Pointer

    public void CloudPointerDown()
    {
        buttonCloudSaveImage.color = CConst.instance.whiteDisabled;
    }

    public void CloudPointerUp()
    {
        buttonCloudSaveImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);

        CUIMenu.instance.AddStack("CloudSave");
        PlayHideAnim();
    }

    #endregion
}

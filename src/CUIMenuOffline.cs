/*
 * Shows offline earnings and lets the player collect them once, or doubled after a rewarded video.
 * Opening fills the time and amount texts and sets the button to its video or plain mode from
 * CCustomAction's VideoAds check. Update keeps polling that check and counts down a lockout after
 * an ad result. ProcessingStackMenu hides the panel, collects with finalMultiplier and reports
 * "ads" or "accept" to analytics before CUIMenu processes its stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CUIMenuOffline : MonoBehaviour {

	public GameObject popup;
	public Animator animator;
	public Text popupTitle;
	public Text descText1;
	private string text1Format;
	public Text descText2;
	public Image buttonCancelImage;
	public Image buttonImage;
	public Image buttonIconImage;
	public Text buttonText;

    private bool isAdsReady = false;
    private float currentButtonDisabledTick = 0f;
    private float buttonDisabledDurationForAds = 0f;
    private float finalMultiplier = 1f;

    void Awake()
    {
        // Falls back to a 3 second lockout when the constant is not found.
        if(!DConstant.GetFloatValueOf("BUTTON_DISABLED_DURATION_FOR_ADS", out buttonDisabledDurationForAds)) buttonDisabledDurationForAds = 3f;
    }

    public void ShowOfflinePopup()
    {
        popup.SetActive(true);
        InitializeOfflinePopup();
        animator.Play("Offline-Popup");
    }

    private void InitializeOfflinePopup()
    {
        // The title and the time template are looked up only while group 332000 is unmarked;
        // text1Format keeps the template for later openings.
        if(!CLocalization.instance.CheckHasLocalized(332000))
        {
            popupTitle.text = CLocalization.instance.GetStringWithID(900000047).ToUpper();
            text1Format = CLocalization.instance.GetStringWithID(332000001);

            CLocalization.instance.SetHasLocalized(332000);
        }

        // Each opening starts at a 1x payout, so a cancel or a plain accept collects the base
        // amount.
        finalMultiplier = 1f;

        // The cast drops fractional seconds, so 125.9 becomes 125 before it is formatted into the
        // [Time] placeholder.
        int seconds = (int) CLoveBottle.instance.offlineSeconds;
        
        string d1Text = text1Format;
        d1Text = d1Text.Replace("[Time]", CConverter.ToTimeFormat(seconds));

        descText1.text = d1Text;
        descText2.text = CConverter.ToFormatString(CLoveBottle.instance.offlineEarningValue, 3);

        isAdsReady = CCustomAction.instance.CanDoAction("VideoAds");
        UpdateMultiplyButton(isAdsReady);
    }

    private void UpdateMultiplyButton(bool status)
    {
        // When ready, the button shows the video icon with text 332000002; otherwise the icon is
        // hidden and 332000003 is used.
        if(status)
        {
            buttonIconImage.gameObject.SetActive(true);
            buttonText.text = CLocalization.instance.GetStringWithID(332000002);
        }
        else
        {
            buttonIconImage.gameObject.SetActive(false);
            buttonText.text = CLocalization.instance.GetStringWithID(332000003);
        }
    }

    public void PlayHideAnim()
    {
        animator.Play("Offline-Hide");
    }

    public void HideOfflinePopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideOfflinePopup();
        CLoveBottle.instance.CollectOfflineLoveBottle(finalMultiplier);

        string action = "accept";
        if(finalMultiplier > 1f) action = "ads";
        CAnalytics.instance.SendCustomEvent("Offline Earning Action", new Dictionary<string, object>()
                                                                    {
                                                                        {"action", action}
                                                                    });

        CUIMenu.instance.ProcessingStackMenu();
    }

    public void ButtonCancelPointerDown()
    {
        buttonCancelImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonCancelPointerUp()
    {
        buttonCancelImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }

    public void ButtonOkPointerDown()
    {
        // While the lockout counts down, presses neither dim the button nor act on release.
        if(currentButtonDisabledTick <= 0f)
        {
            buttonImage.color = CConst.instance.whiteDisabled;
            buttonIconImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void ButtonOkPointerUp()
    {
        buttonImage.color = CConst.instance.whiteEnabled;
        buttonIconImage.color = CConst.instance.whiteEnabled;
        if(currentButtonDisabledTick <= 0f)
        {            
            CSound.instance.PlaySfx("Button-Click");
            if(isAdsReady)
            {
                // The callback is set before the ad starts, so the result reaches
                // HandleShowAdResult.
                CAdsManager.instance.rvAdsCallback = HandleShowAdResult;
                CAdsManager.instance.ShowRVAds();
            }
            else
            {
                finalMultiplier = 1f;
                CUIMenu.instance.PopMenu();
            }
        }
    }

    void HandleShowAdResult(string adState)
    {
        // A completed video doubles the payout and closes the menu, while the lockout blocks
        // repeat presses. Any state other than the three checked here is ignored.
        if(adState.Equals("incentivized_result_complete"))
        {
            currentButtonDisabledTick = buttonDisabledDurationForAds;
            finalMultiplier = 2f;
            CUIMenu.instance.PopMenu();
        }
		else if(adState.Equals("incentivized_result_incomplete"))
		{
            // An unfinished video keeps the 1x payout, switches the button to plain mode, fetches
            // a new ad and shows message 329000002.
            currentButtonDisabledTick = buttonDisabledDurationForAds;
            isAdsReady = false;
            UpdateMultiplyButton(isAdsReady);
            CAdsManager.instance.RVAdsFetch();
            CUIMenu.instance.ShowErrorMessagePopupWithMessage(329000002);
		}
        else if(adState.Equals("failed"))
        {            
            // On failure the lockout is cleared, so the plain collect works at once.
            currentButtonDisabledTick = 0f;
            isAdsReady = false;
            UpdateMultiplyButton(isAdsReady);
            CAdsManager.instance.RVAdsFetch();
            CUIMenu.instance.ShowErrorMessagePopupWithMessage(329000001);
        }
    }

	void Update()
    {
        if(currentButtonDisabledTick > 0f)
        {
            currentButtonDisabledTick -= Time.deltaTime;
        }

        // Readiness is polled only while it is false; on the first frame it turns true, the button
        // switches back to video mode.
        if(!isAdsReady)
        {
            isAdsReady = CCustomAction.instance.CanDoAction("VideoAds");

            if(isAdsReady)
            {
                UpdateMultiplyButton(isAdsReady);
            }
        }
    }
}

/*
 * Shows the job offer popup and turns the player's accept or decline press into an offer result.
 * ShowOfferPopup localizes the fixed labels once, resets the handled flag and the button cooldown,
 * then fills the icons and reward text from the offer master and custom action rows for the
 * current offer id. Accept either plays a rewarded video ad, whose result callback accepts the
 * offer and pops the menu, or accepts directly and closes through CloseOfferPopupWithChecking.
 * Decline sends an analytics event and pops the menu. A cooldown tick, counted down each frame,
 * blocks both buttons while it is positive, and isOfferHandled decides when an external action's
 * popup finally closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIJobOfferPopup : MonoBehaviour
{
	public Text popupTitle;
	public Text rewardLabel;
	public Image bigIcon;
	public Image smallIcon;
	public Text jobDesc;
	public Image rewardIconImage;
	public Image rewardIconArrowImage;
	public CSpriteRespository[] rewardSpriteRepo;
	public Text rewardDesc1;
	public GameObject rewardGemImage;
	public GameObject rewardLPImage;
	public Text rewardDesc2;
	
	public Image acceptButtonImage;
	public Text acceptButtonText;
	public Image declineButtonImage;
	public Text declineButtonText;

	private COfferMasterValue masterValue;
	private CCustomActionValue actionValue;

	/// <summary>
	/// Cooldown in seconds applied around an ad; read from constants in Awake, with 3 as the
	/// fallback.
	/// </summary>
	private float buttonDisabledDurationForAds;
	/// <summary>
	/// Seconds left before the buttons respond again. Update decreases it without clamping, so any
	/// value at or below zero means the buttons are enabled.
	/// </summary>
	private float currentButtonDisabledTick;

	/// <summary>
	/// Set once the accept path has run. It stops AcceptOffer from running twice and decides
	/// whether an external action's popup closes.
	/// </summary>
	private bool isOfferHandled;

	public Animator animator;

	#region Event Method
	void Awake()
	{
		//Get button disabled duration for ads.
		if(!DConstant.GetFloatValueOf("BUTTON_DISABLED_DURATION_FOR_ADS", out buttonDisabledDurationForAds))
			buttonDisabledDurationForAds = 3f;
	}

	/// <summary>
	/// On resume, an offer that was already accepted closes its popup. This also removes an
	/// external action's popup that stayed open after the first accept.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			//Delete offer popup.
			if(isOfferHandled)
				CUIMenu.instance.PopMenu();
		}
	}

	void Update()
	{
		currentButtonDisabledTick -= Time.deltaTime;
	}
	#endregion
	
	#region Private Method
	private void InitializePopup()
	{
		// Both rows are looked up directly by key, so the current offer id and its action must
		// exist in these tables.
		masterValue = DOfferMaster.offerMasterTable[new COfferMasterKey(CJobOffer.instance.offerId)];
		actionValue = DCustomAction.customActionTable[new CCustomActionKey(masterValue.action)];

		CSpriteRespository bigIconRepository = DOfferMaster.GetBigIconRepository(masterValue.action);
		if (bigIconRepository != null)
		{
			bigIcon.enabled = true;
			bigIconRepository.ApplySpriteRepository(ref bigIcon);
		}
		else
		{
			bigIcon.enabled = false;
		}

		CSpriteRespository smallIconRepository = DOfferMaster.GetSmallIconRepository(masterValue.action);
		if (smallIconRepository != null)
		{
			smallIcon.enabled = true;
			smallIconRepository.ApplySpriteRepository(ref smallIcon);
		}
		else
		{
			smallIcon.enabled = false;
		}

		jobDesc.text = CLocalization.instance.GetStringWithID(masterValue.desc, string.Empty).ToUpper();

		// iconKey holds a repository name and a direction separated by '-'. For example, "name-up"
		// picks the repository called name and the up arrow. A key of "-" or an empty key hides
		// the icon.
		if(masterValue.iconKey != "-" && masterValue.iconKey.Length > 0)
		{
			string []splitKey = masterValue.iconKey.Split(new char[]{'-'});

			// A key without '-' splits into one part, and the icon is hidden.
			if(splitKey.Length < 2)
			{
				rewardIconImage.gameObject.SetActive(false);
			}
			else
			{
				int repoIndex = -1;
				for(int z = 0; z < rewardSpriteRepo.Length; z++)
				{
					if(rewardSpriteRepo[z].name == splitKey[0])
					{
						repoIndex = z;
						break;
					}
				}

				if(repoIndex > -1)
				{
					rewardIconImage.gameObject.SetActive(true);
					rewardSpriteRepo[repoIndex].ApplySpriteRepository(ref rewardIconImage);

					// Any second part other than "up" shows the down arrow.
					if(splitKey[1] == "up")
						rewardIconArrowImage.sprite = CConst.instance.arrowUpSprite;
					else
						rewardIconArrowImage.sprite = CConst.instance.arrowDownSprite;
				}
				else
					rewardIconImage.gameObject.SetActive(false);
			}
		}
		else
			rewardIconImage.gameObject.SetActive(false);
		
		string rewardDesc1 = CLocalization.instance.GetStringWithID(masterValue.rewardDesc1, string.Empty);
		string rewardDesc2 = CLocalization.instance.GetStringWithID(masterValue.rewardDesc2, string.Empty);

		// When both reward descriptions localize to empty, the label shows the shop description
		// for the same action. If no shop row exists, it shows a fallback string, and the detailed
		// reward rows are hidden.
		if(rewardDesc1.Equals(string.Empty) && rewardDesc2.Equals(string.Empty))
		{
			//Reward from shop.
			CShopMasterValue shopMasterValue = DShopMaster.GetShopMasterValueByAction(masterValue.action);
			if(shopMasterValue != null)
				rewardLabel.text = CConverter.MakeLineBreak(CLocalization.instance.GetStringWithID(shopMasterValue.description, string.Empty));
			else
				rewardLabel.text = CLocalization.instance.GetStringWithID(900000005, string.Empty).ToUpper();
			rewardLabel.color = CConst.instance.brownEnabled2;

			this.rewardDesc1.enabled = false;
			rewardGemImage.SetActive(false);
			rewardLPImage.SetActive(false);
			this.rewardDesc2.enabled = false;
		}
		else
		{
			// Otherwise both descriptions get their placeholders filled, and the gem or LP icon
			// shows according to the flags on the current offer.
			rewardLabel.text = CLocalization.instance.GetStringWithID(900000005, string.Empty).ToUpper();
			rewardLabel.color = CConst.instance.redEnabled;

			this.rewardDesc1.enabled = true;
			this.rewardDesc1.text = DescriptionTextHandler(rewardDesc1);
			rewardGemImage.SetActive(CJobOffer.instance.isGemOffer);
			rewardLPImage.SetActive(CJobOffer.instance.isLPOffer);
			this.rewardDesc2.enabled = true;
			this.rewardDesc2.text = DescriptionTextHandler(rewardDesc2);
		}
	}
	
	/// <summary>
	/// Fills placeholders from the current offer. For example, "Get [Amount]" with rewardAmount 50
	/// becomes "Get 50". Text without placeholders comes back unchanged.
	/// </summary>
	private string DescriptionTextHandler(string text)
	{
		if(text.Contains("[Amount]"))
			text = text.Replace("[Amount]", CJobOffer.instance.rewardAmount.ToString());

		if(text.Contains("[Duration]"))
			text = text.Replace("[Duration]", CJobOffer.instance.rewardDuration.ToString());

		return text;
	}
	
	public void PlayHideAnim()
	{
		animator.Play("JobOffer-Hide");
	}
	
	/// <summary>
	/// Lets the menu process its stack, deactivates the popup and clears the offer held by
	/// CJobOffer.
	/// </summary>
	public void HideOfferPopup()
	{
		CUIMenu.instance.ProcessingStackMenu();
		gameObject.SetActive(false);
		CJobOffer.instance.ResetOffer();	
	}
	
	private void CloseOfferPopupWithChecking()
	{
		// Non-external actions close at once. External ones close only if the offer was already
		// handled, so the first accept leaves the popup open.
		if(!actionValue.isExternal)
		{
			CUIMenu.instance.PopMenu();
		}
		else
		{
			if(isOfferHandled)
				CUIMenu.instance.PopMenu();
		}

		// Set after the check so that a second press, or a resume, closes the popup.
		isOfferHandled = true;
	}
	#endregion
	
	#region Public Method
	public void ShowOfferPopup()
	{
		// The fixed labels are localized only while the JOB_OFFER_POPUP flag is unset, and the
		// flag is set right after.
		if(!CLocalization.instance.CheckHasLocalized((int)CLocalization.InstanceID.JOB_OFFER_POPUP))
		{
			popupTitle.text = CConverter.ToFirstLetterUpper(CLocalization.instance.GetStringWithID(900000028, string.Empty));
			acceptButtonText.text = CLocalization.instance.GetStringWithID(900000030, string.Empty).ToUpper();
			declineButtonText.text = CLocalization.instance.GetStringWithID(900000031, string.Empty).ToUpper();

			CLocalization.instance.SetHasLocalized((int)CLocalization.InstanceID.JOB_OFFER_POPUP);
		}

		isOfferHandled = false;

		CConst.instance.popupBlackbox.SetActive(true);
		gameObject.SetActive(true);
		// Reset so the buttons work immediately on a new offer.
		currentButtonDisabledTick = 0f;

		InitializePopup();

		animator.Play("JobOffer-Popup");
	}
	
	public void AcceptButtonPointerDown()
	{
		if(currentButtonDisabledTick > 0f)
			return;

		acceptButtonImage.color = CConst.instance.whiteDisabled;
	}
	
	public void AcceptButtonPointerUp()
	{
		// The tint is restored before the cooldown check, so a press during cooldown never leaves
		// the button dimmed.
		acceptButtonImage.color = CConst.instance.whiteEnabled;

		if(currentButtonDisabledTick > 0f)
			return;
		
		//Play Sound.
		CSound.instance.PlaySfx("Button-Click");

		if(masterValue.action == "VideoAds")
		{
			// If an ad can be shown, the buttons lock and the result arrives in
			// HandleShowAdResult. Otherwise a new ad is fetched and an error is shown.
			if(CCustomAction.instance.CanDoAction("VideoAds"))
			{
				currentButtonDisabledTick = buttonDisabledDurationForAds;
				CAdsManager.instance.rvAdsCallback = HandleShowAdResult;
				CAdsManager.instance.ShowRVAds();
			}
			else
			{
				CAdsManager.instance.RVAdsFetch();
				CUIMenu.instance.ShowErrorMessagePopupWithMessage(329000001);
			}
		}
		else
		{
			// Guarded so a second press on an external offer that was left open does not accept it
			// again.
			if(!isOfferHandled)
				CJobOffer.instance.AcceptOffer();
			CloseOfferPopupWithChecking();

			// Locks both buttons for two seconds against repeated taps.
			currentButtonDisabledTick = 2f;
		}
	}
	
	/// <summary>
	/// Only a completed ad accepts the offer. An incomplete ad keeps the cooldown and refetches. A
	/// failed ad clears the cooldown so the player can retry at once. Any other state string does
	/// nothing.
	/// </summary>
	private void HandleShowAdResult(string adState)
	{
		if(adState.Equals("incentivized_result_complete"))
		{
			currentButtonDisabledTick = buttonDisabledDurationForAds;
			CJobOffer.instance.AcceptOffer();
			CUIMenu.instance.PopMenu();
		}
		else if(adState.Equals("incentivized_result_incomplete"))
		{
			currentButtonDisabledTick = buttonDisabledDurationForAds;
			CAdsManager.instance.RVAdsFetch();
			CUIMenu.instance.ShowErrorMessagePopupWithMessage(329000002);
		}
		else if(adState.Equals("failed"))
		{
			currentButtonDisabledTick = 0f;
			CAdsManager.instance.RVAdsFetch();
			CUIMenu.instance.ShowErrorMessagePopupWithMessage(329000001);
		}
	}
	
	public void PlayPageSound()
	{
		CSound.instance.PlaySfx("Page-Turn");
	}
	
	public void DeclineButtonPointerDown()
	{
		if(currentButtonDisabledTick > 0f)
			return;

		declineButtonImage.color = CConst.instance.whiteDisabled;
	}
	
	public void DeclineButtonPointerUp()
	{
		declineButtonImage.color = CConst.instance.whiteEnabled;

		if(currentButtonDisabledTick > 0f)
			return;
		
		//Play Sound.
		CSound.instance.PlaySfx("Button-Click");
		
		DeclineAction();
		CUIMenu.instance.PopMenu();

		currentButtonDisabledTick = 2f;
	}
	
	/// <summary>
	/// Drops the pending character talk and reports the decline under an event name built from the
	/// offer id, for example "ofr_12".
	/// </summary>
	private void DeclineAction()
	{
		CTalkingCharacter.instance.UnregisterConditionTalk(107);

		CAnalytics.instance.SendCustomEvent(string.Format("ofr_{0}", CJobOffer.instance.offerId),
		                                    new System.Collections.Generic.Dictionary<string, object>{{"action", "decline"}});
	}
	#endregion
}

/*
 * Runs a support popup with four reward-bearing action rows plus mail and more-games buttons.
 * ShowSupportPopup calls InitSupportPopup, then activates the popup and plays its animation.
 * InitSupportPopup localizes the labels once per group key, then refreshes each row from
 * CCustomAction. Rows that can be done are tinted enabled, and others disabled. The reward label
 * and gem show only while a reward remains. Each pointer-down/up pair dims and restores its
 * images. The up handler of each reward row grants the shop bonus if a reward remains, records it,
 * then runs the action. Returning from pause re-runs the refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUISupportPopup : MonoBehaviour {

	#region instance members

	public GameObject popup;
	public Animator animator;

	public Image closeButtonImage;
	public Text popupTitle;

	public Image bdtFacebookImage;
	/// <summary>
	/// Each availability flag is written only by InitSupportPopup and gates both pointer handlers
	/// of its row, so a row dimmed at the last refresh ignores presses.
	/// </summary>
	private bool bdtFacebookAvail;
	public Text bdtFacebookText1;
	public Text bdtFacebookText2;
	public Image bdtFacebookGemImage;

	public Image melnelioTwitterImage;
	public Image melnelioTwitterSmallImage;
	private bool melnelioTwitterAvail;
	public Text melnelioTwitterText1;
	public Text melnelioTwitterText2;
	public Image melnelioTwitterGemImage;

	public Image melnelioInstagramImage;
	public Image melnelioInstagramSmallImage;
	private bool melnelioInstagramAvail;
	public Text melnelioInstagramText1;
	public Text melnelioInstagramText2;
	public Image melnelioInstagramGemImage;

	public Image bunbuInstagramImage;
	public Image bunbuInstagramSmallImage;
	private bool bunbuInstagramAvail;
	public Text bunbuInstagramText1;
	public Text bunbuInstagramText2;
	public Image bunbuInstagramGemImage;

	public Image mailImage;
	public Text mailText;

	public Image moreGameImage;
	public Text moreGameText;
	#endregion

	#region main methods
	/// <summary>
	/// InitSupportPopup runs before activation, so texts and tints are current on the first visible
	/// frame.
	/// </summary>
	public void ShowSupportPopup(){
		InitSupportPopup();
		popup.SetActive(true);
		animator.Play("SupportUs-Popup");
	}

	public void InitSupportPopup(){
		#region init text based on localization
		// Texts are set only when group 317000 is not yet marked localized, and the group is
		// marked at the end, so later calls skip this block.
		if(!CLocalization.instance.CheckHasLocalized(317000)){
			// Appends a space and a literal 15 to the localized label; the same string fills all
			// four reward rows.
			string seeMoreText = string.Format("{0} 15",CLocalization.instance.GetStringWithID(900000036,string.Empty));
			popupTitle.text = CConverter.ToTitleCase(CLocalization.instance.GetStringWithID(900000022,string.Empty));
			bdtFacebookText1.text = CLocalization.instance.GetStringWithID(317000001,string.Empty);
			bdtFacebookText2.text = seeMoreText;
			
			melnelioTwitterText1.text = CLocalization.instance.GetStringWithID(317000002,string.Empty);
			melnelioTwitterText2.text = seeMoreText;
			
			melnelioInstagramText1.text = CLocalization.instance.GetStringWithID(317000003,string.Empty);
			melnelioInstagramText2.text = seeMoreText;

			bunbuInstagramText1.text = CLocalization.instance.GetStringWithID(317000003,string.Empty);
			bunbuInstagramText2.text = seeMoreText;
			
			mailText.text = CLocalization.instance.GetStringWithID(317000004,string.Empty);
			moreGameText.text = CLocalization.instance.GetStringWithID(317000006,string.Empty);
			
			CLocalization.instance.SetHasLocalized(317000);
		}

		#endregion

		#region init value based on action
		// CanDoAction picks the tint only; whether the gem and reward label show is decided
		// separately by HasRemainingReward.
		bdtFacebookAvail = CCustomAction.instance.CanDoAction("BDTFb");
		if(bdtFacebookAvail){
			bdtFacebookImage.color = CConst.instance.whiteEnabled;
		} else {
			bdtFacebookImage.color = CConst.instance.whiteDisabled;
		}

		bool canShowReward = CCustomAction.instance.HasRemainingReward("BDTFb");
		bdtFacebookText2.enabled = canShowReward;
		bdtFacebookGemImage.enabled = canShowReward;

		melnelioTwitterAvail = CCustomAction.instance.CanDoAction("MelnelioTw");
		if(melnelioTwitterAvail){
			melnelioTwitterImage.color = CConst.instance.whiteEnabled;
			melnelioTwitterSmallImage.color = CConst.instance.whiteEnabled;
		} else {
			melnelioTwitterImage.color = CConst.instance.whiteDisabled;
			melnelioTwitterSmallImage.color = CConst.instance.whiteDisabled;
		}
		
		canShowReward = CCustomAction.instance.HasRemainingReward("MelnelioTw");
		melnelioTwitterText2.enabled = canShowReward;
		melnelioTwitterGemImage.enabled = canShowReward;

		melnelioInstagramAvail = CCustomAction.instance.CanDoAction("MelnelioIg");
		if(melnelioInstagramAvail){
			melnelioInstagramImage.color = CConst.instance.whiteEnabled;
			melnelioInstagramSmallImage.color = CConst.instance.whiteEnabled;
		} else {
			melnelioInstagramImage.color = CConst.instance.whiteDisabled;
			melnelioInstagramSmallImage.color = CConst.instance.whiteDisabled;
		}
		
		canShowReward = CCustomAction.instance.HasRemainingReward("MelnelioIg");
		melnelioInstagramText2.enabled = canShowReward;
		melnelioInstagramGemImage.enabled = canShowReward;

		bunbuInstagramAvail = CCustomAction.instance.CanDoAction("BunbuIg");
		if(bunbuInstagramAvail){
			bunbuInstagramImage.color = CConst.instance.whiteEnabled;
			bunbuInstagramSmallImage.color = CConst.instance.whiteEnabled;
		} else {
			bunbuInstagramImage.color = CConst.instance.whiteDisabled;
			bunbuInstagramSmallImage.color = CConst.instance.whiteDisabled;
		}
		
		canShowReward = CCustomAction.instance.HasRemainingReward("BunbuIg");
		bunbuInstagramText2.enabled = canShowReward;
		bunbuInstagramGemImage.enabled = canShowReward;
		#endregion
	}
	#endregion
	
	#region life cycle methods
	/// <summary>
	/// Called with false on resume, so availability and reward visibility reflect any change made
	/// while the app was paused.
	/// </summary>
	void OnApplicationPause(bool pause){
		if(!pause){
			InitSupportPopup();
		}
	}
	#endregion
	
	#region action listener
	/// <summary>
	/// Dims on press; the matching up handler restores the colour and pops this menu.
	/// </summary>
	public void ClosePointerDown(){
		closeButtonImage.color = CConst.instance.whiteDisabled;
	}
	
	public void ClosePointerUp() {
		closeButtonImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CUIMenu.instance.PopMenu();
	}
	
	public void MelnelioTwitterPointerDown(){
		if(!melnelioTwitterAvail){
			return;
		}
		
		melnelioTwitterImage.color = CConst.instance.whiteDisabled;
		melnelioTwitterSmallImage.color = CConst.instance.whiteDisabled;
	}
	
	/// <summary>
	/// The bonus is granted and the reward counter updated by 1 before DoAction runs. A press with
	/// no remaining reward still performs the action.
	/// </summary>
	public void MelnelioTwitterPointerUp() {
		if(!melnelioTwitterAvail){
			return;
		}
		
		melnelioTwitterImage.color = CConst.instance.whiteEnabled;
		melnelioTwitterSmallImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		
		// Re-checks the remaining reward at press time rather than trusting the visibility set
		// during the last refresh.
		if(CCustomAction.instance.HasRemainingReward("MelnelioTw")){
			CShopMasterValue shopMaster = DShopMaster.GetShopMasterValueByAction("MelnelioTw");
			CBonus.instance.AddBonusFromJsON(shopMaster.bonusJSON);
			CCustomAction.instance.UpdateActionReward(shopMaster.action,1);
		}
		
		CCustomAction.instance.DoAction("MelnelioTw");
	}

	public void MelnelioInstagramPointerDown(){
		if(!melnelioInstagramAvail){
			return;
		}
		
		melnelioInstagramImage.color = CConst.instance.whiteDisabled;
		melnelioInstagramSmallImage.color = CConst.instance.whiteDisabled;
	}
	
	public void MelnelioInstagramPointerUp() {
		if(!melnelioInstagramAvail){
			return;
		}
		
		melnelioInstagramImage.color = CConst.instance.whiteEnabled;
		melnelioInstagramSmallImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		
		if(CCustomAction.instance.HasRemainingReward("MelnelioIg")){
			CShopMasterValue shopMaster = DShopMaster.GetShopMasterValueByAction("MelnelioIg");
			CBonus.instance.AddBonusFromJsON(shopMaster.bonusJSON);
			CCustomAction.instance.UpdateActionReward(shopMaster.action,1);
		}
		
		CCustomAction.instance.DoAction("MelnelioIg");
	}

	public void BunbuDanceTourFacebookPointerDown(){
		if(!bdtFacebookAvail){
			return;
		}
		
		bdtFacebookImage.color = CConst.instance.whiteDisabled;
	}
	
	/// <summary>
	/// Same grant-then-act order as the other reward rows, keyed by "BDTFb", with only one image to
	/// tint.
	/// </summary>
	public void BunbuDanceTourFacebookPointerUp() {
		if(!bdtFacebookAvail){
			return;
		}
		
		bdtFacebookImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		
		if(CCustomAction.instance.HasRemainingReward("BDTFb")){
			CShopMasterValue shopMaster = DShopMaster.GetShopMasterValueByAction("BDTFb");
			CBonus.instance.AddBonusFromJsON(shopMaster.bonusJSON);
			CCustomAction.instance.UpdateActionReward(shopMaster.action,1);
		}
		CCustomAction.instance.DoAction("BDTFb");
	}
	
	public void BunbuInstagramPointerDown(){
		if(!bunbuInstagramAvail){
			return;
		}
		
		bunbuInstagramImage.color = CConst.instance.whiteDisabled;
		bunbuInstagramSmallImage.color = CConst.instance.whiteDisabled;
	}
	
	public void BunbuInstagramPointerUp() {
		if(!bunbuInstagramAvail){
			return;
		}
		
		bunbuInstagramImage.color = CConst.instance.whiteEnabled;
		bunbuInstagramSmallImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		
		if(CCustomAction.instance.HasRemainingReward("BunbuIg")){
			CShopMasterValue shopMaster = DShopMaster.GetShopMasterValueByAction("BunbuIg");
			CBonus.instance.AddBonusFromJsON(shopMaster.bonusJSON);
			CCustomAction.instance.UpdateActionReward(shopMaster.action,1);
		}
		
		CCustomAction.instance.DoAction("BunbuIg");
	}
	
	/// <summary>
	/// Mail and more-games have no availability flag, so they always respond.
	/// </summary>
	public void MailPointerDown() {
		mailImage.color = CConst.instance.whiteDisabled;
	}

	public void MailPointerUp() {
		mailImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CCustomAction.instance.DoAction("Mail");
	}

	public void MoreGamePointerDown(){
		moreGameImage.color = CConst.instance.whiteDisabled;
	}
	
	public void MoreGamePointerUp() {
		moreGameImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		// Both an app link and a web link are handed to the opener, which decides which one to
		// use.
		COpenAppOrUrl.instance.OpenAppOrUrl("market://search?q=pub:Example Games","https://play.google.com/store/apps/dev?id=0000000000000000000");
	}

	/// <summary>
	/// Only starts the hide animation; deactivation is done by HideSupportPopup or
	/// ProcessingStackMenu.
	/// </summary>
	public void PlayHideAnim(){
		animator.Play("SupportUs-Hide");
	}

	public void HideSupportPopup(){
		popup.SetActive(false);
	}

	/// <summary>
	/// Hides the popup first, then lets the menu stack continue its processing.
	/// </summary>
	public void ProcessingStackMenu() {
		HideSupportPopup();
		CUIMenu.instance.ProcessingStackMenu();
	}
	#endregion
}

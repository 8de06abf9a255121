/*
 * Runs every popup through one stack of popup names. Callers push a name with AddStack and then
 * call ProcessingStackMenu, which shows the top popup through that script's Show method. PopMenu
 * removes the top name and only starts its hide animation. The chat and travel popups call
 * ProcessingStackMenu again from their Hide methods, so the next popup down shows, or the backdrop
 * closes once the stack is empty. A name must appear in both switches; a name missing from a
 * switch is passed over without effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIMenu : MonoBehaviour
{
	/// <summary>
	/// Set only by the first Awake; later copies leave it unchanged.
	/// </summary>
	public static CUIMenu instance = null;

	public CUIPropPopup uiPropScript;
	public CUIExitConfirmation uiExitConfirmScript;
	public CUIErrorPopup uiErrorScript;
	public CUICurrencyPopup uiCurrencyScript;
	public CUIMenuMain uiMainScript;
	public CUIMenuMission uiMissionScript;
	public CUIMenuSpin uiSpinScript;
	public CUIMenuSpinReward uiSpinRewardScript;
	public CUIMenuStatistic uiStatisticScript;
	public CUIMenuSocial uiSocialScript;
	public CUIMenuAchievement uiAchievementScript;
	public CUISupportPopup uiSupportScript;
	public CUIMenuSetting uiSettingScript;
	public CUIMenuRedeem uiRedeemScript;
	public CUIMenuHelpPopup uiHelpScript;
	public CUIMenuHelpDetailPopup uiHelpDetailScript;
	public CUIMenuCredits uiCreditsScript;
	public CUIMenuLanguage uiLanguageScript;
	public CUIMenuCloudSave uiCloudSaveScript;
	public CUIMenuBuyGem uiBuyGemPopupScript;
	public CUIMenuOffline uiOfflineScript;
	public CUIMenuMiniGame uiMiniGameScript;
	public CUIShopConfirmPopup uiShopConfirmScript;
	public CUIChatPopup uiChatScript;
	public CUIJobOfferPopup uiJobOfferScript;
	public CUISuperstarPopup uiSuperstarScript;
	public CUIMerchandisePopup uiMerchandiseScript;
	public CUITravelPopup uiTravelScript;
	public CUICheatPopup uiCheatScript;

	/// <summary>
	/// Names in push order, with the last entry being the popup on screen; the same name may appear
	/// more than once.
	/// </summary>
	private List<string> menuStack = new List<string>();

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	public void AddStack(string menuName)
	{
		menuStack.Add(menuName);
	}

	public int GetStackCount()
	{
		return menuStack.Count;
	}

	public string GetTopMostPopup()
	{
		// An empty stack gives an empty string, which matches no case in either switch.
		if (menuStack.Count == 0)
			return string.Empty;

		return menuStack[menuStack.Count - 1];
	}

	/// <summary>
	/// Shows only the top popup and leaves those below as they are. With an empty stack it hides
	/// the dark backdrop, starts pending bonuses and tells the tutorial that no popup is up.
	/// Otherwise it tells the tutorial a popup is up before showing the top one.
	/// </summary>
	public void ProcessingStackMenu()
	{
		if (menuStack.Count == 0)
		{
			CConst.instance.popupBlackbox.SetActive(false);
			CBonus.instance.StartProcessPendingBonus();
			CTutorial.instance.PopupActionWhenDelay(false);
			return;
		}

		CTutorial.instance.PopupActionWhenDelay(true);

		switch (GetTopMostPopup())
		{
			case "Prop": uiPropScript.ShowPropPopup(); break;
			case "ExitConfirm": uiExitConfirmScript.ShowExitConfirmPopup(); break;
			case "Error": uiErrorScript.ShowErrorPopup(); break;
			case "Currency": uiCurrencyScript.ShowCurrencyPopup(); break;
			case "Main": uiMainScript.ShowMainPopup(); break;
			case "Mission": uiMissionScript.ShowMissionPopup(); break;
			case "Spin": uiSpinScript.ShowSpinPopup(); break;
			case "SpinReward": uiSpinRewardScript.ShowSpinRewardPopup(); break;
			case "Statistic": uiStatisticScript.ShowStatisticPopup(); break;
			case "Social": uiSocialScript.ShowSocialPopup(); break;
			case "Achievement": uiAchievementScript.ShowAchievementPopup(); break;
			case "SupportUs": uiSupportScript.ShowSupportPopup(); break;
			case "Setting": uiSettingScript.ShowSettingPopup(); break;
			case "Redeem": uiRedeemScript.ShowRedeemPopup(); break;
			case "Help": uiHelpScript.ShowHelpPopup(); break;
			case "HelpDetail": uiHelpDetailScript.ShowHelpDetailPopup(); break;
			case "Credits": uiCreditsScript.ShowCreditsPopup(); break;
			case "Language": uiLanguageScript.ShowLanguagePopup(); break;
			case "CloudSave": uiCloudSaveScript.ShowCloudPopup(); break;
			case "BuyGem": uiBuyGemPopupScript.ShowBuyGemPopup(); break;
			case "Offline": uiOfflineScript.ShowOfflinePopup(); break;
			case "MiniGame": uiMiniGameScript.ShowMiniGamePopup(); break;
			case "ShopConfirm": uiShopConfirmScript.ShowShopConfirmPopup(); break;
			case "Chat": uiChatScript.ShowChatPopup(); break;
			case "JobOffer": uiJobOfferScript.ShowOfferPopup(); break;
			case "Superstar": uiSuperstarScript.ShowSuperstarPopup(); break;
			case "Merchandise": uiMerchandiseScript.ShowMerchandisePopup(); break;
			case "Travel": uiTravelScript.ShowTravelPopup(); break;
			case "Cheat": uiCheatScript.ShowCheatPopup(); break;
		}
	}

	/// <summary>
	/// The name is removed before the hide animation starts, so when the popup's hide code calls
	/// ProcessingStackMenu the next name is already on top. Does nothing on an empty stack.
	/// </summary>
	public void PopMenu()
	{
		if (menuStack.Count == 0)
			return;

		string menuName = GetTopMostPopup();
		menuStack.RemoveAt(menuStack.Count - 1);

		switch (menuName)
		{
			case "Prop": uiPropScript.PlayHideAnim(); break;
			case "ExitConfirm": uiExitConfirmScript.PlayHideAnim(); break;
			case "Error": uiErrorScript.PlayHideAnim(); break;
			case "Currency": uiCurrencyScript.PlayHideAnim(); break;
			case "Main": uiMainScript.PlayHideAnim(); break;
			case "Mission": uiMissionScript.PlayHideAnim(); break;
			case "Spin": uiSpinScript.PlayHideAnim(); break;
			case "SpinReward": uiSpinRewardScript.PlayHideAnim(); break;
			case "Statistic": uiStatisticScript.PlayHideAnim(); break;
			case "Social": uiSocialScript.PlayHideAnim(); break;
			case "Achievement": uiAchievementScript.PlayHideAnim(); break;
			case "SupportUs": uiSupportScript.PlayHideAnim(); break;
			case "Setting": uiSettingScript.PlayHideAnim(); break;
			case "Redeem": uiRedeemScript.PlayHideAnim(); break;
			case "Help": uiHelpScript.PlayHideAnim(); break;
			case "HelpDetail": uiHelpDetailScript.PlayHideAnim(); break;
			case "Credits": uiCreditsScript.PlayHideAnim(); break;
			case "Language": uiLanguageScript.PlayHideAnim(); break;
			case "CloudSave": uiCloudSaveScript.PlayHideAnim(); break;
			case "BuyGem": uiBuyGemPopupScript.PlayHideAnim(); break;
			case "Offline": uiOfflineScript.PlayHideAnim(); break;
			case "MiniGame": uiMiniGameScript.PlayHideAnim(); break;
			case "ShopConfirm": uiShopConfirmScript.PlayHideAnim(); break;
			case "Chat": uiChatScript.PlayHideAnim(); break;
			case "JobOffer": uiJobOfferScript.PlayHideAnim(); break;
			case "Superstar": uiSuperstarScript.PlayHideAnim(); break;
			case "Merchandise": uiMerchandiseScript.PlayHideAnim(); break;
			case "Travel": uiTravelScript.PlayHideAnim(); break;
			case "Cheat": uiCheatScript.PlayHideAnim(); break;
		}
	}

	/// <summary>
	/// Each pop only starts a hide animation, so all popups begin hiding in the same frame and the
	/// stack is empty when the loop ends.
	/// </summary>
	public void ClearMenu()
	{
		while (menuStack.Count > 0)
		{
			PopMenu();
		}
	}

	/// <summary>
	/// Pushes the error popup with the localized text for the id and shows it at once, on top of
	/// whatever is open.
	/// </summary>
	public void ShowErrorMessagePopupWithMessage(int localizationId)
	{
		uiErrorScript.InitializeErrorContent(CLocalization.instance.GetStringWithID(localizationId));
		AddStack("Error");
		ProcessingStackMenu();
	}
}

/*
 * Checks the bottom tab bar, the popup stack, the exit confirmation, the currency popup and the
 * animated love counter on a player past the tutorial. Handlers are called through the host, and
 * the component fields that show the result are read directly.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class UITests
{
	static Host Boot()
	{
		Host h = TestGame.StartPastTutorial();
		h.Wait(1f);
		return h;
	}

	[Fact]
	public void BottomTabsSwitchRefreshAndShowBadges()
	{
		Host h = Boot();
		CUIBot bot = CUIBot.instance;
		// A large love total makes something affordable, which raises the viewer tab badge.
		// Opening that tab clears it.
		CGame.instance.lovePoint = 1e12;
		h.Wait(1f);
		Assert.True(bot.tabs[1].notifIcon.activeSelf);

		h.Do("call CUIBot.TabPointerDown 1");
		h.Do("call CUIBot.TabClicked 1");
		// The tab animation counts as running during the switch and finishes within 0.5s.
		Assert.Equal(1, bot.GetUIBotTabAnimRunning());
		h.Wait(0.5f);
		Assert.Equal(0, bot.GetUIBotTabAnimRunning());
		Assert.Equal(1, bot.GetCurrentTab());
		Assert.True(bot.contents[1].contentCamera.gameObject.activeSelf);
		Assert.False(bot.contents[0].contentCamera.gameObject.activeSelf);
		Assert.Equal("tabMidActive", bot.tabs[1].background.sprite.name);
		Assert.Equal("tabLeftInactive", bot.tabs[0].background.sprite.name);
		Assert.False(bot.tabs[1].notifIcon.activeSelf);
		Assert.Contains("totalIncomeText = \"0/sec\"", h.Do("show CUIViewer"));
	}

	[Fact]
	public void CurrentTabTogglesThePanelAndDisabledTabsStay()
	{
		Host h = Boot();
		CUIBot bot = CUIBot.instance;
		// Clicking the tab that is already current hides the panel instead of switching.
		h.Do("call CUIBot.TabClicked 0");
		Assert.Equal(1, bot.GetUIBotAnimState());
		h.Wait(0.5f);
		Assert.Equal(CGameVisibilityType.Hidden, bot.GetVisibleState());
		Assert.Equal(bot.hiddenY, bot.panelRectTransform.anchoredPosition.y);
		Assert.False(bot.contents[0].contentCamera.gameObject.activeSelf);

		// A disabled tab ignores clicks: tab and visibility stay unchanged.
		h.Do("call CUIBot.DisableUIBotTabAtIndex 2");
		h.Do("call CUIBot.TabClicked 2");
		h.Wait(0.5f);
		Assert.Equal(0, bot.GetCurrentTab());
		Assert.Equal(CGameVisibilityType.Hidden, bot.GetVisibleState());

		h.Do("call CUIBot.TabClicked 4");
		h.Wait(0.5f);
		Assert.Equal(4, bot.GetCurrentTab());
		Assert.Equal(CGameVisibilityType.Visible, bot.GetVisibleState());
		Assert.True(bot.contents[4].contentCamera.gameObject.activeSelf);
	}

	[Fact]
	public void PopupStackShowsTheTopAndBackWalksItDown()
	{
		Host h = Boot();
		h.Do("call CUIBot.MenuButtonClicked");
		h.Do("call CUIMenuMain.StatisticMenuClicked");
		h.Wait(1f);
		Assert.Equal(2, CUIMenu.instance.GetStackCount());
		Assert.False(CUIMenu.instance.uiMainScript.mainPopup.activeSelf);
		Assert.True(CUIMenu.instance.uiStatisticScript.statisticPopup.activeSelf);

		// Each Escape pops one popup, so Main shows again and then the stack empties.
		h.Do("key Escape");
		h.Wait(1f);
		Assert.Equal("Main", CUIMenu.instance.GetTopMostPopup());
		Assert.False(CUIMenu.instance.uiStatisticScript.statisticPopup.activeSelf);
		Assert.True(CUIMenu.instance.uiMainScript.mainPopup.activeSelf);
		h.Do("key Escape");
		h.Wait(1f);
		Assert.Equal(string.Empty, CUIMenu.instance.GetTopMostPopup());

		// With no popup open, Escape opens the exit confirmation. No closes it without quitting.
		h.Do("key Escape");
		Assert.Equal("ExitConfirm", CUIMenu.instance.GetTopMostPopup());
		Assert.Contains("descLabel = \"Do you want to quit the game?\"", h.Do("show CUIExitConfirmation"));
		h.Do("call CUIExitConfirmation.ButtonNoPointerUp");
		h.Wait(1f);
		Assert.False(h.quit);
		Assert.False(CUIMenu.instance.uiExitConfirmScript.exitPopup.activeSelf);

		CUIMenu.instance.ShowErrorMessagePopupWithMessage(329000001);
		Assert.Contains("errorMessageText = \"No video is available right now. Please try again later.\"", h.Do("show CUIErrorPopup"));
		h.Do("key Escape");
		h.Wait(1f);
		Assert.False(CUIMenu.instance.uiErrorScript.popup.activeSelf);
		h.Do("key Escape");
		// Escape reopens the exit confirmation, and Yes sets the host's quit flag.
		h.Do("call CUIExitConfirmation.ButtonYesPointerUp");
		Assert.True(h.quit);
	}

	[Fact]
	public void CurrencyPopupListsEveryUnitAndCloses()
	{
		Host h = Boot();
		h.Do("call CUITop.LovePointClicked");
		h.Wait(1f);
		Assert.True(CUIMenu.instance.uiCurrencyScript.scrollRect.enabled);
		Assert.Contains("popupTitle = \"Love Currency\"", h.Do("show CUICurrencyPopup"));
		int n = DLoveCurrency.GetCurrencyLength();
		string last = h.Do("show CUICurrencyElement#" + n);
		// Each unit equals 1000 of the unit before it. The last element shows 1 of the last unit
		// and 1000 of the one before.
		Assert.Contains("text1 = \"1 " + DLoveCurrency.loveCurrency[n - 1] + "\"", last);
		Assert.Contains("text2 = \"1000 " + DLoveCurrency.loveCurrency[n - 2] + "\"", last);

		h.Do("call CUICurrencyPopup.ButtonClosePointerUp");
		h.Wait(1f);
		Assert.False(CUIMenu.instance.uiCurrencyScript.popup.activeSelf);
		Assert.Equal(0, CUIMenu.instance.GetStackCount());
	}

	[Fact]
	public void LoveCounterCountsUpToTheNewTotal()
	{
		Host h = Boot();
		CGame.instance.lovePoint = 3000d;
		CUITop.instance.StartUpdateLovePoint();
		h.Wait(0.1f);
		string counting = CUITop.instance.lovePointText.text;
		// Partway through, the counter shows neither the old value nor the new one, and it reaches
		// 3000 within 0.6s.
		Assert.NotEqual(CConverter.ToFormatString(0d, 2), counting);
		Assert.NotEqual(CConverter.ToFormatString(3000d, 2), counting);
		h.Wait(0.5f);
		Assert.Contains("lovePointText = \"" + CConverter.ToFormatString(3000d, 2) + "\"", h.Do("show CUITop"));
	}
}

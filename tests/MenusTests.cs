/*
 * Drives the menus through Host commands. Open presses the bottom menu button, waits for the main
 * popup, and can then call one CUIMenuMain method; Setting opens settings that way and presses one
 * of its buttons. Waits of 1 to 1.5 s let popups open or close before the next call or assert.
 * Tests check the menu stack, text read back with "show", PlayerPrefs, custom action rewards, and
 * a cloud save round trip through the folder named by CLOUD_SERVER_PATH.
 */
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class MenusTests
{
	static Host Open(Host h, string menu)
	{
		h.Do("call CUIBot.MenuButtonClicked");
		h.Wait(1f);
		// A null menu stops at the main popup.
		if (menu != null)
		{
			h.Do("call CUIMenuMain." + menu);
			h.Wait(1.5f);
		}
		return h;
	}

	static Host Setting(Host h, string button)
	{
		Open(h, "SettingMenuClicked");
		h.Do("call CUIMenuSetting." + button);
		h.Wait(1.5f);
		return h;
	}

	[Fact]
	public void MainMenuShowsBadgesAndOpensPopups()
	{
		Host h = TestGame.StartInGameplay();
		// One progress step on Ach06 must set the achievement badge to 1, while the mission badge
		// stays empty and hidden.
		CAchievement.instance.UpdateAchievement("Ach06", 1);
		Assert.False(CUIMenu.instance.uiMainScript.mainPopup.activeSelf || CUIMenu.instance.uiStatisticScript.statisticPopup.activeSelf);
		Assert.False(CConst.instance.popupBlackbox.activeSelf);
		Open(h, null);
		string main = h.Do("show CUIMenuMain");
		Assert.Contains("popupTitle = \"Menu\"", main);
		Assert.Contains("achievementNotificationText = \"1\"", main);
		Assert.Contains("missionNotificationText = \"\" (hidden)", main);
		h.Do("call CUIMenuMain.StatisticMenuClicked");
		h.Wait(1.5f);
		Assert.Equal("Statistic", CUIMenu.instance.GetTopMostPopup());
		Assert.True(CUIMenu.instance.uiStatisticScript.statisticPopup.activeInHierarchy);
		h.Do("call CUIMenuStatistic.CloseStatisticClicked");
		h.Wait(1.5f);
		Assert.True(CUIMenu.instance.uiMainScript.mainPopup.activeInHierarchy);
		// Closing Statistic returns to Main. Closing Main empties the stack and leaves the
		// statistic element inactive.
		h.Do("call CUIMenuMain.CloseMainClicked");
		h.Wait(1.5f);
		Assert.Equal(0, CUIMenu.instance.GetStackCount());
		Assert.Contains("popupTitle = \"Menu\" (hidden)", h.Do("show CUIMenuMain"));
		Assert.Contains("(inactive)", h.Do("show CUIStatisticElement"));
	}

	[Fact]
	public void MissionCompletedByPlayIsClaimedAndANewOneComes()
	{
		Host h = TestGame.StartInGameplay();
		// Mission6 needs one love bottle collection; the 16 s wait comes before the collect call.
		CMission.instance.GenerateMission("Mission6", 1);
		Assert.Contains("missionText = \"Collect the love bottle 1 more times\"", h.Do("show CUIBot"));
		h.Wait(16f);
		h.Do("call CLoveBottle.CollectLoveBottle");
		Assert.True(CMission.instance.IsMissionCompleted());
		Assert.Contains("missionText = \"Mission complete! Claim your reward.\"", h.Do("show CUIBot"));
		Open(h, "MissionMenuClicked");
		Assert.Contains("missionText = \"Mission complete! Claim your reward.\"", h.Do("show CUIMenuMission"));
		int gem = CGame.instance.gem;
		// Claiming replaces the mission at once. The 5-gem reward shows in the count only after
		// the menus close and 5 s pass.
		h.Do("call CUIMenuMission.ClaimRewardClicked");
		h.Wait(1f);
		Assert.NotEqual("Mission6", CMission.instance.activeMission.missionId);
		Assert.False(CMission.instance.IsMissionCompleted());
		h.Do("call CUIMenuMission.CloseMissionClicked");
		h.Do("call CUIMenuMain.CloseMainClicked");
		h.Wait(5f);
		Assert.Equal(gem + 5, CGame.instance.gem);
	}

	[Fact]
	public void MissionSkipTakesTwoPressesAndGems()
	{
		Host h = TestGame.StartInGameplay();
		CMission.instance.GenerateMission("Mission3", 1);
		// This sets the gems to exactly 20. The first skip press completes nothing; the second
		// completes the mission and costs 5, leaving 15.
		CGame.instance.UpdateGemValue(20 - CGame.instance.gem);
		Open(h, "MissionMenuClicked");
		Assert.Contains("buttonText = \"Skip for 5\"", h.Do("show CUIMenuMission"));
		h.Do("call CUIMenuMission.ClaimRewardClicked");
		Assert.False(CMission.instance.IsMissionCompleted());
		h.Do("call CUIMenuMission.ClaimRewardClicked");
		Assert.True(CMission.instance.IsMissionCompleted());
		Assert.Equal(15, CGame.instance.gem);
	}

	[Fact]
	public void MissionSkipWithoutGemsAsksForBuyGem()
	{
		Host h = TestGame.StartInGameplay();
		CMission.instance.GenerateMission("Mission3", 2);
		// With 0 gems the skip opens BuyGem and leaves the mission open.
		CGame.instance.UpdateGemValue(-CGame.instance.gem);
		Open(h, "MissionMenuClicked");
		h.Do("call CUIMenuMission.ClaimRewardClicked");
		Assert.Equal("BuyGem", CUIMenu.instance.GetTopMostPopup());
		Assert.False(CMission.instance.IsMissionCompleted());
	}

	[Fact]
	public void AchievementCountsUpFromPlayAndAStarIsClaimed()
	{
		Host h = TestGame.StartInGameplay();
		h.Wait(16f);
		h.Do("call CLoveBottle.CollectLoveBottle");
		Open(h, "AchievementMenuClicked");
		// After one collect, element 1 (Ach05) reads CLAIM!. Claiming gives one star and shows
		// 1/10, and a second claim adds no star.
		CUIAchievementElement bottle = CUIMenu.instance.uiAchievementScript.elements[1];
		Assert.Equal("CLAIM!", bottle.barText.text);
		int gem = CGame.instance.gem;
		bottle.ClaimRewardClicked();
		Assert.Equal(1, CAchievement.instance.achievementList["Ach05"].starValue);
		Assert.Equal("1/10", bottle.barText.text);
		bottle.ClaimRewardClicked();
		Assert.Equal(1, CAchievement.instance.achievementList["Ach05"].starValue);
		h.Do("call CUIMenuAchievement.CloseAchievementClicked");
		h.Do("call CUIMenuMain.CloseMainClicked");
		h.Wait(5f);
		Assert.Equal(gem + 5, CGame.instance.gem);
	}

	[Fact]
	public void StatisticsFollowPlay()
	{
		Host h = TestGame.StartInGameplay();
		h.Wait(16f);
		h.Do("call CLoveBottle.CollectLoveBottle");
		Open(h, "StatisticMenuClicked");
		CUIStatisticElement[] stats = CUIMenu.instance.uiStatisticScript.statisticElements;
		// Statistic 8 counts love bottles and shows 1; the text of statistic 0 must change within
		// 2 s of play.
		Assert.Equal("Love bottles collected", stats[8].descriptionText.text);
		Assert.Equal("1", stats[8].valueText.text);
		string before = stats[0].valueText.text;
		h.Wait(2f);
		Assert.NotEqual(before, stats[0].valueText.text);
	}

	[Fact]
	public void SettingsVolumeNotificationAndRestore()
	{
		Host h = Setting(TestGame.StartInGameplay(), "NotificationPointerUp");
		// Setting already pressed Notification once. Each press flips the sign of NotifCheck, so
		// the next press stores the negated value.
		int notif = PlayerPrefs.GetInt("NotifCheck");
		h.Do("call CUIMenuSetting.NotificationPointerUp");
		Assert.Equal(-notif, PlayerPrefs.GetInt("NotifCheck"));
		// Holding at x 300 and moving to x 230 while the music circle is down must set the music
		// volume to 0.3, also stored as BGMVolume.
		h.Do("hold 300 300");
		h.Do("call CUIMenuSetting.MusicCirclePointerDown");
		h.Do("hold 230 300");
		h.Do("call CUIMenuSetting.MusicCirclePointerUp");
		h.Do("release");
		Assert.Equal(0.3f, CSound.instance.bgmVolume, 3);
		Assert.Equal(CSound.instance.bgmVolume, PlayerPrefs.GetFloat("BGMVolume"));
		h.Do("call CUIMenuSetting.RestorePurchasePointerUp");
		h.Do("call CUIMenuSetting.CreditsButtonClicked");
		h.Wait(1.5f);
		Assert.Contains("gameDesignText = \"Game design: The Team\"", h.Do("show CUIMenuCredits"));
	}

	[Fact]
	public void LanguageChangeRelocalizesAndIsKept()
	{
		Host h = Setting(TestGame.StartInGameplay(), "LanguagePointerUp");
		// The second language checkbox plus OK stores id as ACTIVE_LANGUAGE and relabels the
		// settings text.
		h.Do("call CUILanguageCheckbox#2.MarkPointerUp");
		h.Do("call CUIMenuLanguage.ButtonOKPointerUp");
		h.Wait(1.5f);
		Assert.Equal("id", PlayerPrefs.GetString("ACTIVE_LANGUAGE"));
		Assert.Contains("musicText = \"Musik:\"", h.Do("show CUIMenuSetting"));
	}

	[Fact]
	public void HelpTopicsPageLeftAndRight()
	{
		Host h = Setting(TestGame.StartInGameplay(), "HelpButtonPointerUp");
		h.Do("call CUIMenuHelpPopup.button2PointerUp");
		h.Wait(1.5f);
		string page = h.Do("show CUIMenuHelpDetailPopup");
		Assert.Contains("helpTitle = \"Viewers\"", page);
		// Right moves from Viewers to Souvenirs, the last topic, where the right arrow hides; left
		// moves back.
		h.Do("call CUIMenuHelpDetailPopup.RightArrowPointerUp");
		Assert.Contains("helpTitle = \"Souvenirs\"", h.Do("show CUIMenuHelpDetailPopup"));
		Assert.False(CUIMenu.instance.uiHelpDetailScript.rightArrow.gameObject.activeSelf);
		h.Do("call CUIMenuHelpDetailPopup.LeftArrowPointerUp");
		Assert.Contains("helpTitle = \"Viewers\"", h.Do("show CUIMenuHelpDetailPopup"));
	}

	[Fact]
	public void SocialButtonsReachTheirStandIns()
	{
		// Logging out first makes the login done by Invite visible through FB.IsLoggedIn.
		FB.LogOut();
		Host h = Open(TestGame.StartInGameplay(), "SocialMenuPointerUp");
		// Cleared so that only the two button presses are recorded, in order.
		PlayGames.calls.Clear();
		h.Do("call CUIMenuSocial.InviteButtonPointerUp");
		Assert.True(FB.IsLoggedIn);
		h.Do("call CUIMenuSocial.AchievementButtonPointerUp");
		h.Do("call CUIMenuSocial.LeaderboardButtonPointerUp");
		Assert.Equal(new[] { "ShowAchievementsUI", "ShowLeaderboardUI" }, PlayGames.calls);
	}

	[Fact]
	public void CloudSaveThenLoadOnAFreshFolderRestoresProgress()
	{
		string cloud = TestGame.NewDataFolder();
		// The cloud path is a fresh folder, so the first load is expected to fail. The variable is
		// reset to null at the end.
		Environment.SetEnvironmentVariable("CLOUD_SERVER_PATH", cloud);
		FB.LogOut();
		Host h = Setting(TestGame.StartInGameplay(), "CloudPointerUp");
		h.Do("call CUIMenuCloudSave.ConnectButtonPointerUp");
		h.Do("call CUIMenuCloudSave.CloudLoadPointerUp");
		Assert.Contains("_cloudStatusText = \"Loading", h.Do("show CUIMenuCloudSave"));
		h.Wait(0.5f);
		Assert.Contains("_cloudStatusText = \"Cloud load failed.\"", h.Do("show CUIMenuCloudSave"));
		CStatistic.instance.AddStatisticData("stat027", 7);
		CAchievement.instance.UpdateAchievement("Ach06", 3);
		CMerchandise.instance.AddNewMerchandise("Bunbu Pin");
		CBonus.instance.UpdateSouvenirBonus("svnBonus2", 0.1);
		// Data changed after the failed load is saved: stat027 at 7, Ach06 progress at 3, and a
		// souvenir bonus of 0.1.
		h.Do("call CUIMenuCloudSave.CloudSavePointerUp");
		h.Wait(0.5f);
		Assert.Contains("_cloudStatusText = \"Saved to the cloud.\"", h.Do("show CUIMenuCloudSave"));

		// A new session starts with stat027 at 0. The cloud load brings it back, and the loop
		// waits up to 20 × 0.5 = 10 s for the scene to be Gameplay again.
		h = Setting(TestGame.StartInGameplay(), "CloudPointerUp");
		Assert.Equal(0d, CStatistic.instance.statisticData["stat027"]);
		h.Do("call CUIMenuCloudSave.CloudLoadPointerUp");
		h.Wait(3f);
		for (int i = 0; i < 20 && TestGame.Scene != "Gameplay"; i++) h.Wait(0.5f);
		Assert.Equal(7d, CStatistic.instance.statisticData["stat027"]);
		Assert.Equal(3d, CAchievement.instance.achievementList["Ach06"].progress);
		Assert.Equal(0.15, CBonus.instance.GetTotalBonusByBonusType("viewer"), 6);
		Environment.SetEnvironmentVariable("CLOUD_SERVER_PATH", null);
	}

	[Fact]
	public void RedeemGrantsOnceAndShowsErrors()
	{
		FB.LogOut();
		Host h = Open(TestGame.StartInGameplay(), "RedeemPointerUp");
		h.Do("call CUIMenuRedeem.ConnectButtonPointerUp");
		h.Do("call CUIMenuRedeem.CloseButtonPointerUp");
		h.Wait(1.5f);
		h.Do("call CUIMenuMain.RedeemPointerUp");
		h.Wait(1.5f);
		CUIMenuRedeem redeem = CUIMenu.instance.uiRedeemScript;
		// An unknown code shows Processing at once, then "Invalid code." after 0.2 s.
		redeem.inputField.text = "NOSUCHCODE";
		h.Do("call CUIMenuRedeem.RedeemButtonPointerUp");
		Assert.Equal("Processing", redeem.processingText.GetComponent<UnityEngine.UI.Text>().text);
		h.Wait(0.2f);
		Assert.Equal("Invalid code.", redeem.failedText.text);
		int gem = CGame.instance.gem;
		// Text set through the command is expected to read upper-case. GEMS50 grants 50 gems, and
		// a second redeem of the same code fails.
		h.Do("call InputField.set_text gems50");
		Assert.Equal("GEMS50", redeem.inputField.text);
		h.Do("call CUIMenuRedeem.RedeemButtonPointerUp");
		h.Wait(0.2f);
		Assert.Equal("+50 gems", redeem.redeemRewardText.text);
		h.Do("touch 100 100");
		redeem.inputField.text = "GEMS50";
		h.Do("call CUIMenuRedeem.RedeemButtonPointerUp");
		h.Wait(0.2f);
		Assert.Equal("This code has already been redeemed.", redeem.failedText.text);
		// Visit page is pressed twice and must use up the BDTFb reward. After the menus close, the
		// gem total must include at least the 50.
		h.Do("call CUIMenuRedeem.VisitPagePointerUp");
		h.Do("call CUIMenuRedeem.VisitPagePointerUp");
		h.Do("call CUIMenuRedeem.CloseButtonPointerUp");
		h.Do("call CUIMenuMain.CloseMainClicked");
		h.Wait(6f);
		Assert.True(CGame.instance.gem > gem + 50 - 1);
		Assert.False(CCustomAction.instance.HasRemainingReward("BDTFb"));
	}

	[Fact]
	public void SupportLinksAndRateGrantOnce()
	{
		Host h = Open(TestGame.StartInGameplay(), null);
		// Rate, and each support link, grants its reward once: a second press on the same link
		// leaves rewardCounter unchanged.
		h.Do("call CUIMenuMain.RatePointerUp");
		Assert.False(CCustomAction.instance.HasRemainingReward("Rate"));
		h.Do("call CUIMenuMain.SupportMenuPointerUp");
		h.Wait(1.5f);
		h.Do("call CUISupportPopup.MelnelioTwitterPointerUp");
		Assert.False(CCustomAction.instance.HasRemainingReward("MelnelioTw"));
		int counter = CCustomAction.instance.actionCounterDict["MelnelioTw"].rewardCounter;
		h.Do("call CUISupportPopup.MelnelioTwitterPointerUp");
		Assert.Equal(counter, CCustomAction.instance.actionCounterDict["MelnelioTw"].rewardCounter);
	}

	[Fact]
	public void ClockSetBackShowsTheCheatWarning()
	{
		string dir = TestGame.NewDataFolder();
		Host h = TestGame.StartInGameplay(dir);
		// A last claim time two hours in the future is saved and reloaded, so the game must read
		// the clock as set back and show the Cheat popup.
		CLoveBottle.instance.lastClaimLoveBottle = DateTime.UtcNow.AddHours(2);
		CLoveBottle.instance.SaveData();
		h = TestGame.StartInGameplay(dir);
		h.Wait(1f);
		Assert.Equal("Cheat", CUIMenu.instance.GetTopMostPopup());
		Assert.Contains("desc1Text = \"Your device clock was set back.\"", h.Do("show CUICheatPopup"));
	}
}

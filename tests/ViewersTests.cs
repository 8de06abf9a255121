/*
 * Covers viewers, souvenirs, hype balloons, the superstar tap bonus, the love bottle and offline
 * earnings, condition talk, and tab badges. Each test starts past the tutorial, buys through UI
 * handler calls that return "True" or "False", and checks balances and rates. Some tests save,
 * quit and restart on persistentDataPath to check that purchases persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ViewersTests
{
	static Host StartGameplay()
	{
		return WaitGameplay(TestGame.StartPastTutorial());
	}

	static Host WaitGameplay(Host h)
	{
		// Polls with up to 60 one-second waits until CViewerList exists, then waits one more
		// second for it to finish starting.
		for (int i = 0; i < 60 && CViewerList.instance == null; i++) h.Do("wait 1");
		h.Do("wait 1");
		return h;
	}

	static string Buy(Host h, string tab, string button, string id)
	{
		// Returns the handler's result as text, trimmed so that it compares equal to "True" or
		// "False".
		return h.Do("call " + tab + "." + button + " " + id).Trim();
	}

	[Fact]
	public void BuyViewersPaysLevelsShowsOnStageAndRaisesRate()
	{
		Host h = StartGameplay();
		CGame.instance.lovePoint = 5;
		// 5 love cannot pay for the first Mouse, which costs 10 (1e6 - 10 afterwards).
		Assert.Equal("False", Buy(h, "CUIViewer", "Button1Press", "Mouse"));
		Assert.Equal(0, CViewerList.instance.viewerList["Mouse"]);

		CGame.instance.lovePoint = 1e6;
		double rate = CGame.instance.GetTotalRate();
		Assert.Equal("True", Buy(h, "CUIViewer", "Button1Press", "Mouse"));
		Assert.Equal(1e6 - 10, CGame.instance.lovePoint, 6);
		Assert.Equal(1, CViewerList.instance.viewerList["Mouse"]);
		Assert.True(CViewerList.instance.viewerDisplay[0].activeSelf);
		Assert.True(CGame.instance.GetTotalRate() > rate);

		Assert.Equal("True", Buy(h, "CUIViewer", "Button10Press", "Mouse"));
		Assert.Equal(11, CViewerList.instance.viewerList["Mouse"]);
		// After 11 levels, two more ten-level buys bring Mouse to maxViewerLevel. Further buys
		// then return False.
		Buy(h, "CUIViewer", "Button10Press", "Mouse");
		Buy(h, "CUIViewer", "Button10Press", "Mouse");
		Assert.Equal(DViewer.maxViewerLevel, CViewerList.instance.viewerList["Mouse"]);
		Assert.Equal("False", Buy(h, "CUIViewer", "Button1Press", "Mouse"));
		Assert.Contains("button1MaxText = \"MAX\"", h.Do("show CUIViewerElement"));

		// Data is saved before quitting so the restart can load the max level.
		CPermanentStorage.instance.SaveData();
		h.Do("quit");
		WaitGameplay(TestGame.Start(Application.persistentDataPath));
		Assert.Equal(DViewer.maxViewerLevel, CViewerList.instance.viewerList["Mouse"]);
		Assert.True(CViewerList.instance.viewerDisplay[0].activeSelf);
	}

	[Fact]
	public void HypeFillsShowsBalloonAndTouchPaysGoldenHearts()
	{
		Host h = StartGameplay();
		CGame.instance.lovePoint = 100;
		Buy(h, "CUIViewer", "Button1Press", "Mouse");
		h.Do("wait 2");
		// Two seconds after the buy, the hype meter is somewhere between 10 and 40.
		Assert.InRange(CViewerList.instance.viewerHypeMeterList["Mouse"], 10d, 40d);

		// A tap amount of 150 is capped at 100, which shows the balloon.
		h.Do("call CViewerList.UpdateHypeViewerMeterByTap 150");
		CViewerHypeDisplay hype = CViewerList.instance.viewerHypeDisplay[0];
		Assert.Equal(100d, CViewerList.instance.viewerHypeMeterList["Mouse"]);
		Assert.True(hype.IsShown && hype.gameObject.activeSelf);

		h.Do("wait 1");
		double lovePoint = CGame.instance.lovePoint;
		Vector3 p = Camera.main.WorldToScreenPoint(hype._baloonCollider.transform.position);
		// The balloon's screen point is formatted with the invariant culture, so the host always
		// gets '.' as the decimal separator.
		h.Do(FormattableString.Invariant($"touch {p.x} {p.y}"));
		h.Do("wait 0.5");
		Assert.False(hype.gameObject.activeSelf);
		Assert.True(CViewerList.instance.viewerHypeMeterList["Mouse"] < 10d);
		// Popping the balloon pays at least 5 tap criticals. The 1e-6 allows for floating-point
		// rounding.
		Assert.True(CGame.instance.lovePoint >= lovePoint + CGame.instance.GetTapCriticalWithoutSuperstar() * 5 - 1e-6);
	}

	[Fact]
	public void BuySouvenirsAppliesBonusesAndFollowsLinkedViewer()
	{
		Host h = StartGameplay();
		CGame.instance.lovePoint = 1e7;
		// A souvenir cannot be bought until its linked viewer has been bought.
		Assert.Equal("False", Buy(h, "CUISouvenir", "Button1Press", "Cheese"));

		Buy(h, "CUIViewer", "Button1Press", "Mouse");
		Assert.Equal("True", Buy(h, "CUISouvenir", "Button1Press", "Cheese"));
		Assert.Equal(0.1, CSouvenirList.instance.CalculateSouvenirIncome(), 6);
		Assert.Equal("True", Buy(h, "CUISouvenir", "Button10Press", "Cheese"));
		Assert.Equal(11, CSouvenirList.instance.souvenirList["Cheese"]);
		Assert.Equal(0.1, CBonus.instance.souvenirBonusList["svnBonus1"], 6);
		Assert.Equal(0.5, CBonus.instance.souvenirBonusList["svnBonus4"], 6);
		Assert.True(CUISouvenir.instance.souvenirElements[0].bonusIconGroup.activeSelf);

		Buy(h, "CUIViewer", "Button10Press", "Mouse");
		// With Mouse at level 11, the income of the 11 Cheese rises from 0.1 each to 11 × 1.1.
		Assert.Equal(11 * 1.1, CSouvenirList.instance.CalculateSouvenirIncome(), 6);

		CPermanentStorage.instance.SaveData();
		h.Do("quit");
		WaitGameplay(TestGame.Start(Application.persistentDataPath));
		Assert.Equal(11, CSouvenirList.instance.souvenirList["Cheese"]);
		Assert.Equal(0.5, CBonus.instance.souvenirBonusList["svnBonus4"], 6);
	}

	[Fact]
	public void SuperstarTapsLevelUpRaiseBonusesDecayAndPopupListsThem()
	{
		Host h = StartGameplay();
		double tapRate = CGame.instance.GetTapBonusRate();
		double viewerRate = CGame.instance.GetViewerBonusRate();
		// 20 touches reach superstar level 1. That raises only the tap rate, not the viewer rate.
		for (int i = 0; i < 20; i++) h.Do("touch 400 700");
		Assert.Equal(1, CSuperstar.instance.currSuperstarLevel);
		Assert.True(CGame.instance.GetTapBonusRate() > tapRate);
		Assert.Equal(viewerRate, CGame.instance.GetViewerBonusRate(), 6);
		h.Do("call CUIBonusBaloon.ShowBonusBaloon Superstar \"\"");
		Assert.Contains("_bonusText = \"x1.5\"", h.Do("show CUIBonusRect#1"));

		h.Do("call CUIMenu.AddStack Superstar");
		h.Do("call CUIMenu.ProcessingStackMenu");
		Assert.True(CUIMenu.instance.uiSuperstarScript.popup.activeSelf);
		Assert.DoesNotContain("bonusText = \"\"", h.Do("show CUISuperstarBox"));

		// Ten idle seconds drop the level to 0, restore the tap rate and clear bonus
		// notifications.
		h.Do("wait 10");
		Assert.Equal(0, CSuperstar.instance.currSuperstarLevel);
		Assert.Equal(tapRate, CGame.instance.GetTapBonusRate(), 6);
		Assert.Empty(CUIBonusNotification.instance.bonusNotificationList);
	}

	[Fact]
	public void LoveBottleFillsCollectsOfflineEarningsAndSchedulesNotification()
	{
		Host h = StartGameplay();
		CGame.instance.lovePoint = 100;
		Buy(h, "CUIViewer", "Button1Press", "Mouse");
		h.Do("wait 16");
		Assert.True(CLoveBottle.instance.IsReadyToCollect());
		double lovePoint = CGame.instance.lovePoint;
		// After 16s the bottle is ready. Collecting it adds exactly its max capacity.
		double capacity = CLoveBottle.instance.GetLoveBottleMaxCapacity();
		h.Do("call CUILoveBottle.LoveBottlePointerUp");
		Assert.Equal(lovePoint + capacity, CGame.instance.lovePoint, 3);
		Assert.False(CLoveBottle.instance.IsReadyToCollect());

		LocalNotification.scheduled.Clear();
		h.Do("pause");
		// Pausing schedules notification 1001 for 1800s.
		Assert.Contains(LocalNotification.scheduled, n => n.id == 1001 && n.delaySeconds == 1800);
		// Moving the offline date back an hour makes resume compute an offline earning, and resume
		// cancels 1001.
		CLoveBottle.instance.offlineCalculationDate = DateTime.UtcNow.AddHours(-1);
		h.Do("resume");
		Assert.True(CLoveBottle.instance.HasOfflineEarning());
		Assert.Contains(1001, LocalNotification.cancelled);

		double earning = CLoveBottle.instance.offlineEarningValue;
		lovePoint = CGame.instance.lovePoint;
		h.Do("call CUILoveBottle.LoveBottlePointerUp");
		h.Do("wait 1");
		Assert.Contains("buttonText = \"Collect\"", h.Do("show CUIMenuOffline"));
		// Collecting through the offline menu adds at least the shown earning and clears it.
		h.Do("call CUIMenuOffline.ButtonOkPointerUp");
		h.Do("wait 1");
		Assert.False(CLoveBottle.instance.HasOfflineEarning());
		Assert.True(CGame.instance.lovePoint >= lovePoint + earning);
	}

	[Fact]
	public void RegisteredTalkShowsItsLineAndHidesUnregisteredDoesNot()
	{
		Host h = StartGameplay();
		h.Do("call CTalkingCharacter.RegisterConditionTalk 109");
		h.Do("wait 0.5");
		Assert.Contains("A new viewer joined the show!", h.Do("show CUITalkingCharacter"));
		h.Do("wait 6");
		Assert.False(CTalkingCharacter.instance.uiTalkingCharacterScript.gameObject.activeSelf);

		CTalkingCharacter.instance.RegisterConditionTalk(103);
		// Unregistering before the talk is shown means nothing is shown.
		CTalkingCharacter.instance.UnregisterConditionTalk(103);
		h.Do("wait 0.5");
		Assert.False(CTalkingCharacter.instance.uiTalkingCharacterScript.gameObject.activeSelf);
	}

	[Fact]
	public void BadgesMarkAffordableViewerAndSouvenirUntilSeen()
	{
		Host h = StartGameplay();
		CGame.instance.lovePoint = 0;
		h.Do("wait 1");
		Assert.False(CUIBot.instance.tabs[1].notifIcon.activeSelf);
		CGame.instance.lovePoint = 10;
		h.Do("wait 1");
		Assert.True(CUIBot.instance.tabs[1].notifIcon.activeSelf);
		// Marking viewers seen clears the badge even though a viewer is still affordable.
		h.Do("call CViewerList.UpdateViewerNotifSeen");
		h.Do("wait 1");
		Assert.False(CUIBot.instance.tabs[1].notifIcon.activeSelf);

		CGame.instance.lovePoint = 1000;
		Buy(h, "CUIViewer", "Button1Press", "Mouse");
		Assert.True(CSouvenirList.instance.CheckSouvenirCondition());
		h.Do("call CSouvenirList.UpdateSouvenirNotifSeen");
		Assert.False(CSouvenirList.instance.CheckSouvenirCondition());
	}
}

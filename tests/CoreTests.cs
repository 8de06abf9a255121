/*
 * Checks core play through a Host: stage taps, critical taps, upgrades, prop equipping, pending
 * rewards and saving. Boot starts past the tutorial and waits 0.2 s, so love point changes come
 * only from the action under test. Passing the same data folder to a second Boot reloads what the
 * first session saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreTests
{
	/* In Gameplay with the tutorial done, a few frames after its Start (no income tick yet) */
	static Host Boot(string dir = null)
	{
		Host h = TestGame.StartPastTutorial(dir);
		h.Wait(0.2f);
		return h;
	}

	[Fact]
	public void StageTapAddsLoveAndTopBarShowsIt()
	{
		Host h = Boot();
		double before = CGame.instance.lovePoint;
		h.Do("touch 360 640");
		double gained = CGame.instance.lovePoint - before;
		// A tap at 360,640 gives either the normal or the critical amount, so either one passes.
		Assert.True(gained == CGame.instance.GetTap() || gained == CGame.instance.GetTapCritical());
		CGame.instance.UpdateGemValue(7);
		// Two seconds let the top bar refresh. The love text must match ToFormatString with 2
		// decimals, and the gem text must show 7, so the test expects to start from 0 gems.
		h.Wait(2f);
		string top = h.Do("show CUITop");
		Assert.Contains("lovePointText = \"" + CConverter.ToFormatString(CGame.instance.lovePoint, 2) + "\"", top);
		Assert.Contains("gemText = \"7\"", top);
	}

	[Fact]
	public void CriticalTapGivesTheCriticalMultiple()
	{
		Host h = Boot();
		// A crit-chance bonus of value 1 for 60 s makes this tap critical, and a critical tap
		// gives 5 times GetTap.
		CBonus.instance.AddTemporaryBonus("chat", "Booming Topic", "bn-critchance-up", 60, 1d, false);
		double before = CGame.instance.lovePoint;
		h.Do("touch 360 640");
		Assert.Equal(CGame.instance.GetTap() * 5d, CGame.instance.lovePoint - before, 6);
	}

	[Fact]
	public void UpgradePaysRaisesTapAndOffersTheNewProp()
	{
		Host h = Boot();
		double price = DPlayer.playerTable[new CPlayerKey(2)].price;
		// One more than the level-2 price: after the upgrade exactly 1 love point remains and the
		// tap rises to 2.
		CGame.instance.lovePoint = price + 1d;
		h.Do("call CUIPlayer.UpgradePlayer");
		Assert.Equal(2, CPlayer.instance.level);
		Assert.Equal(1d, CGame.instance.lovePoint, 6);
		Assert.Equal(2d, CGame.instance.GetTap(), 6);
		Assert.Equal("Prop", CUIMenu.instance.GetTopMostPopup());
		// Equipping the offered prop sets background bg2 and empties the menu stack.
		h.Do("call CUIPropPopup.EquipButtonClicked");
		h.Wait(1f);
		Assert.Equal("bg2", CProps.instance.activeBgId);
		Assert.Equal(0, CUIMenu.instance.GetStackCount());
	}

	[Fact]
	public void UpgradeNeedsThePriceAndStopsAtMax()
	{
		Host h = Boot();
		// One short of the price: the level stays at 1.
		CGame.instance.lovePoint = DPlayer.playerTable[new CPlayerKey(2)].price - 1d;
		h.Do("call CUIPlayer.UpgradePlayer");
		Assert.Equal(1, CPlayer.instance.level);

		// At max level even 1e12 love points upgrade nothing, and the label reads MAX.
		CPlayer.instance.level = DPlayer.maxPlayerLevel;
		CGame.instance.lovePoint = 1e12;
		h.Do("call CUIPlayer.UpgradePlayer");
		h.Do("call CUIPlayer.UpdateAllDisplay");
		Assert.Equal(DPlayer.maxPlayerLevel, CPlayer.instance.level);
		Assert.Contains("upgMaxText = \"MAX\"\n", h.Do("show CUIPlayer"));
	}

	[Fact]
	public void PropTabsEquipOnlyUnlockedProps()
	{
		Host h = Boot();
		// At level 3, speaker element 2 equips but element 3 does not, so spk2 stays active.
		CPlayer.instance.level = 3;
		h.Do("call CUIPlayer.PropTabClicked 1");
		Assert.Equal("spk", CUIPlayer.instance.GetActiveTabType());
		h.Do("call CUIPropElement#2.PointerUpHandler x");
		Assert.Equal("spk2", CProps.instance.activeSpeakerId);
		h.Do("call CUIPropElement#3.PointerUpHandler x");
		Assert.Equal("spk2", CProps.instance.activeSpeakerId);
		h.Do("call CUIPlayer.PropTabClicked 0");
		Assert.Equal("bg1_" + CGame.instance.currentLocation, CProps.instance.activeBgId);
	}

	[Fact]
	public void PendingRewardsFlyInOneAfterAnother()
	{
		Host h = Boot();
		// Once all three have flown in, 100 - 30 = 70 love points and 4 gems. Just after the
		// start, the first shows +100 but nothing has been applied yet.
		CBonus.instance.AddPendingBonus("chat", "test", "lp+", 100d);
		CBonus.instance.AddPendingBonus("chat", "test", "lp-", -30d);
		CBonus.instance.AddPendingBonus("chat", "test", "gem+", 4d);
		CBonus.instance.StartProcessPendingBonus();
		h.Wait(0.1f);
		Assert.Contains("textObj = \"+100\"", h.Do("show CUIResourceAnimation"));
		Assert.Equal(0d, CGame.instance.lovePoint);
		h.Wait(3f);
		Assert.Equal(70d, CGame.instance.lovePoint, 6);
		Assert.Equal(4, CGame.instance.gem);
	}

	[Fact]
	public void ProgressIsSavedAndIncomeAdded()
	{
		// A fresh folder, so the second Boot reads only this test's save.
		string dir = TestGame.NewDataFolder();
		Host h = Boot(dir);
		CGame.instance.lovePoint = 500d;
		CGame.instance.UpdateGemValue(9);
		// Raising the level by 2 from 1 is expected to give 3 after the reload.
		CPlayer.instance.UpdatePlayerLevel(2);
		CProps.instance.ChangeProp("spk", "spk2");
		CViewerList.instance.AddViewer("Mouse", 1);
		CGame.instance.CalculateViewerIncomePerSecond();
		double rate = CGame.instance.GetTotalRate();
		Assert.True(rate > 0d);
		h.Wait(3f);
		// The 3 s wait must add at least 2 s of income at the computed rate.
		Assert.True(CGame.instance.lovePoint >= 500d + 2d * rate);
		double saved = CGame.instance.lovePoint;
		// Here the pause is what saves. The second Boot on the same folder must load the saved
		// love points, gems, level and speaker.
		h.Do("pause");

		Boot(dir);
		Assert.Equal(saved, CGame.instance.lovePoint, 6);
		Assert.Equal(9, CGame.instance.gem);
		Assert.Equal(3, CPlayer.instance.level);
		Assert.Equal("spk2", CProps.instance.activeSpeakerId);
	}
}

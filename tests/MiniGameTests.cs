/*
 * Plays the Match the Beat mini game. OpenMiniGame starts past the tutorial at player level 5,
 * opens the notice popup and presses play. WaitForPlayerTurn polls every 0.2 s, up to 100 times,
 * until Phase is PLAYER_TURN, and Press sends one arrow call per character. Field reads private
 * fields by reflection, so renaming one breaks these tests at run time, not at compile time.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class MiniGameTests
{
	static T Field<T>(object o, string name)
	{
		// If no non-public instance field has that name, GetField returns null and the call throws
		// NullReferenceException; a field of another type throws InvalidCastException.
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	static Host OpenMiniGame(string dir)
	{
		Host h = TestGame.StartPastTutorial(dir);
		CPlayer.instance.level = 5;
		h.Do("call CUIMiniGameNotif.OnMiniGameNotifPointerUp");
		h.Wait(0.5f);
		h.Do("call CUIMenuMiniGame.PlayerButtonPointerUp");
		h.Wait(0.1f);
		return h;
	}

	static CMTBGame WaitForPlayerTurn(Host h)
	{
		CMTBGame game = Object.FindObjectOfType<CMTBGame>();
		for (int i = 0; i < 100 && game.Phase != MTBPhaseEnum.PLAYER_TURN; i++) h.Wait(0.2f);
		Assert.Equal(MTBPhaseEnum.PLAYER_TURN, game.Phase);
		return game;
	}

	static void Press(Host h, string arrows)
	{
		foreach (char arrow in arrows) h.Do("call CMTBGame.OnArrowButtonClicked " + arrow);
	}

	[Fact]
	public void NoticeShowsAfterIntervalPopupDeclinesOrPlays()
	{
		Host h = TestGame.StartPastTutorial();
		// With HAS_PLAY_MINIGAME set, the notice icon must be off at 20 s and on by 31 s.
		PlayerPrefs.SetInt("HAS_PLAY_MINIGAME", 1);
		CPlayer.instance.level = 5;
		GameObject icon = Field<UnityEngine.UI.Image>(CUIMiniGameNotif.Instance, "_miniGameNotifIcon").gameObject;
		h.Wait(20f);
		Assert.False(icon.activeSelf);
		h.Wait(11f);
		Assert.True(icon.activeSelf);

		h.Do("call CUIMiniGameNotif.OnMiniGameNotifPointerUp");
		h.Wait(0.5f);
		Assert.Contains("_miniGameTitle = \"Match the Beat\"", h.Do("show CUIMenuMiniGame"));
		h.Do("call CUIMenuMiniGame.CloseMiniGamePointerUp");
		h.Wait(1f);
		Assert.False(CUIMenu.instance.uiMiniGameScript.popup.activeSelf);

		h.Do("call CUIMiniGameNotif.OnMiniGameNotifPointerUp");
		h.Wait(0.5f);
		h.Do("call CUIMenuMiniGame.PlayerButtonPointerUp");
		h.Wait(0.1f);
		Assert.Equal("MG_MatchTheBeat", TestGame.Scene);
	}

	[Fact]
	public void TutorialThenCountdownThenDancerThenPlayerTurn()
	{
		Host h = OpenMiniGame(TestGame.NewDataFolder());
		Assert.Contains("(active)", h.Do("show CMTBTutorialPopup"));
		h.Do("call CMTBTutorialPopup.OnGotItButtonClicked");
		h.Wait(1f);
		Assert.Contains("(inactive)", h.Do("show CMTBTutorialPopup"));
		Assert.Equal(1, PlayerPrefs.GetInt("SHOWN_TUTORIAL_COUNT"));

		CMTBGame game = Object.FindObjectOfType<CMTBGame>();
		// 4 s after "Got it" it is the dancer's turn, and the first level's poses are 2468 or the
		// reverse.
		h.Wait(4f);
		Assert.Equal(MTBPhaseEnum.DANCER_TURN, game.Phase);
		string poses = Field<string>(game, "_dancerPoses");
		Assert.True(poses == "2468" || poses == "8642");

		WaitForPlayerTurn(h);
		Press(h, poses.Substring(0, 1));
		Assert.Equal(poses.Substring(0, 1), Field<string>(game, "_playerPoses"));
	}

	[Fact]
	public void RightSequenceScoresWrongArrowScoresLessTimeOutEndsTurn()
	{
		Host h = OpenMiniGame(TestGame.NewDataFolder());
		h.Do("call CMTBTutorialPopup.OnGotItButtonClicked");

		CMTBGame game = WaitForPlayerTurn(h);
		// Copying the dancer exactly scores 1000. On the next level, 2288, entering 2284 gets
		// three of four arrows right and adds 750, for 1750.
		Press(h, Field<string>(game, "_dancerPoses"));
		h.Wait(4f);
		Assert.Equal(1000f, game.Points);
		Assert.Contains("_pointText = \"1000\"", h.Do("show CMTBGame"));

		game = WaitForPlayerTurn(h);
		Assert.Equal("2288", Field<string>(game, "_dancerPoses"));
		Press(h, "2284");
		h.Wait(4f);
		Assert.Equal(1750f, game.Points);

		WaitForPlayerTurn(h);
		// Pressing nothing for 11 s adds no points. As the last level, it ends the mini game and
		// shows the reward popup.
		h.Wait(11f);
		Assert.Equal(1750f, game.Points);
		Assert.Equal(MTBPhaseEnum.END_MINIGAME, game.Phase);
		Assert.Contains("(active)", h.Do("show CMTBRewardPopup"));
	}

	[Fact]
	public void RewardBarsFillClaimSavesAndGameplayGrantsOnce()
	{
		string dir = TestGame.NewDataFolder();
		Host h = OpenMiniGame(dir);
		h.Do("call CMTBTutorialPopup.OnGotItButtonClicked");
		for (int level = 0; level < 3; level++)
		{
			CMTBGame game = WaitForPlayerTurn(h);
			// The first two levels are copied exactly and the third is left to time out. The
			// reward elements then show 5 Gems for the first tier and an empty title for the
			// third.
			Press(h, level == 2 ? "" : Field<string>(game, "_dancerPoses"));
			h.Wait(2f);
		}
		h.Wait(16f);
		Assert.Contains("_titleText = \"5 Gems\"", h.Do("show CMGRewardElement#1"));
		Assert.Contains("_titleText = \"\"", h.Do("show CMGRewardElement#3"));

		h.Do("call CMTBRewardPopup.OnClaimButtonClicked");
		h.Wait(1f);
		Assert.Equal("Gameplay", TestGame.Scene);
		int gems = CGame.instance.gem;
		Assert.True(gems >= 5);

		// stopped shortly after Claim, with no pause or quit to save
		TestGame.StartInGameplay(dir);
		h.Wait(1f);
		// The gems after the restart must equal those right after Claim: the reward was saved at
		// claim time and is not granted again.
		Assert.Equal(gems, CGame.instance.gem);
	}

	[Fact]
	public void RewardTiersFollowScoreAndLevelsEndAfterLast()
	{
		TestGame.Start();
		// Mini game 1001 has tiers at 1000, 2000 and 3000 points; 999 reaches none and 2500
		// reaches two. Level orders go up to 3, and order 4 gives null.
		Assert.Equal(new[] { 1000, 2000, 3000 }, DMiniGameReward.GetMiniGameRewardByMiniGameID(1001).ConvertAll(r => r.point).ToArray());
		Assert.Equal(0, DMiniGameReward.GetMiniGameRewardCountByMiniGameIDAndPoints(1001, 999f));
		Assert.Equal(2, DMiniGameReward.GetMiniGameRewardCountByMiniGameIDAndPoints(1001, 2500f));
		DMTBLevelSequence.LoadData();
		Assert.NotNull(DMTBLevelSequence.GetLevelSequenceByOrder(3));
		Assert.Null(DMTBLevelSequence.GetLevelSequenceByOrder(4));
	}
}

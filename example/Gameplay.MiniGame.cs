/*
 * Sets up the mini-game menu entry and builds the arrow-dance mini-game scene. Many target fields
 * are private, so MGSet and MGGet reach them by reflection. BuildMiniGame first creates components
 * and empty arrays. It then calls SceneBuilder.Wire, and only then configures the entries of those
 * arrays, the countdown events and the default animator states.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static CUIMenuMiniGame uiMenuMiniGame;

	/// <summary>
	/// Finds an instance field, public or not, on the runtime type and sets it. A field name that
	/// does not match gives null from GetField, and SetValue then throws.
	/// </summary>
	static void MGSet(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>
	/// Reads a field the same way and casts it to T; a wrong T throws InvalidCastException.
	/// </summary>
	static T MGGet<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	static partial void AddMiniGame()
	{
		SceneBuilder.Add<CUIMiniGameNotif>();
		uiMenuMiniGame = SceneBuilder.Add<CUIMenuMiniGame>();
		// One preview slot, which ConfigureMiniGame names "1001".
		MGSet(uiMenuMiniGame, "_miniGamePreviews", new CSpriteRespository[1]);
	}

	static partial void ConfigureMiniGame()
	{
		MGGet<CSpriteRespository[]>(uiMenuMiniGame, "_miniGamePreviews")[0].name = "1001";
		uiMenuMiniGame.popup.SetActive(false);
		uiMenuMiniGame.animator.AddEvent("MiniGame-Hide", uiMenuMiniGame.ProcessingStackMenu);
	}

	static partial void BuildMiniGame()
	{
		CMTBGame game = SceneBuilder.Add<CMTBGame>();
		CMTBCountdown countdown = SceneBuilder.Add<CMTBCountdown>();
		CMTBScoreHighlight highlight = SceneBuilder.Add<CMTBScoreHighlight>();
		CMTBTutorialPopup tutorial = SceneBuilder.Add<CMTBTutorialPopup>();
		CMTBRewardPopup rewardPopup = SceneBuilder.Add<CMTBRewardPopup>();
		CMTBArrowCircleGroup circleGroup = SceneBuilder.Add<CMTBArrowCircleGroup>();

		// Six arrow circles, each parented under the circle group without keeping world position.
		CMTBArrowCircle[] circles = new CMTBArrowCircle[6];
		for (int i = 0; i < circles.Length; i++)
		{
			circles[i] = SceneBuilder.Add<CMTBArrowCircle>();
			circles[i].transform.SetParent(circleGroup.transform, false);
		}
		MGSet(circleGroup, "_arrowCircles", circles);
		MGSet(circleGroup, "_circleActiveColor", Color.white);
		MGSet(circleGroup, "_circleInactiveColor", Color.gray);

		CMTBDancer[] dancers = new CMTBDancer[3];
		for (int i = 0; i < dancers.Length; i++)
		{
			dancers[i] = SceneBuilder.Add<CMTBDancer>();
			// Each dancer gets a two-sprite array for each of the five poses.
			foreach (string poses in new[] { "_idleSprites", "_upSprites", "_downSprites", "_leftSprites", "_rightSprites" })
			{
				MGSet(dancers[i], poses, new Sprite[2]);
			}
		}
		// Dancers 0 and 1 are the game's dancers, and dancer 2 is the player.
		MGSet(game, "_dancerScripts", new[] { dancers[0], dancers[1] });
		MGSet(game, "_playerScript", dancers[2]);
		MGSet(game, "_arrowButtons", new Button[4]);
		MGSet(game, "_arrowButtonAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
		MGSet(game, "_timerEmptyColor", Color.red);
		MGSet(game, "_timerFullColor", Color.green);

		CMTBTutorialContent[] contents = new CMTBTutorialContent[2];
		for (int i = 0; i < contents.Length; i++)
		{
			GameObject content = new GameObject("Content" + i);
			content.transform.SetParent(tutorial.transform, false);
			GameObject description = new GameObject("Description");
			description.transform.SetParent(content.transform, false);
			contents[i] = new CMTBTutorialContent(content, description.AddComponent<Text>());
		}
		MGSet(tutorial, "_contents", contents);
		MGSet(tutorial, "_circleSliderImage", new Image[contents.Length]);
		MGSet(tutorial, "_circleActiveColor", Color.white);
		MGSet(tutorial, "_circleInactiveColor", Color.gray);

		CMGRewardElement[] rewardElements = new CMGRewardElement[3];
		for (int i = 0; i < rewardElements.Length; i++)
		{
			rewardElements[i] = SceneBuilder.Add<CMGRewardElement>();
			rewardElements[i].transform.SetParent(rewardPopup.transform, false);
			MGSet(rewardElements[i], "_spriteRepo", new CRewardElementSpriteRepo[4]);
			MGSet(rewardElements[i], "_highlightAnimationCurve", AnimationCurve.Linear(0f, 1.2f, 1f, 1f));
		}
		MGSet(rewardPopup, "_rewardElements", rewardElements);
		MGSet(rewardPopup, "_claimButtonAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

		// The code below uses entries of arrays created empty above, such as _arrowButtons and
		// _spriteRepo, as objects, so it relies on Wire having filled them.
		SceneBuilder.Wire();

		// Only the two non-player dancers are disabled.
		for (int i = 0; i < 2; i++)
		{
			dancers[i].enabled = false;
		}

		MGGet<Text>(game, "_pointText").text = "0";
		MGGet<Slider>(game, "_timerSlider").gameObject.AddComponent<Image>();
		Button[] arrowButtons = MGGet<Button[]>(game, "_arrowButtons");
		// Button i sends directions[i], e.g. button 0 sends "2" and button 3 sends "8"; the copy
		// into a local gives each listener its own value.
		string[] directions = { "2", "4", "6", "8" };
		for (int i = 0; i < arrowButtons.Length; i++)
		{
			string direction = directions[i];
			arrowButtons[i].onClick.AddListener(() => game.OnArrowButtonClicked(direction));
		}

		foreach (CMGRewardElement element in rewardElements)
		{
			CRewardElementSpriteRepo[] repo = MGGet<CRewardElementSpriteRepo[]>(element, "_spriteRepo");
			for (int i = 0; i < repo.Length; i++)
			{
				// The four sprite-repo slots of every reward element get reward ids 2001 to 2004.
				repo[i].RewardID = 2001 + i;
			}
		}

		tutorial.gameObject.SetActive(false);
		MGGet<Animator>(tutorial, "_animator").AddEvent("TutorialPopup-Hide", tutorial.DisablePopup);

		rewardPopup.gameObject.SetActive(false);
		MGGet<RectTransform>(rewardPopup, "_claimButtonRectTransform").localScale = Vector3.zero;
		MGGet<CLoadingText>(rewardPopup, "_backTextScript").enabled = false;

		Animator countdownAnimator = MGGet<Animator>(countdown, "_animator");
		countdownAnimator.AddTrigger("counting", "Countdown");
		countdownAnimator.SetLength("Countdown", 4f);
		// Events fall at 0, 1, 2 and 3 s for "3", "2", "1" and "0", and at 3.5 s for "go", all
		// inside the 4 s clip.
		string[] counts = { "3", "2", "1", "0", "go" };
		for (int i = 0; i < counts.Length; i++)
		{
			string count = counts[i];
			countdownAnimator.AddEvent("Countdown", i < 4 ? i : 3.5f, () => countdown.CountdownEventFunction(count));
		}

		MGGet<Animator>(highlight, "_animator").AddTrigger("anim", "ScoreHighlight");

		Animator rewardAnimator = MGGet<Animator>(rewardPopup, "_animator");
		// Sets "RewardPopup-Show" as the default state; its event starts the fill transition.
		rewardAnimator.SetDefaultState("RewardPopup-Show");
		rewardAnimator.AddEvent("RewardPopup-Show", rewardPopup.StartFillTransition);
	}
}

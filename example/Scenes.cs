using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The scenes, in place of Unity's scene files: each builder adds the scene's scripts, each on its own GameObject,
// and sets what the scene holds beyond what SceneBuilder.Wire fills: array lengths, prefab contents, inspector
// numbers and animation events. All behaviour is the game's own code.
public static partial class Scenes
{
	/// <summary>
	/// Keys starting with "BGM-" get clipType 1, and all others get 0. The map gets one entry per
	/// key.
	/// </summary>
	static readonly string[] soundKeys = {
		"BGM-MatchTheMove", "Bonus-Highlight", "Bonus-Unhighlight", "Button-Click", "Chat-Incoming", "Clap",
		"Correct", "Countdown1", "Countdown2", "Countdown3", "CountdownGo", "Craft-Impact", "Craft-Success", "Crowd-Cheer", "HypeReward-Collect",
		"HypeReward-Show", "JobOffer-Notification", "LoveBottle-Collect", "LoveBottle-Full", "Minigame-Notif",
		"MinigameReward-Highlight", "MinigameReward-Popup", "Mission-Complete", "Page-Turn", "Spin-Tick", "Superstar",
		"Time-Up", "Transition", "TravelAnimation-TakeOff", "Wrong", "Comic-Page1", "Comic-Page2" };

	public static void Register()
	{
		Engine.RegisterScene("Loading", BuildLoading);
		Engine.RegisterScene("ComicStrip", BuildComicStrip);
		Engine.RegisterScene("Gameplay", BuildGameplay);
		// A delegate cannot be made directly from a partial method that has no implementing
		// declaration, so these two go through a lambda.
		Engine.RegisterScene("TravelLoading", () => BuildTravelLoading());
		Engine.RegisterScene("MG_MatchTheBeat", () => BuildMiniGame());
	}

	static void BuildLoading()
	{
		SceneBuilder.Add<DData>();
		SceneBuilder.Add<CLocalization>();
		CSound sound = SceneBuilder.Add<CSound>();
		// The length is set before SceneBuilder.Wire, and the entries are filled in after it.
		sound.map = new AudioClipMap[soundKeys.Length];
		SceneBuilder.Add<CAdsManager>();
		SceneBuilder.Add<CSocial>();
		CLoading loading = SceneBuilder.Add<CLoading>();
		CUIMenuLanguageLoading language = SceneBuilder.Add<CUIMenuLanguageLoading>();
		// There are two checkboxes, 0 "en" and 1 "id", in the same order as the in-game language
		// menu.
		language.checkBoxes = new CUILanguageCheckbox[2];
		SceneBuilder.Wire();

		for (int i = 0; i < soundKeys.Length; i++)
		{
			sound.map[i].key = soundKeys[i];
			sound.map[i].clipType = soundKeys[i].StartsWith("BGM-") ? 1 : 0;
			sound.map[i].audioClip.name = soundKeys[i];
		}
		loading.rotateSpeed = 90f;
		loading.barImage.type = Image.Type.Filled;
		loading.barImage.fillAmount = 0f;
		loading.barObjects.SetActive(false);
		loading.loadingObects.SetActive(false);
		loading.loadingTextScript.enabled = false;
		language.checkBoxes[0].languageValue = "en";
		language.checkBoxes[1].languageValue = "id";
		language.parentCanvas.SetActive(false);
		language.popup.SetActive(false);
		language.animator.AddEvent("Language-Hide", language.ProcessingStackMenu);
		// parentCanvas is passed as apart so that it stays beside the popup rather than moving
		// inside it.
		PopupParts(language.parentCanvas);
	}

	static void BuildComicStrip()
	{
		GameObject comic = new GameObject("ComicStrip");
		Animator animator = comic.AddComponent<Animator>();
		comic.AddComponent<AudioSource>();
		CComicStripScript script = comic.AddComponent<CComicStripScript>();
		SceneBuilder.Wire();

		// The comic clip plays for 12 s; its last frame's event ends the comic.
		animator.SetLength("Comic", 12f);
		animator.AddEvent("Comic", script.setComicEnded);
		animator.Play("Comic");
	}

	static void BuildGameplay()
	{
		// Every Add runs before Wire and every Configure runs after it. This lets any Configure
		// step find objects added by any other part.
		AddCore(); AddUI(); AddViewers(); AddTravel(); AddBonus(); AddMenus(); AddShop(); AddTutorial(); AddMiniGame();
		SceneBuilder.Wire();
		ConfigureCore(); ConfigureUI(); ConfigureViewers(); ConfigureTravel(); ConfigureBonus(); ConfigureMenus(); ConfigureShop(); ConfigureTutorial(); ConfigureMiniGame();
		// This runs last, once every Configure step has created and parented its parts.
		PopupParts();
	}

	/* A new child object of that parent, holding a T */
	static T Child<T>(Component parent, string name) where T : Component
	{
		GameObject g = new GameObject(name);
		// With worldPositionStays false, the new child keeps default local values under the
		// parent.
		g.transform.SetParent(parent.transform, false);
		return g.AddComponent<T>();
	}

	/* Each popup's own parts sit inside the popup object that its Show/Hide set active; animators, which play while
	   the popup is hidden, and the parts the code shows apart stay beside it. */
	static void PopupParts(params GameObject[] apart)
	{
		// FindObjectsOfType returns only scripts on active objects. A script whose own object was
		// deactivated during Configure keeps its children where they are.
		foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				GameObject popup = field.GetValue(script) as GameObject;
				// A field counts when its name ends in "popup" in any case, such as missionPopup,
				// popup or spinRewardPopup. It must also hold a GameObject that is a direct child
				// of the script.
				if (!field.Name.EndsWith("popup", StringComparison.OrdinalIgnoreCase) || popup == null || popup.transform.parent != script.transform) continue;
				foreach (Transform part in script.transform)
				{
					if (part != popup.transform && part.GetComponent<Animator>() == null && Array.IndexOf(apart, part.gameObject) < 0) part.SetParent(popup.transform, false);
				}
			}
		}
	}

	static partial void AddCore();
	static partial void AddUI();
	static partial void AddViewers();
	static partial void AddTravel();
	static partial void AddBonus();
	static partial void AddMenus();
	static partial void AddShop();
	static partial void AddTutorial();
	static partial void AddMiniGame();
	static partial void ConfigureCore();
	static partial void ConfigureUI();
	static partial void ConfigureViewers();
	static partial void ConfigureTravel();
	static partial void ConfigureBonus();
	static partial void ConfigureMenus();
	static partial void ConfigureShop();
	static partial void ConfigureTutorial();
	static partial void ConfigureMiniGame();
	static partial void BuildTravelLoading();
	static partial void BuildMiniGame();
}

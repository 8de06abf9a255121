/*
 * Builds the gameplay tutorial and points its four game-object repos at real scene objects.
 * AddTutorial keeps the created scripts in static fields. ConfigureTutorial runs after
 * SceneBuilder.Wire and after the shop and viewer configuration, and uses those fields to set up
 * the dim overlay, the dialog, the arrow and a hidden manager picture. The object that each repo
 * held is destroyed and replaced by the target at the same index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	// the tables' repo names (DTutorialGuiding/Object/MaskObject) and the scene objects they stand for
	static readonly string[] tutorialRepoNames = { "TutorialRepoManager", "TutorialRepoUpgradeButton", "TutorialRepoViewerTab", "TutorialRepoFreeSpin" };

	static CTutorial tutorial;
	static CTutorialDialog tutorialDialog;
	static CTutorialArrow tutorialArrow;
	static CTutorialGameobjectRepo[] tutorialRepos;

	static partial void AddTutorial()
	{
		tutorial = SceneBuilder.Add<CTutorial>();
		tutorialDialog = SceneBuilder.Add<CTutorialDialog>();
		SceneBuilder.Add<CTutorialObject>();
		SceneBuilder.Add<CTutorialGuide>();
		tutorialArrow = SceneBuilder.Add<CTutorialArrow>();
		SceneBuilder.Add<CTutorialMaskObject>();
		tutorialRepos = new CTutorialGameobjectRepo[tutorialRepoNames.Length];
		for (int i = 0; i < tutorialRepoNames.Length; i++)
		{
			tutorialRepos[i] = SceneBuilder.Add<CTutorialGameobjectRepo>();
			tutorialRepos[i].gameObject.name = tutorialRepoNames[i];
		}
	}

	static partial void ConfigureTutorial()
	{
		// full-screen dim overlay; a tap on it calls TutorialBlockingPointerUp
		GameObject blocking = tutorial.tutorialBlockingObject;
		// An Image makes the overlay a raycast target, so a tap lands on its EventTrigger.
		blocking.AddComponent<Image>();
		AddTrigger(blocking.AddComponent<EventTrigger>(), EventTriggerType.PointerUp, tutorial.TutorialBlockingPointerUp);
		blocking.SetActive(false);

		tutorialDialog.rectTransform = tutorialDialog.dialogGameobject.GetComponent<RectTransform>();
		tutorialDialog.textObject.transform.SetParent(tutorialDialog.dialogGameobject.transform, false);
		tutorialDialog.dialogGameobject.SetActive(false);

		tutorialArrow.rectTransform = tutorialArrow.GetComponent<RectTransform>();
		tutorialArrow.gameObject.SetActive(false);

		// decorative manager picture, hidden until its step
		GameObject manager = new GameObject("TutorialManager");
		manager.AddComponent<Image>();
		manager.transform.SetParent(tutorial.tutorialObjectScript.transform, false);
		manager.SetActive(false);

		// Tab 1 of the bottom bar is the viewer tab. Its trigger is added only if the tab has
		// none, so the handlers are never registered twice.
		CUIBotTab viewerTab = Object.FindObjectOfType<CUIBot>().tabs[1];
		GameObject viewerTabObject = viewerTab.tabRectTransform.gameObject;
		if (viewerTabObject.GetComponent<EventTrigger>() == null)
		{
			// the tab button: pointer down / up as the scene's EventTrigger calls them
			EventTrigger tabTrigger = viewerTabObject.AddComponent<EventTrigger>();
			AddTrigger(tabTrigger, EventTriggerType.PointerDown, () => CUIBot.instance.TabPointerDown(1));
			AddTrigger(tabTrigger, EventTriggerType.PointerUp, () => CUIBot.instance.TabClicked(1));
		}

		GameObject[] targets = {
			manager,
			Object.FindObjectOfType<CUIPlayer>().upgButtonImage.gameObject,
			viewerTabObject,
			Object.FindObjectOfType<CWheelSpin>().uiFreeSpinScript.freeSpinImage.gameObject
		};
		for (int i = 0; i < tutorialRepos.Length; i++)
		{
			// Destroys the object the repo held before pointing the repo at the real target.
			Object.Destroy(tutorialRepos[i].repoObject);
			tutorialRepos[i].repoObject = targets[i];
		}
	}
}

/*
 * Builds the gameplay scene's viewers, souvenirs, souvenir bonus icons, love bottle, offline menu,
 * superstar popup and talking character. AddViewers creates the scripts, sizes arrays from the id
 * tables and keeps the scripts in static fields. ConfigureViewers runs after SceneBuilder.Wire. It
 * names each element after its id and places the three viewer and hype displays side by side. It
 * also swaps each list's camera for a bottom-bar content camera and hides the popups until they
 * are shown.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The number of ids sets the length of every viewer array in AddViewers, and the ids become
	/// the element names in ConfigureViewers.
	/// </summary>
	static readonly string[] viewerIds = { "Mouse", "Cat", "Dog" };
	static readonly string[] souvenirIds = { "Cheese", "Fish", "Bone" };
	/// <summary>
	/// Each bonus id fills two icon slots, a plain one and its -locked form, so the slot array is
	/// twice this length: 16.
	/// </summary>
	static readonly string[] souvenirBonusIds = { "svnBonus1", "svnBonus2", "svnBonus3", "svnBonus4", "svnBonus5", "svnBonus6", "svnBonus7", "svnBonus9" };
	static readonly string[] superstarBoxTypes = { "bn-tap-up", "bn-viewer-up", "bn-critmult-up" };

	static CViewerList viewerList;
	static CUIViewer uiViewer;
	static CUISouvenir uiSouvenir;
	static CUISuperstarPopup uiSuperstarPopup;
	static CUIMenuOffline uiMenuOffline;
	static CLoveBottle loveBottle;
	static CTalkingCharacter talkingCharacter;
	static DSouvenirBonusMaster souvenirBonusMaster;

	static partial void AddViewers()
	{
		viewerList = SceneBuilder.Add<CViewerList>();
		viewerList.viewerDisplay = new GameObject[viewerIds.Length];
		viewerList.viewerHypeDisplay = new CViewerHypeDisplay[viewerIds.Length];
		uiViewer = SceneBuilder.Add<CUIViewer>();
		uiViewer.viewerElements = new CUIViewerElement[viewerIds.Length];
		for (int i = 0; i < viewerIds.Length; i++)
		{
			viewerList.viewerHypeDisplay[i] = SceneBuilder.Add<CViewerHypeDisplay>();
			uiViewer.viewerElements[i] = SceneBuilder.Add<CUIViewerElement>();
		}

		SceneBuilder.Add<CSouvenirList>();
		uiSouvenir = SceneBuilder.Add<CUISouvenir>();
		uiSouvenir.souvenirElements = new CUISouvenirElement[souvenirIds.Length];
		for (int i = 0; i < souvenirIds.Length; i++)
		{
			CUISouvenirElement e = SceneBuilder.Add<CUISouvenirElement>();
			// Five balloons, bonus icons, icon rects and texts per souvenir element;
			// ConfigureViewers hides all of the balloons.
			e.baloons = new GameObject[5];
			e.bonusIconRectTransforms = new RectTransform[5];
			e.bonusIcons = new Image[5];
			e.bonusTexts = new Text[5];
			uiSouvenir.souvenirElements[i] = e;
		}
		souvenirBonusMaster = SceneBuilder.Add<DSouvenirBonusMaster>();
		souvenirBonusMaster.bonusIcons = new CSpriteRespository[souvenirBonusIds.Length * 2];

		loveBottle = SceneBuilder.Add<CLoveBottle>();
		SceneBuilder.Add<CUILoveBottle>();
		uiMenuOffline = SceneBuilder.Add<CUIMenuOffline>();

		SceneBuilder.Add<CSuperstar>();
		SceneBuilder.Add<CUISuperstar>();
		uiSuperstarPopup = SceneBuilder.Add<CUISuperstarPopup>();
		uiSuperstarPopup.superstarBoxes = new CUISuperstarBox[superstarBoxTypes.Length];
		for (int i = 0; i < superstarBoxTypes.Length; i++)
		{
			uiSuperstarPopup.superstarBoxes[i] = Child<CUISuperstarBox>(uiSuperstarPopup, superstarBoxTypes[i]);
		}

		talkingCharacter = SceneBuilder.Add<CTalkingCharacter>();
		SceneBuilder.Add<CUITalkingCharacter>();
	}

	static partial void ConfigureViewers()
	{
		for (int i = 0; i < viewerIds.Length; i++)
		{
			GameObject display = viewerList.viewerDisplay[i];
			display.name = viewerIds[i];
			display.AddComponent<Animator>();
			// Viewers stand 3 units apart, at x -3, 0 and 3 for i 0, 1 and 2; displays are at y -1
			// and hype displays above them at y 2.
			display.transform.position = new Vector3(-3f + 3f * i, -1f, 0f);
			display.SetActive(false);

			CViewerHypeDisplay hype = viewerList.viewerHypeDisplay[i];
			// _viewerId is private, so it is set through reflection; if the field is renamed,
			// GetField returns null and this line throws.
			typeof(CViewerHypeDisplay).GetField("_viewerId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hype, viewerIds[i]);
			hype.transform.position = new Vector3(-3f + 3f * i, 2f, 0f);
			hype._baloonGameobject.AddComponent<SpriteRenderer>();
			hype._rewardGameobject.AddComponent<SpriteRenderer>();
			// Sets the balloon collider's size to 1.5 by 1.5 units.
			hype._baloonCollider.size = new Vector2(1.5f, 1.5f);
			hype.gameObject.SetActive(false);

			CUIViewerElement element = uiViewer.viewerElements[i];
			element.name = viewerIds[i];
			element.button10.SetActive(false);
		}
		uiViewer.elementHeight = 120f;
		// The camera object the list held is destroyed and replaced by a bottom-bar content
		// camera: index 1 for viewers, and index 2 for souvenirs below.
		Object.Destroy(uiViewer.uiBotViewerCamera.gameObject);
		uiViewer.uiBotViewerCamera = uiViewer.uiBotScript.contents[1].contentCamera;

		for (int i = 0; i < souvenirIds.Length; i++)
		{
			CUISouvenirElement element = uiSouvenir.souvenirElements[i];
			element.name = souvenirIds[i];
			element.button10.SetActive(false);
			element.bonusIconGroup.SetActive(false);
			for (int j = 0; j < element.baloons.Length; j++)
			{
				element.baloons[j].SetActive(false);
			}
		}
		uiSouvenir.elementHeight = 120f;
		Object.Destroy(uiSouvenir.uiBotSouvenirCamera.gameObject);
		uiSouvenir.uiBotSouvenirCamera = uiSouvenir.uiBotScript.contents[2].contentCamera;

		for (int i = 0; i < souvenirBonusIds.Length; i++)
		{
			// Even slots hold plain icons and odd slots locked ones: svnBonus1 takes slots 0 and
			// 1, and svnBonus9, the eighth id, takes slots 14 and 15.
			souvenirBonusMaster.bonusIcons[i * 2].name = souvenirBonusIds[i];
			souvenirBonusMaster.bonusIcons[i * 2 + 1].name = souvenirBonusIds[i] + "-locked";
		}

		loveBottle.uiLoveBottleScript.chainGameobject.SetActive(false);

		uiMenuOffline.popup.SetActive(false);
		uiMenuOffline.animator.AddEvent("Offline-Hide", uiMenuOffline.ProcessingStackMenu);

		for (int i = 0; i < superstarBoxTypes.Length; i++)
		{
			uiSuperstarPopup.superstarBoxes[i].bonusType = superstarBoxTypes[i];
		}
		uiSuperstarPopup.popup.SetActive(false);
		uiSuperstarPopup.animator.AddEvent("Superstar-Hide", uiSuperstarPopup.ProcessingStackMenu);
		// When the Superstar-Popup event fires, the three boxes run their entrance animations in
		// index order.
		uiSuperstarPopup.animator.AddEvent("Superstar-Popup", () =>
		{
			for (int i = 0; i < superstarBoxTypes.Length; i++) uiSuperstarPopup.RunBoxEntranceAnimation(i);
		});

		CUITalkingCharacter uiTalking = talkingCharacter.uiTalkingCharacterScript;
		// Durations and scale changes for the talk effect, set here as inspector numbers.
		uiTalking.showTalkBigDuration = 0.15f;
		uiTalking.bigScaleAddition = 0.2f;
		uiTalking.showTalkSmallDuration = 0.1f;
		uiTalking.smallScaleReduce = 0.1f;
		uiTalking.showTalkNormalDuration = 0.1f;
		uiTalking.gameObject.SetActive(false);
	}
}

/*
 * Creates the core scene objects in AddCore and keeps them in static fields. ConfigureCore reads
 * those fields, so AddCore has to run first. ConfigureCore sets colors, sizes, pool counts, love
 * prefabs and animation events. It also dereferences references that AddCore never assigns, such
 * as popupBlackbox, stageCollider and the pooler prefabs, so they must be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Length sets the number of prop tabs; ConfigureCore gives tab i both the type and the object
	/// name at index i.
	/// </summary>
	static readonly string[] corePropTabTypes = { "bg", "spk", "spt", "plr", "rf", "stg", "cst" };
	/// <summary>
	/// Three prop element slots, given indices 0, 1 and 2 in order.
	/// </summary>
	const int corePropElementCount = 3;

	static CConst coreConst;
	static CGame coreGame;
	static CPlayer corePlayer;
	static DPropMaster corePropMaster;
	static CLovePooler coreLovePooler;
	static CUIPlayer coreUIPlayer;
	static CUIPropPopup corePropPopup;
	static CUIResourceAnimation coreResourceAnimation;
	static CUIExitConfirmation coreExitConfirmation;
	static CUIErrorPopup coreErrorPopup;
	static CUICurrencyPopup coreCurrencyPopup;

	static partial void AddCore()
	{
		SceneBuilder.Add<Camera>().tag = "MainCamera";
		coreConst = SceneBuilder.Add<CConst>();
		coreGame = SceneBuilder.Add<CGame>();
		corePlayer = SceneBuilder.Add<CPlayer>();
		SceneBuilder.Add<CProps>();
		corePropMaster = SceneBuilder.Add<DPropMaster>();
		// One icon per prop-table entry plus one more for the "disabled" id ConfigureCore appends,
		// e.g. 10 props give 11 slots, the last named "disabled".
		corePropMaster.propIcons = new CSpriteRespository[DPropMaster.propTable.Count + 1];
		SceneBuilder.Add<CPermanentStorage>();
		SceneBuilder.Add<CAnalytics>();
		coreLovePooler = SceneBuilder.Add<CLovePooler>();

		coreUIPlayer = SceneBuilder.Add<CUIPlayer>();
		coreUIPlayer.propTabs = new CUITab[corePropTabTypes.Length];
		for (int i = 0; i < corePropTabTypes.Length; i++)
		{
			coreUIPlayer.propTabs[i] = SceneBuilder.Add<CUITab>();
		}
		coreUIPlayer.propElementScript = new List<CUIPropElement>();
		for (int i = 0; i < corePropElementCount; i++)
		{
			CUIPropElement element = SceneBuilder.Add<CUIPropElement>();
			element.index = i;
			coreUIPlayer.propElementScript.Add(element);
		}
		// One slot; ConfigureCore reads squarePrefab from entry 0.
		coreUIPlayer._squareEffectGenerator = new CSquareEffectGenerator[1];

		corePropPopup = SceneBuilder.Add<CUIPropPopup>();
		coreResourceAnimation = SceneBuilder.Add<CUIResourceAnimation>();
		SceneBuilder.Add<CMenuBack>();
		coreExitConfirmation = SceneBuilder.Add<CUIExitConfirmation>();
		coreErrorPopup = SceneBuilder.Add<CUIErrorPopup>();
		coreCurrencyPopup = SceneBuilder.Add<CUICurrencyPopup>();

		CGlobalParticles particles = SceneBuilder.Add<CGlobalParticles>();
		GameObject confetti = new GameObject("Confetti");
		confetti.transform.SetParent(particles.transform, false);
		// Makes two children, "Confetti0" and "Confetti1", under the "Confetti" object, each with
		// its own ParticleSystem.
		for (int i = 0; i < 2; i++)
		{
			GameObject burst = new GameObject("Confetti" + i);
			burst.transform.SetParent(confetti.transform, false);
			burst.AddComponent<ParticleSystem>();
		}
	}

	/* A love heart or "+value" prefab: the pooler takes its RectTransform and its love script */
	static void CoreLovePrefab(GameObject prefab, string scriptName, float delayTime)
	{
		// The script type is looked up by name in the assembly that holds CLovePooler. Any script
		// that is not a CLoveSprite goes to the text branch and is cast to CLoveText, which throws
		// if it is neither.
		Component script = prefab.AddComponent(typeof(CLovePooler).Assembly.GetType(scriptName));
		if (script is CLoveSprite sprite)
		{
			sprite.rectTransform = prefab.GetComponent<RectTransform>();
			sprite.loveImage = prefab.AddComponent<Image>();
			sprite.delayTime = delayTime;
		}
		else
		{
			CLoveText text = (CLoveText)script;
			text.textComponent = prefab.AddComponent<Text>();
			text.outlineComponent = prefab.AddComponent<Outline>();
			text.delayTime = delayTime;
		}
		// Registered as a prefab only after every component above is on it.
		SceneBuilder.Prefab(prefab);
	}

	static partial void ConfigureCore()
	{
		Camera.main.orthographicSize = 6.4f;
		coreConst.whiteEnabled = Color.white;
		coreConst.whiteDisabled = new Color(0.6f, 0.6f, 0.6f);
		coreConst.whiteTransparent = new Color(1f, 1f, 1f, 0f);
		coreConst.purpleButtonYellow = new Color(1f, 0.85f, 0.2f);
		coreConst.purpleButtonDisabledLight = new Color(0.75f, 0.75f, 0.75f);
		coreConst.purpleButtonDisabledDark = new Color(0.45f, 0.45f, 0.45f);
		coreConst.yellowButtonBrownLight = new Color(0.6f, 0.35f, 0.1f);
		coreConst.yellowButtonBrownDark = new Color(0.4f, 0.2f, 0f);
		coreConst.yellowButtonDisabledLight = new Color(0.75f, 0.75f, 0.75f);
		coreConst.yellowButtonDisabledDark = new Color(0.45f, 0.45f, 0.45f);
		coreConst.brownEnabled2 = new Color(148f / 255, 81f / 255, 0f);
		coreConst.brownDisabled2 = new Color(0.55f, 0.5f, 0.45f);
		coreConst.redEnabled = new Color(222f / 255, 59f / 255, 59f / 255);
		coreConst.redDisabled = new Color(0.6f, 0.4f, 0.4f);
		coreConst.blueDisabled = new Color(0.4f, 0.45f, 0.6f);
		coreConst.greenDisabled = new Color(0.4f, 0.55f, 0.4f);
		coreConst.transparent = new Color(0f, 0f, 0f, 0f);
		coreConst.popupBlackbox.SetActive(false);
		coreGame.stageCollider.size = new Vector2(7.2f, 8f);

		// Prop ids in key order plus "disabled", matching the length of propIcons. This only
		// renames entries, so each one must already exist.
		string[] iconIds = DPropMaster.propTable.Keys.Select(k => k.id).Concat(new[] { "disabled" }).ToArray();
		for (int i = 0; i < iconIds.Length; i++)
		{
			corePropMaster.propIcons[i].name = iconIds[i];
			corePropMaster.propIcons[i].sprite.name = iconIds[i];
		}

		coreLovePooler.targetPosition = new Vector3(-2.5f, 5.8f, 0f);
		coreLovePooler.viewerTargetPosition = new Vector3(0f, 0f, 0f);
		coreLovePooler.normalInitCount = 5;
		coreLovePooler.criticalInitCount = 2;
		coreLovePooler.viewerInitCount = 3;
		coreLovePooler.loveBottleInitCount = 2;
		CoreLovePrefab(coreLovePooler.normalSpritePrefab, "CNormalLoveSprite", 0.3f);
		CoreLovePrefab(coreLovePooler.normalTextPrefab, "CNormalLoveText", 0.5f);
		CoreLovePrefab(coreLovePooler.criticalSpritePrefab, "CCriticalLoveSprite", 0.5f);
		CoreLovePrefab(coreLovePooler.criticalTextPrefab, "CCriticalLoveText", 0.7f);
		CoreLovePrefab(coreLovePooler.viewerSpritePrefab, "CViewerLoveSprite", 0.2f);
		// The critical script is found by type name, and its fields are set by reflection.
		// GetField(string) sees only public fields, so a missing or non-public "scaleAdd" returns
		// null and SetValue throws.
		Component critical = coreLovePooler.criticalSpritePrefab.GetComponents<Component>().First(c => c.GetType().Name == "CCriticalLoveSprite");
		critical.GetType().GetField("scaleAdd").SetValue(critical, 0.5f);
		critical.GetType().GetField("shakeRotation").SetValue(critical, 15f);

		coreUIPlayer.elementWidth = 185f;
		coreUIPlayer.tabParent.sizeDelta = new Vector2(680f, 80f);
		for (int i = 0; i < corePropTabTypes.Length; i++)
		{
			coreUIPlayer.propTabs[i].type = corePropTabTypes[i];
			coreUIPlayer.propTabs[i].name = corePropTabTypes[i];
		}
		GameObject square = coreUIPlayer._squareEffectGenerator[0].squarePrefab;
		square.AddComponent<Image>();
		SceneBuilder.Prefab(square);

		// "Player-Travel" lasts 1.5 s and calls TravelAnimationFinish when it ends.
		corePlayer.playerAnimator.SetLength("Player-Travel", 1.5f);
		corePlayer.playerAnimator.AddEvent("Player-Travel", corePlayer.TravelAnimationFinish);

		corePropPopup.propAnimator.AddEvent("Prop-Hide", corePropPopup.HidePropPopup);
		corePropPopup.propPopup.SetActive(false);
		coreExitConfirmation.animator.AddEvent("ExitConfirm-Hide", coreExitConfirmation.ProcessingStackMenu);
		coreExitConfirmation.exitPopup.SetActive(false);
		coreErrorPopup.animator.AddEvent("Error-Hide", coreErrorPopup.ProcessingStackMenu);
		coreErrorPopup.popup.SetActive(false);
		coreCurrencyPopup.animator.AddEvent("Currency-Popup", coreCurrencyPopup.SetActiveScrollRect);
		coreCurrencyPopup.animator.AddEvent("Currency-Hide", coreCurrencyPopup.ProcessingStackMenu);
		coreCurrencyPopup.popup.SetActive(false);
		GameObject currencyElement = coreCurrencyPopup.prefabGameObject;
		currencyElement.tag = "CurrencyElement";
		// The currency element is tagged and gets its wired CUICurrencyElement before it is
		// registered as a prefab.
		SceneBuilder.Wire(currencyElement.AddComponent<CUICurrencyElement>());
		SceneBuilder.Prefab(currencyElement);

		// The resource animation gets a new Animator whose default state "Resource-Fly" calls
		// AnimationFinish; the object then starts inactive.
		Animator resourceAnimator = coreResourceAnimation.gameObject.AddComponent<Animator>();
		resourceAnimator.SetDefaultState("Resource-Fly");
		resourceAnimator.AddEvent("Resource-Fly", coreResourceAnimation.AnimationFinish);
		coreResourceAnimation.gameObject.SetActive(false);
	}
}

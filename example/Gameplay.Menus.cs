/*
 * Builds the gameplay scene's menu popups in two passes. AddMenus adds each menu script and sizes
 * the arrays and child rows that the builder must supply. ConfigureMenus runs after
 * SceneBuilder.Wire in BuildGameplay; it names sprite slots, registers animator events and hides
 * every popup. Achievement and statistic rows are child objects named after their key tables, so a
 * row's object name and its key are the same string. Most menus share one pattern: an X-Hide
 * animator event that calls that menu's ProcessingStackMenu. The cloud-save menu's private fields
 * are read and written through reflection.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Each key becomes one achievement row in AddMenus: a child object of that name whose
	/// achievementKey is the same string, so this array's order is the rows' order.
	/// </summary>
	static readonly string[] menuAchievementKeys = { "Ach02", "Ach05", "Ach06", "Ach08", "Ach09", "Ach10", "Ach14", "Ach16" };
	/// <summary>
	/// The same holds for statistic rows: nine keys give nine child objects, each with its
	/// statisticKey set to its own name.
	/// </summary>
	static readonly string[] menuStatisticKeys = { "stat001", "stat016", "stat019", "stat020", "stat022", "stat025", "stat026", "stat027", "stat033" };

	static partial void AddMenus()
	{
		SceneBuilder.Add<CMission>();
		SceneBuilder.Add<CAchievement>();
		SceneBuilder.Add<CStatistic>();
		SceneBuilder.Add<CRedeem>();
		SceneBuilder.Add<CPlayfabManager>();
		SceneBuilder.Add<DAchievement>();
		// Seven icon slots, one for each name that ConfigureMenus takes from its icons table; the
		// two counts must stay equal or that loop indexes past the array.
		SceneBuilder.Add<DHelp>().popupIcons = new CSpriteRespository[7];
		SceneBuilder.Add<CHelp>();
		SceneBuilder.Add<CUIMenuMain>();
		// Three slots, which ConfigureMenus names LP, Gem and Circle-Active in that order.
		SceneBuilder.Add<CUIMenuMission>().spriteRepository = new CSpriteRespository[3];
		CUIMenuAchievement achievement = SceneBuilder.Add<CUIMenuAchievement>();
		achievement.elements = new CUIAchievementElement[menuAchievementKeys.Length];
		for (int i = 0; i < menuAchievementKeys.Length; i++)
		{
			achievement.elements[i] = Child<CUIAchievementElement>(achievement, menuAchievementKeys[i]);
			achievement.elements[i].achievementKey = menuAchievementKeys[i];
			// Five star images per row, matching the five star levels that CAchievement caps
			// progress at.
			achievement.elements[i].starImages = new Image[5];
		}
		CUIMenuStatistic statistic = SceneBuilder.Add<CUIMenuStatistic>();
		statistic.statisticElements = new CUIStatisticElement[menuStatisticKeys.Length];
		for (int i = 0; i < menuStatisticKeys.Length; i++)
		{
			statistic.statisticElements[i] = Child<CUIStatisticElement>(statistic, menuStatisticKeys[i]);
			statistic.statisticElements[i].statisticKey = menuStatisticKeys[i];
		}
		SceneBuilder.Add<CUIMenuSetting>();
		CUIMenuLanguage language = SceneBuilder.Add<CUIMenuLanguage>();
		// Two language checkboxes as children named en and id; the next lines set each one's
		// languageValue to the same code, by index.
		language.checkBoxes = new[] { Child<CUILanguageCheckbox>(language, "en"), Child<CUILanguageCheckbox>(language, "id") };
		language.checkBoxes[0].languageValue = "en";
		language.checkBoxes[1].languageValue = "id";
		SceneBuilder.Add<CUIMenuHelpPopup>();
		SceneBuilder.Add<CUIMenuHelpDetailPopup>().bullets = new Image[3];
		SceneBuilder.Add<CUIMenuCredits>();
		SceneBuilder.Add<CUIMenuSocial>();
		SceneBuilder.Add<CUIMenuCloudSave>();
		// Three reward slots, filled by ConfigureMenus from its rewardKeys table in the same
		// order.
		SceneBuilder.Add<CUIMenuRedeem>().redeemRewardData = new RedeemRewardData[3];
		SceneBuilder.Add<CUISupportPopup>();
		SceneBuilder.Add<CUICheatPopup>();
	}

	/// <summary>
	/// Registers the handler under the given name plus -Hide, so Mission gives Mission-Hide.
	/// </summary>
	static void MenuHideEvents(Animator animator, string name, System.Action processingStackMenu)
	{
		animator.AddEvent(name + "-Hide", processingStackMenu);
	}

	/// <summary>
	/// Looks up a private instance field of CUIMenuCloudSave by name; GetField returns null when no
	/// field has that name, so a renamed field makes the GetValue or SetValue call below throw
	/// NullReferenceException.
	/// </summary>
	static FieldInfo MenuCloudField(string name)
	{
		return typeof(CUIMenuCloudSave).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
	}

	static partial void ConfigureMenus()
	{
		string[] icons = { "Help-Tap", "Help-Viewer", "Help-Souvenir", "Help-Chat", "Help-Bottle", "Help-Merch", "Help-Travel" };
		// Finds the object that AddMenus created; naming its slots relies on SceneBuilder.Wire
		// having filled them, since Wire runs between the Add and Configure passes.
		DHelp help = Object.FindObjectOfType<DHelp>();
		for (int i = 0; i < icons.Length; i++) help.popupIcons[i].name = icons[i];

		CUIMenuMission mission = Object.FindObjectOfType<CUIMenuMission>();
		mission.spriteRepository[0].name = "LP";
		mission.spriteRepository[1].name = "Gem";
		mission.spriteRepository[2].name = "Circle-Active";
		mission.animator.AddEvent("Mission-Popup", mission.CheckRunCompleteAnimation);
		mission.animator.AddEvent("Mission-UpdateMission", mission.InitializeMissionPopup);
		MenuHideEvents(mission.animator, "Mission", mission.ProcessingStackMenu);

		CUIMenuHelpDetailPopup helpDetail = Object.FindObjectOfType<CUIMenuHelpDetailPopup>();
		helpDetail.bulletActiveColor = Color.white;
		helpDetail.bulletInactiveColor = Color.gray;
		MenuHideEvents(helpDetail.animator, "HelpDetail", helpDetail.ProcessingStackMenu);

		CUIMenuRedeem redeem = Object.FindObjectOfType<CUIMenuRedeem>();
		string[] rewardKeys = { "gem", "crit-chance", "lp" };
		for (int i = 0; i < rewardKeys.Length; i++)
		{
			redeem.redeemRewardData[i].keyName = rewardKeys[i];
			redeem.redeemRewardData[i].spriteIcon = new Sprite { name = rewardKeys[i] };
			redeem.redeemRewardData[i].spriteSize = new Vector2(60, 60);
			// Consecutive localization ids by index: gem gets 333000011, crit-chance gets
			// 333000012 and lp gets 333000013.
			redeem.redeemRewardData[i].localizationId = 333000011 + i;
		}
		MenuHideEvents(redeem.animator, "Redeem", redeem.ProcessingStackMenu);
		// The processing text object gets a CLoadingText that drives a new Text on the same
		// object, and it stays hidden until the redeem menu shows it.
		redeem.processingTextScript = redeem.processingText.AddComponent<CLoadingText>();
		redeem.processingTextScript.loadingText = redeem.processingText.AddComponent<Text>();
		redeem.processingText.SetActive(false);
		// The typed text is discarded, and EditBoxValueChanged is called with no argument on every
		// change.
		redeem.inputField.onValueChanged.AddListener((text) => redeem.EditBoxValueChanged());

		CUIMenuAchievement achievement = Object.FindObjectOfType<CUIMenuAchievement>();
		achievement.animator.AddEvent("Achievement-Popup", achievement.SetActiveScrollRect);
		MenuHideEvents(achievement.animator, "Achievement", achievement.ProcessingStackMenu);
		CUIMenuStatistic statistic = Object.FindObjectOfType<CUIMenuStatistic>();
		statistic.animator.AddEvent("Statistic-Popup", statistic.SetActiveScrollRect);
		MenuHideEvents(statistic.animator, "Statistic", statistic.ProcessingStackMenu);

		CUIMenuMain main = Object.FindObjectOfType<CUIMenuMain>();
		MenuHideEvents(main.animator, "Menu", main.ProcessingStackMenu);
		CUIMenuSetting setting = Object.FindObjectOfType<CUIMenuSetting>();
		MenuHideEvents(setting.animator, "Setting", setting.ProcessingStackMenu);
		CUIMenuLanguage language = Object.FindObjectOfType<CUIMenuLanguage>();
		MenuHideEvents(language.animator, "Language", language.ProcessingStackMenu);
		CUIMenuHelpPopup helpPopup = Object.FindObjectOfType<CUIMenuHelpPopup>();
		MenuHideEvents(helpPopup.animator, "Help", helpPopup.ProcessingStackMenu);
		CUIMenuCredits credits = Object.FindObjectOfType<CUIMenuCredits>();
		MenuHideEvents(credits.animator, "Credits", credits.ProcessingStackMenu);
		CUIMenuSocial social = Object.FindObjectOfType<CUIMenuSocial>();
		MenuHideEvents(social.animator, "Social", social.ProcessingStackMenu);
		CUIMenuCloudSave cloud = Object.FindObjectOfType<CUIMenuCloudSave>();
		// Unlike the other menus, which use an animator field, the cloud-save menu takes the first
		// Animator found on its own object or below it.
		MenuHideEvents(cloud.GetComponentInChildren<Animator>(), "CloudSave", cloud.ProcessingStackMenu);
		// Reads the private status Text, adds a disabled CLoadingText on the same object that
		// drives it, and stores that script in the private script field.
		Text cloudStatus = (Text)MenuCloudField("_cloudStatusText").GetValue(cloud);
		CLoadingText cloudStatusScript = cloudStatus.gameObject.AddComponent<CLoadingText>();
		cloudStatusScript.loadingText = cloudStatus;
		cloudStatusScript.enabled = false;
		MenuCloudField("_cloudStatusTextScript").SetValue(cloud, cloudStatusScript);
		CUISupportPopup support = Object.FindObjectOfType<CUISupportPopup>();
		MenuHideEvents(support.animator, "SupportUs", support.ProcessingStackMenu);
		CUICheatPopup cheat = Object.FindObjectOfType<CUICheatPopup>();
		MenuHideEvents(cheat.animator, "Cheat", cheat.ProcessingStackMenu);

		// every menu popup is hidden until a button opens it
		GameObject[] popups = { main.mainPopup, mission.missionPopup, statistic.statisticPopup, achievement.achievementPopup,
			setting.settingPopup, language.popup, helpPopup.popup, helpDetail.popup, credits.creditsPopup, social.popup,
			(GameObject)MenuCloudField("_popup").GetValue(cloud), redeem.popup, support.popup, cheat.popup };
		// Hides all fourteen popups. BuildGameplay then calls PopupParts, which moves each
		// script's other children inside its popup so they are hidden along with it.
		foreach (GameObject popup in popups) popup.SetActive(false);
	}
}

/*
 * Builds the bonus, chat, job-offer and offer-master parts of a scene in two passes. AddBonus
 * creates each component through SceneBuilder and sizes its arrays. ConfigureBonus later finds
 * those same components with FindObjectOfType and fills the slots with named sprites, balloon data
 * and animation events, then hides them. The two passes stay in step only because both size and
 * fill their arrays from the same name arrays and DOfferMaster.offerMasterTable.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The order here is the slot order of both the highlight's iconRepo and the balloon's
	/// _spriteIconRepos, and its length sizes both arrays.
	/// </summary>
	static readonly string[] bonusIconNames = { "tap", "tap-auto", "viewer", "souvenir", "crit-mult", "crit-chance", "love-bottle" };
	static readonly string[] offerRewardIcons = { "love", "gem", "tap", "viewer" };

	static partial void AddBonus()
	{
		SceneBuilder.Add<CBonus>();
		SceneBuilder.Add<CCustomAction>();
		SceneBuilder.Add<COpenAppOrUrl>();
		DOfferMaster offerMaster = SceneBuilder.Add<DOfferMaster>();
		// One big and one small icon per offer-master entry; ConfigureBonus fills both in the
		// table's enumeration order.
		offerMaster.bigIcons = new CSpriteRespository[DOfferMaster.offerMasterTable.Count];
		offerMaster.smallIcons = new CSpriteRespository[DOfferMaster.offerMasterTable.Count];

		SceneBuilder.Add<CChat>();
		SceneBuilder.Add<CUIChat>();
		SceneBuilder.Add<CUIChatPopup>();
		SceneBuilder.Add<CJobOffer>();
		SceneBuilder.Add<CUIJobOffer>();
		SceneBuilder.Add<CUIJobOfferPopup>().rewardSpriteRepo = new CSpriteRespository[offerRewardIcons.Length];

		SceneBuilder.Add<CUIBonusNotification>();
		CUIBonusHiglight highlight = SceneBuilder.Add<CUIBonusHiglight>();
		highlight.highlightIcons = new Transform[3];
		highlight.arrowRepo = new Sprite[2];
		highlight.iconRepo = new CSpriteRespository[bonusIconNames.Length];
		CUIBonusBaloon baloon = SceneBuilder.Add<CUIBonusBaloon>();
		// Five entries, one for each BonusBaloonData call in ConfigureBonus, indices 0 to 4.
		baloon._baloonDatas = new CUIBonusBaloonTypeData[5];
		baloon._spriteIconRepos = new CSpriteRespository[bonusIconNames.Length];
		baloon._bonusRects = new CUIBonusRect[3];
		for (int i = 0; i < baloon._bonusRects.Length; i++)
		{
			baloon._bonusRects[i] = SceneBuilder.Add<CUIBonusRect>();
		}
	}

	/// <summary>
	/// Copies the balloon type, its localization id and the bonus types it groups into an existing
	/// data object; params lets a call pass one to three types.
	/// </summary>
	static void BonusBaloonData(CUIBonusBaloonTypeData data, string type, int titleId, params string[] bonusTypes)
	{
		data._baloonType = type;
		data._baloonTitleLocalizationId = titleId;
		data._baloonBonusTypes = bonusTypes;
	}

	/// <summary>
	/// Both the entry and its sprite get the same name, e.g. "tap" gives an entry named "tap"
	/// holding a sprite named "tap".
	/// </summary>
	static CSpriteRespository BonusSprite(string name)
	{
		return new CSpriteRespository { name = name, sprite = new Sprite { name = name } };
	}

	static partial void ConfigureBonus()
	{
		DOfferMaster offerMaster = Object.FindObjectOfType<DOfferMaster>();
		int n = 0;
		// n advances once per entry, so big and small icons share a slot index, and each is named
		// after the entry's action, not its key.
		foreach (COfferMasterValue value in DOfferMaster.offerMasterTable.Values)
		{
			offerMaster.bigIcons[n] = BonusSprite(value.action);
			offerMaster.smallIcons[n++] = BonusSprite(value.action);
		}

		Object.FindObjectOfType<CUIChat>().chatIcon.SetActive(false);
		CUIChatPopup chatPopup = Object.FindObjectOfType<CUIChatPopup>();
		// The "Chat-Hide" animation ends by calling HideChatPopup; the popup then starts inactive.
		chatPopup.animator.AddEvent("Chat-Hide", chatPopup.HideChatPopup);
		chatPopup.gameObject.SetActive(false);

		Object.FindObjectOfType<CUIJobOffer>().offerIcon.SetActive(false);
		CUIJobOfferPopup offerPopup = Object.FindObjectOfType<CUIJobOfferPopup>();
		for (int i = 0; i < offerRewardIcons.Length; i++)
			offerPopup.rewardSpriteRepo[i] = BonusSprite(offerRewardIcons[i]);
		offerPopup.animator.AddEvent("JobOffer-Popup", offerPopup.PlayPageSound);
		offerPopup.animator.AddEvent("JobOffer-Hide", offerPopup.HideOfferPopup);
		offerPopup.gameObject.SetActive(false);

		CUIBonusHiglight highlight = Object.FindObjectOfType<CUIBonusHiglight>();
		for (int i = 0; i < bonusIconNames.Length; i++)
			highlight.iconRepo[i] = BonusSprite(bonusIconNames[i]);
		highlight.arrowRepo[0] = new Sprite { name = "arrow-up" };
		highlight.arrowRepo[1] = new Sprite { name = "arrow-down" };
		highlight.gameObject.SetActive(false);

		CUIBonusBaloon baloon = Object.FindObjectOfType<CUIBonusBaloon>();
		for (int i = 0; i < bonusIconNames.Length; i++)
			baloon._spriteIconRepos[i] = BonusSprite(bonusIconNames[i]);
		BonusBaloonData(baloon._baloonDatas[0], "tap", 370000002, "tap", "tap-auto");
		BonusBaloonData(baloon._baloonDatas[1], "viewer", 370000003, "viewer", "souvenir");
		BonusBaloonData(baloon._baloonDatas[2], "crit", 370000004, "crit-mult", "crit-chance");
		BonusBaloonData(baloon._baloonDatas[3], "love-bottle", 370000005, "love-bottle");
		// The "Superstar" balloon reuses one type from each of the tap, viewer and crit groups
		// above.
		BonusBaloonData(baloon._baloonDatas[4], "Superstar", 370000006, "tap", "viewer", "crit-mult");
		// The balloon starts at zero scale with its image, arrow and all three bonus rects
		// inactive.
		baloon._rectTransform.localScale = Vector3.zero;
		baloon._baloonImage.gameObject.SetActive(false);
		baloon._baloonArrowImage.gameObject.SetActive(false);
		foreach (CUIBonusRect rect in baloon._bonusRects)
			rect.gameObject.SetActive(false);
	}
}

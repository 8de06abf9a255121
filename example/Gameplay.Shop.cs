/*
 * Builds the gameplay shop: its tabs, eight item slots, the gem purchase list, the physics spin
 * wheel and the free-spin icon. AddShop creates the scripts, the child objects with their
 * rigidbody and colliders, and the reward array. ConfigureShop runs after SceneBuilder.Wire; it
 * regroups element parts under their containers, names sprite slots after their keys, fills the
 * wheel rewards and registers hide events. AddTrigger and ShopUnder are small helpers that the
 * tutorial builder also calls.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Each tab type becomes a child CUITab named after it and carrying that type string.
	/// </summary>
	static readonly string[] shopTabTypes = { "iap", "prk", "fre" };
	static readonly string[] shopBuyGemKeys = { "gem01", "gem02", "gem03" };
	static readonly string[] shopSocMedKeys = { "fb", "tw", "ig", "gp" };
	static readonly string[] shopSpinKeys = { "Spin01", "Spin02", "Spin03", "Spin04", "Spin05", "Spin06", "Spin07", "Spin08" };
	/// <summary>
	/// Gives eight element objects, ShopElement0 to ShopElement7, and ConfigureShop hides all of
	/// them at first.
	/// </summary>
	const int shopElementCount = 8;
	/// <summary>
	/// Distance of each peg from the wheel centre; the arrow sits 30 further out, at local y 280.
	/// </summary>
	const float spinPegRadius = 250f;

	static partial void AddShop()
	{
		SceneBuilder.Add<CShop>();
		SceneBuilder.Add<CPurchaser>();
		SceneBuilder.Add<DShopMaster>();
		SceneBuilder.Add<DSpinRewardMaster>();
		SceneBuilder.Add<CWheelSpin>();
		SceneBuilder.Add<CUIFreeSpin>();

		CUIShop shop = SceneBuilder.Add<CUIShop>();
		shop.shopTabs = new CUITab[shopTabTypes.Length];
		for (int i = 0; i < shopTabTypes.Length; i++)
		{
			shop.shopTabs[i] = Child<CUITab>(shop, shopTabTypes[i]);
			shop.shopTabs[i].type = shopTabTypes[i];
		}
		shop.shopElements = new CUIShopElement[shopElementCount];
		for (int i = 0; i < shopElementCount; i++)
		{
			shop.shopElements[i] = Child<CUIShopElement>(shop, "ShopElement" + i);
		}
		SceneBuilder.Add<CUIShopConfirmPopup>();

		CUIMenuBuyGem buyGem = SceneBuilder.Add<CUIMenuBuyGem>();
		buyGem.buyGemElements = new CBuyGemElement[shopBuyGemKeys.Length];
		for (int i = 0; i < shopBuyGemKeys.Length; i++)
		{
			buyGem.buyGemElements[i] = Child<CBuyGemElement>(buyGem, shopBuyGemKeys[i]);
			buyGem.buyGemElements[i].shopKey = shopBuyGemKeys[i];
		}

		// The wheel: a Rigidbody2D turning its own transform, with a peg on each of the 8 segment borders;
		// the arrow (with its collider) sits above the centre, so segment i is under it at wheel z = 45 * i.
		CUIMenuSpin spin = SceneBuilder.Add<CUIMenuSpin>();
		spin.spinAreaRigidBody = Child<Rigidbody2D>(spin, "SpinArea");
		spin.spinArea = (RectTransform)spin.spinAreaRigidBody.transform;
		for (int i = 0; i < 8; i++)
		{
			// Pegs sit halfway between segment centres: i 0 is at 22.5 degrees, local (231, 96) at
			// radius 250, and i 7 is at 337.5 degrees.
			float angle = (22.5f + 45f * i) * Mathf.Deg2Rad;
			Child<CircleCollider2D>(spin.spinArea, "Peg" + i).transform.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * spinPegRadius;
		}
		spin.arrowCollider = Child<PolygonCollider2D>(spin, "Arrow");
		// The arrow's collider starts disabled, and CUISpinArrow is added on the same object.
		spin.arrowCollider.enabled = false;
		spin.arrowCollider.gameObject.AddComponent<CUISpinArrow>();
		spin.arrowTransform = spin.arrowCollider.transform;
		spin.arrowTransform.localPosition = new Vector3(0f, spinPegRadius + 30f, 0f);
		spin.infoText = Child<Text>(spin, "InfoText");
		spin.infoTextScript = spin.infoText.gameObject.AddComponent<CLoadingText>();
		spin.infoTextScript.loadingText = spin.infoText;
		spin.infoTextScript.enabled = false;
		// One slot per wheel key except Spin01, plus one per prk shop key bought with gem-. With 8
		// wheel keys and two such shop keys, that gives 9 slots. ConfigureShop fills them in that
		// order, so its skip of Spin01 must match the minus one here.
		spin.rewardDatas = new SpinRewardData[shopSpinKeys.Length - 1 + DShopMaster.GetKeyByTypeAndBuyType("prk", "gem-").Count];

		SceneBuilder.Add<CUIMenuSpinReward>();
	}

	static partial void ConfigureShop()
	{
		CUIShop shop = Object.FindObjectOfType<CUIShop>();
		// The shop uses the camera of the bottom bar's content at index 4.
		shop.uiBotShopCamera = Object.FindObjectOfType<CUIBot>().contents[4].contentCamera;
		foreach (CUIShopElement e in shop.shopElements)
		{
			// Moves each element's icon, discount and circle parts under their container objects,
			// so hiding a container also hides its parts.
			ShopUnder(e.rectIconGameobject, e.rectIconImage);
			ShopUnder(e.rectDiscGameobject, e.discText, e.discDescText);
			ShopUnder(e.circleIconGameobject, e.circleIconImage, e.circleTypeImage, e.circleFlagGameObject.transform);
			e.gameObject.SetActive(false);
		}

		DShopMaster shopMaster = Object.FindObjectOfType<DShopMaster>();
		// One icon slot per shop table key, each named after key.id and given a new sprite of that
		// name; n advances in the dictionary's key order.
		shopMaster.shopIcons = new CSpriteRespository[DShopMaster.shopTable.Count];
		int n = 0;
		foreach (CShopMasterKey key in DShopMaster.shopTable.Keys)
			shopMaster.shopIcons[n++] = new CSpriteRespository { name = key.id, sprite = new Sprite { name = key.id } };
		shopMaster.socMedIcons = new CSpriteRespository[shopSocMedKeys.Length];
		for (int i = 0; i < shopSocMedKeys.Length; i++)
			shopMaster.socMedIcons[i] = new CSpriteRespository { name = shopSocMedKeys[i], sprite = new Sprite { name = shopSocMedKeys[i] } };

		DSpinRewardMaster spinRewardMaster = Object.FindObjectOfType<DSpinRewardMaster>();
		spinRewardMaster.spinRewardIcons = new CSpriteRespository[shopSpinKeys.Length];
		for (int i = 0; i < shopSpinKeys.Length; i++)
			spinRewardMaster.spinRewardIcons[i] = new CSpriteRespository { name = shopSpinKeys[i], sprite = new Sprite { name = shopSpinKeys[i] } };

		CUIMenuSpin spin = Object.FindObjectOfType<CUIMenuSpin>();
		// An angular drag of 1 slows the wheel after a spin, and an inertia of 24 sets how hard it
		// is to turn.
		spin.spinAreaRigidBody.angularDrag = 1f;
		spin.spinAreaRigidBody.inertia = 24f;
		spin.spinPopup.SetActive(false);
		n = 0;
		// n restarts at 0: Spin02 to Spin08 take slots 0 to 6, and each prk gem- shop key then
		// takes the next slot, starting at 7.
		foreach (string key in shopSpinKeys)
			if (key != "Spin01") ShopRewardData(spin.rewardDatas[n++], key);
		foreach (CShopMasterKey key in DShopMaster.GetKeyByTypeAndBuyType("prk", "gem-"))
			ShopRewardData(spin.rewardDatas[n++], key.id);
		spin.animator.AddEvent("Spin-Hide", spin.ProcessingStackMenu);

		CUIMenuSpinReward spinReward = Object.FindObjectOfType<CUIMenuSpinReward>();
		spinReward.spinRewardPopup.SetActive(false);
		spinReward.animator.AddEvent("SpinReward-Hide", spinReward.ProcessingStackMenu);

		CUIShopConfirmPopup confirm = Object.FindObjectOfType<CUIShopConfirmPopup>();
		ShopUnder(confirm.discGameobject, confirm.discValueText);
		confirm.popup.SetActive(false);
		confirm.animator.AddEvent("ShopConfirm-Hide", confirm.ProcessingStackMenu);

		CUIMenuBuyGem buyGem = Object.FindObjectOfType<CUIMenuBuyGem>();
		buyGem.popup.SetActive(false);
		buyGem.animator.AddEvent("BuyGem-Hide", buyGem.ProcessingStackMenu);

		// the icon's image: pointer down / up as the scene's EventTrigger calls them
		CUIFreeSpin freeSpin = Object.FindObjectOfType<CUIFreeSpin>();
		ShopUnder(freeSpin.freeSpinIcon, freeSpin.freeSpinImage);
		// The trigger goes on the image, not on the icon object.
		EventTrigger freeSpinTrigger = freeSpin.freeSpinImage.gameObject.AddComponent<EventTrigger>();
		AddTrigger(freeSpinTrigger, EventTriggerType.PointerDown, freeSpin.FreeSpinPointerDown);
		AddTrigger(freeSpinTrigger, EventTriggerType.PointerUp, freeSpin.FreeSpinClicked);
		freeSpin.freeSpinIcon.SetActive(false);
	}

	/// <summary>
	/// Adds one entry per call, wrapping the parameterless action in a listener that ignores the
	/// event data; two calls for the same type add two entries, and both run.
	/// </summary>
	static void AddTrigger(EventTrigger trigger, EventTriggerType type, UnityAction action)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = type;
		entry.callback.AddListener((data) => action());
		trigger.triggers.Add(entry);
	}

	/// <summary>
	/// Reparents each child under parent; false keeps the child's local position, rotation and
	/// scale instead of its world ones.
	/// </summary>
	static void ShopUnder(GameObject parent, params Component[] children)
	{
		foreach (Component c in children) c.transform.SetParent(parent.transform, false);
	}

	/// <summary>
	/// Names the wheel reward and gives it a new sprite of the same name at 120 by 120, twice the
	/// 60 used for redeem icons.
	/// </summary>
	static void ShopRewardData(SpinRewardData data, string key)
	{
		data.keyName = key;
		data.spriteIcon = new Sprite { name = key };
		data.spriteSize = new Vector2(120f, 120f);
	}
}

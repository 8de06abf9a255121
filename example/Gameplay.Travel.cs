/*
 * Creates the travel, merchandise and travel-loading parts of a scene. AddTravel sizes the
 * merchandise icons from DMerchandiseMaster.merchandiseMasterTable, adds one merchandise element
 * per icon and one destination element per DLocation entry. ConfigureTravel names the icons by
 * key, parents the elements, hides the popups and hooks up animation events and the close button's
 * pointer events.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	static CUITravel uiTravel;
	static CUITravelPopup uiTravelPopup;
	static CUIMerchandisePopup uiMerchandisePopup;
	static DMerchandiseMaster merchandiseMaster;

	static partial void AddTravel()
	{
		SceneBuilder.Add<CTravel>();
		SceneBuilder.Add<CMerchandise>();
		merchandiseMaster = SceneBuilder.Add<DMerchandiseMaster>();
		// One icon per merchandise-master entry; the element count below follows this length.
		merchandiseMaster.merchandiseIcons = new CSpriteRespository[DMerchandiseMaster.merchandiseMasterTable.Count];

		uiTravel = SceneBuilder.Add<CUITravel>();
		uiTravel.merchandiseElements = new CUIMerchandiseElement[merchandiseMaster.merchandiseIcons.Length];
		for (int i = 0; i < uiTravel.merchandiseElements.Length; i++)
		{
			uiTravel.merchandiseElements[i] = SceneBuilder.Add<CUIMerchandiseElement>();
		}

		uiTravelPopup = SceneBuilder.Add<CUITravelPopup>();
		uiTravelPopup.destinationElements = new CUIDestinationElement[DLocation.locationTable.Count];
		for (int i = 0; i < uiTravelPopup.destinationElements.Length; i++)
		{
			uiTravelPopup.destinationElements[i] = SceneBuilder.Add<CUIDestinationElement>();
		}

		uiMerchandisePopup = SceneBuilder.Add<CUIMerchandisePopup>();
	}

	static partial void ConfigureTravel()
	{
		// Keys in enumeration order rename the icon entries created in step with them, so slot i
		// belongs to the i-th key.
		string[] ids = DMerchandiseMaster.merchandiseMasterTable.Keys.Select(k => k.id).ToArray();
		for (int i = 0; i < ids.Length; i++)
		{
			merchandiseMaster.merchandiseIcons[i].name = ids[i];
			merchandiseMaster.merchandiseIcons[i].sprite.name = ids[i];
		}

		uiTravel.scrollRect.content = new GameObject("Content").GetComponent<RectTransform>();
		uiTravel.scrollRect.content.SetParent(uiTravel.scrollRect.transform, false);
		// Each merchandise element is parented under the new scroll content.
		foreach (CUIMerchandiseElement e in uiTravel.merchandiseElements) e.transform.SetParent(uiTravel.scrollRect.content, false);

		uiTravelPopup.travelPopup.SetActive(false);
		uiTravelPopup.selector.SetActive(false);
		// Destination elements are parented under the selector, which starts inactive.
		foreach (CUIDestinationElement e in uiTravelPopup.destinationElements) e.transform.SetParent(uiTravelPopup.selector.transform, false);
		uiTravelPopup.travelAnimator.AddEvent("Travel-Hide", uiTravelPopup.HideTravelPopup);
		// the close button: pointer down / up as the scene's EventTrigger calls them
		EventTrigger closeTrigger = uiTravelPopup.closeImage.gameObject.AddComponent<EventTrigger>();
		AddTrigger(closeTrigger, EventTriggerType.PointerDown, uiTravelPopup.CloseTravelPointerDown);
		AddTrigger(closeTrigger, EventTriggerType.PointerUp, uiTravelPopup.CloseTravelPointerUp);

		uiMerchandisePopup.merchandisePopup.SetActive(false);
		uiMerchandisePopup.merchandiseAnimator.AddEvent("Merchandise-Hide", uiMerchandisePopup.HideMerchandisePopup);
		uiMerchandisePopup.recraftShakeRotateScript.enabled = false;
	}

	static partial void BuildTravelLoading()
	{
		CTravelLoading travelLoading = SceneBuilder.Add<CTravelLoading>();
		travelLoading.rotateSpeed = new Vector3(0f, 0f, -90f);
		// loadingTextScript is read only after Wire, which is where it is expected to be set.
		SceneBuilder.Wire();
		travelLoading.loadingTextScript.enabled = false;
	}
}

/*
 * Travel popup showing the merchandise points earned by travelling, a destination selector and a
 * close button. The selector lists locations by their order field. ChooseLocation travels to a
 * location when it is not the current one and the player's level meets its requirement.
 * UpdateButtonActionEnability can lock the selector and close buttons. HideTravelPopup calls
 * ProcessingStackMenu before it deactivates the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CUITravelPopup : MonoBehaviour
{
	public GameObject travelPopup;
	public Animator travelAnimator;

	public Text merchandisePointText;
	public Text tapViewerBonusText;
	public Image closeImage;

	public GameObject selector;
	public CUIDestinationElement[] destinationElements;

	private bool buttonActionEnabled = true;

	public void ShowTravelPopup()
	{
		travelPopup.SetActive(true);
		selector.SetActive(false);

		merchandisePointText.text = CLocalization.instance.GetStringWithID(404000001).Replace("[Value]", CTravel.instance.GetEarnedMerchandisePoint().ToString());
		tapViewerBonusText.text = CLocalization.instance.GetStringWithID(404000002);

		travelAnimator.Play("Travel-Show");
	}

	public void ShowOrHideSelector()
	{
		selector.SetActive(!selector.activeSelf);

		if (selector.activeSelf)
		{
			// Location ids sorted by order; there must be at least as many locations as
			// destination elements.
			string[] keys = DLocation.locationTable.OrderBy(l => l.Value.order).Select(l => l.Key.id).ToArray();
			for (int i = 0; i < destinationElements.Length; i++)
			{
				destinationElements[i].UpdateElementInfo(keys[i], CGame.instance.currentLocation, CPlayer.instance.level);
			}
		}
	}

	public void SelectorButtonPointerUp()
	{
		if (buttonActionEnabled)
		{
			CSound.instance.PlaySfx("Button-Click");
			ShowOrHideSelector();
		}
	}

	public void ChooseLocation(string locationKey)
	{
		CLocationValue locationValue = DLocation.locationTable[new CLocationKey(locationKey)];
		CLocationValue currLocationValue = DLocation.locationTable[new CLocationKey(CGame.instance.currentLocation)];
		int order = locationValue.order;

		if (currLocationValue.order == order)
		{
			return;
		}
		// Requirements are indexed by order with the current location's slot taken out. Example:
		// from order 2, picking order 4 checks requirement 3, and picking order 1 checks
		// requirement 1.
		if (currLocationValue.order < order)
		{
			order--;
		}
		if (DLocationReq.locationReqTable[new CLocationReqKey(order)].reqLevel > CPlayer.instance.level)
		{
			return;
		}

		CSound.instance.PlaySfx("Button-Click");
		CTravel.instance.Travel(locationKey);
	}

	public void ChangeIPContentFontColor(bool value)
	{
		merchandisePointText.color = value ? CConst.instance.purpleButtonYellow : CConst.instance.whiteEnabled;
	}

	public void ChangeTapViewerBonusContentFontColor(bool value)
	{
		tapViewerBonusText.color = value ? CConst.instance.purpleButtonYellow : CConst.instance.whiteEnabled;
	}

	public void UpdateButtonActionEnability(bool value)
	{
		buttonActionEnabled = value;
		closeImage.color = value ? CConst.instance.whiteEnabled : CConst.instance.whiteDisabled;
	}

	/// <summary>
	/// Darkens the close button while it is pressed; the pointer-up handler restores it.
	/// </summary>
	public void CloseTravelPointerDown()
	{
		if (buttonActionEnabled)
		{
			closeImage.color = CConst.instance.whiteDisabled;
		}
	}

	public void CloseTravelPointerUp()
	{
		if (buttonActionEnabled)
		{
			closeImage.color = CConst.instance.whiteEnabled;
			CSound.instance.PlaySfx("Button-Click");
			CUIMenu.instance.PopMenu();
		}
	}

	public void PlayHideAnim()
	{
		travelAnimator.Play("Travel-Hide");
	}

	public void HideTravelPopup()
	{
		CUIMenu.instance.ProcessingStackMenu();
		travelPopup.SetActive(false);
	}
}

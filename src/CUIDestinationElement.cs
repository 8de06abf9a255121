/*
 * Shows one travel destination row and lets it be picked. UpdateElementInfo looks up this row's
 * location and the current location in DLocation.locationTable, takes a level requirement from
 * DLocationReq.locationReqTable, and sets texts, colors and icons to an unlocked or locked look.
 * The key it keeps is what ChooseLocation hands to travelPopupScript.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CUIDestinationElement : MonoBehaviour
{
    public Image disabledBar;
    public Text locationText;
    public Image tapIcon;
    public Text requireLvText;
    /// <summary>
    /// Holds the key from the last UpdateElementInfo call; ChooseLocation sends this value to the
    /// popup, so UpdateElementInfo must run before the row is chosen.
    /// </summary>
    public string locationValue;

    private bool isEnabled;

    public CUITravelPopup travelPopupScript;

    public void UpdateElementInfo(string key, string currentLocation, int currTapLevel)
    {
        CLocationValue locationValue = DLocation.locationTable[new CLocationKey(key)];
        locationText.text = CLocalization.instance.GetStringWithID(locationValue.displayId, string.Empty).ToUpper();
        this.locationValue = key;

        CLocationValue currLocationValue = DLocation.locationTable[new CLocationKey(currentLocation)];
        int order = locationValue.order;

        // A destination with the same order as the current location is shown locked, with an empty
        // level text and no requirement lookup.
        if (currLocationValue.order != locationValue.order)
        {
            // Moving to a higher order reads the requirement one below the target: current 2 to
            // target 3 reads key 2, while current 4 to target 3 reads key 3.
            if (currLocationValue.order < locationValue.order)
                order--;
            CLocationReqValue reqLocationValue = DLocationReq.locationReqTable[new CLocationReqKey(order)];

            // The row is unlocked when the tap level meets the requirement; otherwise the needed
            // level is written into requireLvText.
            if (reqLocationValue.reqLevel <= currTapLevel)
            {
                locationText.color = CConst.instance.brownEnabled2;
                disabledBar.color = CConst.instance.transparent;
                tapIcon.enabled = false;
                requireLvText.enabled = false;

                isEnabled = true;
            }
            else
            {
                locationText.color = CConst.instance.brownDisabled2;
                disabledBar.color = CConst.instance.whiteEnabled;
                tapIcon.enabled = true;
                requireLvText.enabled = true;
                requireLvText.text = string.Format("Lv.{0} {1}", reqLocationValue.reqLevel, CConverter.ToFirstLetterUpper(CLocalization.instance.GetStringWithID(900000042, string.Empty)));

                isEnabled = false;
            }
        }
        else
        {
            locationText.color = CConst.instance.brownDisabled2;
            disabledBar.color = CConst.instance.whiteEnabled;
            tapIcon.enabled = true;
            requireLvText.enabled = true;
            requireLvText.text = string.Empty;

            isEnabled = false;
        }
    }

    public bool IsActiveInHierarchy()
    {
        return gameObject.activeInHierarchy;
    }

    public void SetActiveGameobject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void ChooseLocation()
    {
        travelPopupScript.ChooseLocation(locationValue);
    }
}

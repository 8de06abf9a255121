/*
 * Masks or unmasks tutorial target objects and remembers the last requested state for each mask
 * id. DoMask stores the flag, looks up the mask row and the target object, then applies the row's
 * maskType. "-" toggles only the EventTrigger, "darken" also sets the Image color to whiteDisabled
 * or whiteEnabled, and "disable" deactivates the whole object. Any other maskType changes nothing,
 * but the flag is still recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CTutorialMaskObject : MonoBehaviour
{
    /// <summary>
    /// Mask id mapped to the last requested masked state.
    /// </summary>
    private Dictionary<int, bool> maskValueDict = new Dictionary<int, bool>();

    public bool HaveMaskKey(int id)
    {
        return this.maskValueDict.ContainsKey(id);
    }

    public void SetValueDictionary(int maskId, bool value)
    {
        if (this.maskValueDict.ContainsKey(maskId))
        {
            this.maskValueDict[maskId] = value;
        }
        else
        {
            this.maskValueDict.Add(maskId, value);
        }
    }

    /// <summary>
    /// An unknown id is inserted as false, so after a read HaveMaskKey reports true for it.
    /// </summary>
    public bool GetValueDictionary(int maskId)
    {
        if (this.maskValueDict.ContainsKey(maskId))
        {
            return this.maskValueDict[maskId];
        }

        this.maskValueDict.Add(maskId, false);
        return false;
    }

    public void DoMask(int id, bool mask)
    {
        // The flag is stored before the lookup, so it is recorded even when no repo object exists.
        this.SetValueDictionary(id, mask);
        CTutorialMaskObjectValue currValue = DTutorialMaskObject.tutorialMaskObjectTable[id];
        CTutorialGameobjectRepo repoObj = DTutorialMaskObject.GetGameobjectRepo(id);
        if (repoObj == null)
        {
            return;
        }
        if (mask)
        {
            switch (currValue.maskType)
            {
                case "-":
                    // Missing components are skipped; only the ones present are toggled.
                    if (repoObj.repoObject.GetComponent<EventTrigger>() != null)
                    {
                        repoObj.repoObject.GetComponent<EventTrigger>().enabled = false;
                    }
                    break;
                case "darken":
                    if (repoObj.repoObject.GetComponent<Image>() != null)
                    {
                        repoObj.repoObject.GetComponent<Image>().color = CConst.instance.whiteDisabled;
                    }
                    if (repoObj.repoObject.GetComponent<EventTrigger>() != null)
                    {
                        repoObj.repoObject.GetComponent<EventTrigger>().enabled = false;
                    }
                    break;
                case "disable":
                    repoObj.repoObject.SetActive(false);
                    break;
            }
        }
        else
        {
            switch (currValue.maskType)
            {
                case "-":
                    if (repoObj.repoObject.GetComponent<EventTrigger>() != null)
                    {
                        repoObj.repoObject.GetComponent<EventTrigger>().enabled = true;
                    }
                    break;
                case "darken":
                    if (repoObj.repoObject.GetComponent<Image>() != null)
                    {
                        repoObj.repoObject.GetComponent<Image>().color = CConst.instance.whiteEnabled;
                    }
                    if (repoObj.repoObject.GetComponent<EventTrigger>() != null)
                    {
                        repoObj.repoObject.GetComponent<EventTrigger>().enabled = true;
                    }
                    break;
                case "disable":
                    repoObj.repoObject.SetActive(true);
                    break;
            }
        }
    }
}

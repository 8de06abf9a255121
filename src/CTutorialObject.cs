/*
 * Shows a tutorial UI object by id at the anchored position taken from its table row, or hides it;
 * objects whose repo entry is null are skipped.
 */
using UnityEngine;

public class CTutorialObject : MonoBehaviour
{
    public void ShowTutorialObject(int id)
    {
        CTutorialObjectValue currValue = DTutorialObject.tutorialObjectTable[id];
        CTutorialGameobjectRepo repoObj = DTutorialObject.GetGameobjectRepo(id);
        if (repoObj.repoObject != null)
        {
            repoObj.repoObject.SetActive(true);
            // The object needs a RectTransform for positioning.
            repoObj.repoObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(currValue.posX, currValue.posY);
        }
    }

    public void HideTutorialObject(int id)
    {
        CTutorialGameobjectRepo repoObj = DTutorialObject.GetGameobjectRepo(id);
        if (repoObj.repoObject != null)
        {
            repoObj.repoObject.SetActive(false);
        }
    }
}

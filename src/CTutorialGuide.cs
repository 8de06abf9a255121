/*
 * Highlights a scene object during a tutorial by moving it under newParent and pointing the arrow
 * at it, then puts it back. ShowTutorialGuide records the object's original parent, sibling index
 * and world position in a static dictionary keyed by guide id, moves the object, and initialises
 * the arrow. HideTutorialGuide restores the object from that record and hides the arrow. Awake
 * clears the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTutorialGuideReclaim
{
    public GameObject oldParent;
    public int oldSiblingIndex;
    public Vector3 worldPosition;
}

public class CTutorialGuide : MonoBehaviour
{
    public Transform newParent;
    public CTutorialArrow tutorialArrowScript;

    /// <summary>
    /// Static, so it is shared by every instance; only the first record per id is kept.
    /// </summary>
    private static Dictionary<int, CTutorialGuideReclaim> reclaimDict = new Dictionary<int, CTutorialGuideReclaim>();
    private bool isShowing = false;

    void Awake()
    {
        reclaimDict.Clear();
    }

    public bool IsShowing()
    {
        return this.isShowing;
    }

    // Return an object that will be marked by this guide
    public GameObject ShowTutorialGuide(int id)
    {
        CTutorialGuidingValue currValue = DTutorialGuiding.tutorialGuidingTable[id];
        CTutorialGameobjectRepo repoObj = DTutorialGuiding.GetGameobjectRepo(id);
        this.SaveReclaimData(id, repoObj);
        this.MoveToNewParent(id, repoObj);

        // The arrow is placed from the object's world position after the move, which equals the
        // saved world position.
        tutorialArrowScript.InitWithDirection(currValue.arrowDir, repoObj.repoObject.transform.position, currValue.distance, currValue.animTransition);
        this.isShowing = true;
        return repoObj.repoObject;
    }

    public void HideTutorialGuide(int id)
    {
        CTutorialGameobjectRepo repoObj = DTutorialGuiding.GetGameobjectRepo(id);
        this.MoveToOldParent(id, repoObj);
        tutorialArrowScript.HideArrow();
        this.isShowing = false;
    }

    private void SaveReclaimData(int id, CTutorialGameobjectRepo repo)
    {
        // Skipping ids that already have a record keeps a repeated show from overwriting the
        // original parent with newParent.
        if (!reclaimDict.ContainsKey(id))
        {
            CTutorialGuideReclaim reclaimValue = new CTutorialGuideReclaim();
            reclaimValue.oldParent = repo.repoObject.transform.parent.gameObject;
            reclaimValue.oldSiblingIndex = repo.repoObject.transform.GetSiblingIndex();
            reclaimValue.worldPosition = repo.repoObject.transform.position;
            reclaimDict.Add(id, reclaimValue);
        }
    }

    private void MoveToNewParent(int id, CTutorialGameobjectRepo repo)
    {
        // Reparents without keeping world position, then sets the saved world position back so the
        // object stays in place visually.
        repo.repoObject.transform.SetParent(this.newParent, false);
        repo.repoObject.transform.position = reclaimDict[id].worldPosition;
        // Objects with a SpriteRenderer are scaled by 100, the same factor the arrow uses for
        // world-to-canvas conversion.
        if (repo.repoObject.GetComponent<SpriteRenderer>() != null)
        {
            repo.repoObject.transform.localScale = Vector3.one * 100f;
        }
    }

    private void MoveToOldParent(int id, CTutorialGameobjectRepo repo)
    {
        // Without a saved record for the id, the object is not moved back.
        if (reclaimDict.ContainsKey(id))
        {
            GameObject repoObject = repo.repoObject;
            repoObject.transform.SetParent(reclaimDict[id].oldParent.transform, false);
            repoObject.transform.position = reclaimDict[id].worldPosition;
            // Restores the sibling index so the object's order among its siblings matches what it
            // was before.
            repoObject.transform.SetSiblingIndex(reclaimDict[id].oldSiblingIndex);
            if (repo.repoObject.GetComponent<SpriteRenderer>() != null)
            {
                // Sprite objects get scale one, not necessarily the scale they had before.
                repo.repoObject.transform.localScale = Vector3.one;
            }
        }
    }
}

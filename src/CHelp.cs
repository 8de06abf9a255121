/*
 * Tracks which help group is open and which page of it is shown, holding the group's ids from
 * DHelp and clamping page moves to that list. Callers go through the static instance and must call
 * SetActiveGroup before paging.
 */
using UnityEngine;

public class CHelp : MonoBehaviour
{
    public static CHelp instance = null;

    private int currentActiveGroup;
    private int[] currentIds;
    private int currentActiveIndex;

    void Awake()
    {
        // Only the first instance becomes the singleton and resets the state; later ones leave it
        // untouched.
        if(instance == null)
        {
            instance = this;
            currentActiveGroup = 0;
            currentIds = null;
            currentActiveIndex = 0;
        }
    }

    public void SetActiveGroup(int activeGroup)
    {
        currentActiveGroup = activeGroup;
        currentIds = DHelp.GetHelpDataByGroup(activeGroup);
        currentActiveIndex = 0;
    }

    public int GetActiveGroup()
    {
        return currentActiveGroup;
    }

    public void UpdateActiveIndex(int addition)
    {
        currentActiveIndex += addition;
        if(currentActiveIndex < 0)
        {
            currentActiveIndex = 0;
        }
        // Needs currentIds set by SetActiveGroup first. With an empty list the index ends at -1: 0
        // + 1 is clamped to Length - 1 = -1.
        if(currentActiveIndex >= currentIds.Length)
        {
            currentActiveIndex = currentIds.Length - 1;
        }
    }

    public int GetActiveIndex()
    {
        return currentActiveIndex;
    }

    public int GetContentLength()
    {
        if(currentIds == null)
        {
            return 0;
        }
        else
        {
            return currentIds.Length;
        }
    }

    public int GetActiveId()
    {
        // Covers the -1 index from an empty group as well as no group loaded; 0 means no page.
        if(currentIds == null || currentActiveIndex < 0 || currentActiveIndex >= currentIds.Length)
        {
            return 0;
        }
        else
        {
            return currentIds[currentActiveIndex];
        }
    }
}

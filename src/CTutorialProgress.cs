/*
 * Holds one tutorial group's progress and converts it to and from a pipe-separated string in field
 * order: group, current, max, started, ended. For example, "2|15|18|True|False". The booleans are
 * written as True or False and read back with Convert.ToBoolean.
 */
using UnityEngine;

[System.Serializable]
public class CTutorialProgress {
    public int group;
    public int currentProgress;
    public int maxProgress;
    public bool hasStart;
    public bool hasEnd;

    public CTutorialProgress() {
        group = 0;
        currentProgress = maxProgress = 0;
        hasStart = hasEnd = false;
    }

    /// <summary>
    /// Both progress values start at the group's first progress ID from DTutorialMaster.
    /// </summary>
    public CTutorialProgress(int groupValue) {
        group = groupValue;
        currentProgress = maxProgress = DTutorialMaster.GetFirstProgressOnGroup(group);
        hasStart = hasEnd = false;
    }

    /// <summary>
    /// Moves the current progress back to the checkpoint returned for it; a result of zero or less
    /// leaves it unchanged.
    /// </summary>
    public void RewindToCheckpoint() {
        int chkpointId = DTutorialMaster.GetCheckpointIdById(currentProgress);
        if (chkpointId > 0) {
            currentProgress = chkpointId;
        }
    }

    public string TutorialProgressToString() {
        return string.Format("{0}|{1}|{2}|{3}|{4}",
            group,
           currentProgress,
           maxProgress,
           hasStart,
           hasEnd);
    }

    /// <summary>
    /// Expects at least five fields in the order written by TutorialProgressToString; any extra
    /// fields are ignored.
    /// </summary>
    public static CTutorialProgress StringToTutorialProgress(string progressString) {
        CTutorialProgress ret = new CTutorialProgress();
        var spl = progressString.Split('|');

        ret.group = System.Convert.ToInt32(spl[0]);
        ret.currentProgress = System.Convert.ToInt32(spl[1]);
        ret.maxProgress = System.Convert.ToInt32(spl[2]);
        ret.hasStart = System.Convert.ToBoolean(spl[3]);
        ret.hasEnd = System.Convert.ToBoolean(spl[4]);

        return ret;
    }
}

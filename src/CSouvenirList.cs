/*
 * Tracks the level of each souvenir by id and derives a running total and the position of the last
 * owned souvenir. It also keeps a small state for the "new souvenir affordable" notice: 0 idle, 1
 * armed, 2 seen. Levels are loaded from a binary file whose deserializer accepts only allow-listed
 * types. Any load failure resets all levels to zero from the master table and writes a fresh file.
 * The derived counters must be recomputed whenever souvenirList is replaced, as Awake,
 * ResetForTravel and LoadCloudData do. Levels feed income, bonuses, missions, statistics,
 * achievements and analytics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class CSouvenirList : MonoBehaviour, IPermanentData
{
    public static CSouvenirList instance = null;
    /// <summary>
    /// Maps souvenir id to level, with 0 meaning not owned. Several methods treat a souvenir's
    /// position in this dictionary's enumeration as its index.
    /// </summary>
    public Dictionary<string, int> souvenirList = new Dictionary<string, int>();
    public CAnalyticDictionary<string, object> analyticDict = new CAnalyticDictionary<string, object>();
    /// <summary>
    /// The sum of all levels, cached by CalculateSouvenirCount and kept up to date by AddSouvenir.
    /// </summary>
    private int souvenirCount = 0;
    private int souvenirLastIndex = 0;

    private int checkNewSouvenirIndex = -1;
    private double checkNewSouvenirPrice = 0;
    /// <summary>
    /// 0 means no notice, 1 means an unowned souvenir is armed with a price and viewer
    /// prerequisite, and 2 means the player has seen it.
    /// </summary>
    private int checkNewSouvenirState = 0;
    private string checkNewSouvenirViewerPrequisite = string.Empty;

    private string filename = "Souvenir.dat";
    private bool isPermanentDataLoaded = false;

    [Serializable]
    private class CSouvenirListDataHandler
    {
        public Dictionary<string, int> souvenirList = new Dictionary<string, int>();
    }

    /// <summary>
    /// Restricts deserialization to the types needed to rebuild the save data. A rejected type
    /// throws, which LoadData's catch turns into a fresh reset.
    /// </summary>
    private sealed class SouvenirDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in save data.");
            }

            return type;
        }

        /// <summary>
        /// Accepts string, int, the data handler, arrays of allowed types, and
        /// System.Collections.Generic generics whose arguments are all allowed.
        /// Dictionary&lt;string, int&gt; passes; a generic from another namespace does not.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }

            if (type == typeof(string) || type == typeof(int) || type == typeof(CSouvenirListDataHandler))
            {
                return true;
            }

            if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
            {
                return type.GetGenericArguments().All(IsAllowed);
            }

            return false;
        }
    }

    /// <summary>
    /// Loading must come before the two Calculate calls, because they read souvenirList. Later
    /// instances are ignored but not destroyed.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            LoadData();
            CalculateLastSouvenirIndex();
            CalculateSouvenirCount();
        }
    }

    /// <summary>
    /// UI refresh waits until Start so the loaded data is in place first.
    /// </summary>
    private void Start()
    {
        CUISouvenir.instance.UpdateAllDisplay();
    }

    /// <summary>
    /// Raises a level, capped at DSouvenir.maxSouvenirLevel, and returns the new level. For
    /// example, level 8 plus 5 with a cap of 10 earns 2 and returns 10. An unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    public int AddSouvenir(string name, int amount)
    {
        int currentSouvenirLevel = souvenirList[name];
        // The last owned index can only move when a souvenir goes from level 0 to owned.
        bool needUpdateLastIndex = currentSouvenirLevel == 0 && amount > 0;

        int earnedSouvenir = amount;
        if (souvenirList[name] + amount > DSouvenir.maxSouvenirLevel)
        {
            earnedSouvenir = DSouvenir.maxSouvenirLevel - souvenirList[name];
        }

        souvenirList[name] += earnedSouvenir;
        souvenirCount += earnedSouvenir;
        if (needUpdateLastIndex)
        {
            CalculateLastSouvenirIndex();
        }

        analyticDict.UpdateParam(name, souvenirList[name]);
        // stat026 only ever rises to a new highest total.
        if (souvenirCount > CStatistic.instance.statisticData["stat026"])
        {
            CStatistic.instance.UpdateStatisticData("stat026", souvenirCount);
        }

        UpdateMission(earnedSouvenir, name);

        return souvenirList[name];
    }

    /// <summary>
    /// Only the Mission5 type is advanced, by the amount actually earned, which is 0 at the cap.
    /// </summary>
    private void UpdateMission(int value, string name)
    {
        if (CMission.instance.activeMission.missionId == "Mission5")
        {
            if (CMission.instance.activeMission.checkValue == name)
            {
                CMission.instance.UpdateMissionTarget(value);
            }
        }
    }

    /// <summary>
    /// Applies every bonus row for this souvenir with a level above oldLevel and at or below the
    /// current level. For example, going from 2 to 5 applies rows at 3 and 5. It returns one less
    /// than DSouvenirBonus's count for the current level, or -1 when no row was crossed.
    /// </summary>
    public int CheckNewSouvenirBonus(string name, int oldLevel)
    {
        CSouvenirBonusValue[] newBonus = DSouvenirBonus.souvenirBonusTable.Where(sb =>
            sb.souvenirId == name &&
            sb.souvenirLevel > oldLevel &&
            sb.souvenirLevel <= souvenirList[name]
            ).ToArray();

        int length = newBonus.Length;
        if (length > 0)
        {
            for (int i = 0; i < length; i++)
            {
                CBonus.instance.UpdateSouvenirBonus(newBonus[i].bonusId, newBonus[i].bonusValue);
            }

            CAchievementProgress ach10 = CAchievement.instance.achievementList["Ach10"];
            int bonusCount = GetSouvenirBonusCount();
            // Ach10 is advanced only by the difference between the total bonus count and its
            // recorded progress.
            if (bonusCount > ach10.progress)
            {
                CAchievement.instance.UpdateAchievement("Ach10", bonusCount - ach10.progress);
            }

            return (DSouvenirBonus.GetBonusCount(name, souvenirList[name]) - 1);
        }

        return -1;
    }

    /// <summary>
    /// True only in state 1 when the prerequisite viewer is owned and lovePoint covers the price.
    /// Tutorial mask 4004 suppresses it.
    /// </summary>
    public bool CheckSouvenirCondition()
    {
        if (checkNewSouvenirState == 0 || checkNewSouvenirState == 2 || CTutorial.instance.GetMaskValueDictionary(4004)) return false;

        if (checkNewSouvenirState == 1) { return (CViewerList.instance.viewerList[checkNewSouvenirViewerPrequisite] > 0 && CGame.instance.lovePoint >= checkNewSouvenirPrice); }

        return false;
    }

    /// <summary>
    /// State 2 keeps CheckSouvenirCondition false until UpdateCheckNewSouvenirPriceAndIndex arms a
    /// new notice.
    /// </summary>
    public void UpdateSouvenirNotifSeen()
    {
        if (CTutorial.instance.GetMaskValueDictionary(4118)) return;
        checkNewSouvenirState = 2;
        CUISouvenir.instance.ScrollToIndex(checkNewSouvenirIndex);
    }

    /// <summary>
    /// Appends master ids missing from a loaded save at level 0 and keeps existing levels.
    /// </summary>
    private void AddNewSouvenirFromMaster()
    {
        List<string> cloneKeys = DSouvenirMaster.souvenirMasterTable.Keys.Select(k => k.id).ToList();
        for (int i = 0; i < cloneKeys.Count; i++)
        {
            if (!souvenirList.ContainsKey(cloneKeys[i]))
            {
                souvenirList.Add(cloneKeys[i], 0);
            }
        }
    }

    /// <summary>
    /// For each owned souvenir, it multiplies its linked viewer's value at that viewer's level by
    /// the souvenir's value at its own level, then sums the products. For example, 3 × 2 + 4 × 1
    /// gives 10.
    /// </summary>
    public double CalculateSouvenirIncome()
    {
        double totalIncome = 0;

        List<KeyValuePair<string, int>> souvenirListClone = souvenirList.Where(v => v.Value > 0).ToList();
        for (int i = 0; i < souvenirListClone.Count; i++)
        {
            string viewerId = DSouvenirMaster.souvenirMasterTable[new CSouvenirMasterKey(souvenirListClone[i].Key)].viewerLink;
            int viewerLevel = CViewerList.instance.viewerList[viewerId];
            totalIncome += DViewer.viewerTable[new CViewerKey(viewerId, viewerLevel)].currValue * DSouvenir.souvenirTable[new CSouvenirKey(
                souvenirListClone[i].Key,
                souvenirListClone[i].Value)
                ].currValue;
        }

        return totalIncome;
    }

    /// <summary>
    /// Candidates are the souvenirs up to the last owned position, or the first one if none are
    /// owned, that can still take addition levels without passing the cap. Empty returns
    /// string.Empty.
    /// </summary>
    public string GetSouvenirForMission(int addition)
    {
        int lastIndex = GetLastSouvenirLastIndex();
        if (lastIndex < 0) lastIndex = 0;
        List<string> rawCandidates = new List<string>();
        string[] keys = souvenirList.Keys.ToArray();
        for (int i = 0; i <= lastIndex; i++)
        {
            rawCandidates.Add(keys[i]);
        }

        var candidate = souvenirList.Where(v => rawCandidates.Contains(v.Key) && v.Value + addition <= DSouvenir.maxSouvenirLevel).Select(v => v.Key).ToArray();
        int length = candidate.Length;
        if (length == 0)
        {
            return string.Empty;
        }

        // The integer Range excludes its max, so one of the last two candidates is picked. With 5
        // candidates it gives index 3 or 4. With 1 it gives -1 or 0, and -1 is clamped to 0.
        int randomMargin = UnityEngine.Random.Range(length - 2, length);
        if (randomMargin < 0) randomMargin = 0;
        return candidate[randomMargin];
    }

    /// <summary>
    /// Uses the viewer list's last index as a souvenir position. If that souvenir is unowned, it
    /// arms state 1 with its linked viewer and level-1 price; otherwise it clears the notice.
    /// </summary>
    public void UpdateCheckNewSouvenirPriceAndIndex()
    {
        checkNewSouvenirIndex = CViewerList.instance.GetLastViewerIndex();
        if (checkNewSouvenirIndex > -1 && checkNewSouvenirIndex < souvenirList.Count && souvenirList.Values.ToArray()[checkNewSouvenirIndex] <= 0)
        {
            string id = souvenirList.Keys.ToArray()[checkNewSouvenirIndex];
            checkNewSouvenirViewerPrequisite = DSouvenirMaster.souvenirMasterTable[new CSouvenirMasterKey(id)].viewerLink;
            checkNewSouvenirPrice = DSouvenir.souvenirTable[new CSouvenirKey(id, 1)].price;
            checkNewSouvenirState = 1;
        }
        else
        {
            checkNewSouvenirState = 0;
        }
    }

    /// <summary>
    /// Scans from the end for the highest position with a level above 0, and yields -1 when nothing
    /// is owned.
    /// </summary>
    private void CalculateLastSouvenirIndex()
    {
        List<int> souvenirValues = souvenirList.Values.ToList();
        souvenirLastIndex = -1;
        for (int i = souvenirValues.Count - 1; i > -1; i--)
        {
            if (souvenirValues[i] > 0)
            {
                souvenirLastIndex = i;
                break;
            }
        }
    }

    public int GetLastSouvenirLastIndex()
    {
        return souvenirLastIndex;
    }

    private void CalculateSouvenirCount()
    {
        souvenirCount = souvenirList.Select(v => v.Value).Sum();
    }

    public int GetSouvenirCount()
    {
        return souvenirCount;
    }

    /// <summary>
    /// Sums DSouvenirBonus's count for each owned souvenir at its current level.
    /// </summary>
    public int GetSouvenirBonusCount()
    {
        int total = 0;

        string[] names = souvenirList.Where(s => s.Value > 0).Select(s => s.Key).ToArray();
        for (int i = 0; i < names.Length; i++)
        {
            total += DSouvenirBonus.GetBonusCount(names[i], souvenirList[names[i]]);
        }

        return total;
    }

    /// <summary>
    /// Clearing after sending means each batch of changed levels is reported once.
    /// </summary>
    public void SendAnalyticData()
    {
        if (analyticDict.Count > 0)
        {
            CAnalytics.instance.SendCustomEvent("Souvenir Tab", analyticDict);
            analyticDict.Clear();
        }
    }

    /// <summary>
    /// Zeroes every level but keeps all ids, then rebuilds both derived counters.
    /// </summary>
    public void ResetForTravel()
    {
        List<string> keys = souvenirList.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            souvenirList[keys[i]] = 0;
        }

        CalculateLastSouvenirIndex();
        CalculateSouvenirCount();
    }

    /// <summary>
    /// Rebuilds the list from the master table with every souvenir at level 0.
    /// </summary>
    public void InitData()
    {
        List<string> cloneKeys = DSouvenirMaster.souvenirMasterTable.Keys.Select(k => k.id).ToList();
        souvenirList.Clear();

        for (int i = 0; i < cloneKeys.Count; i++)
        {
            souvenirList.Add(cloneKeys[i], 0);
        }
    }

    /// <summary>
    /// Does nothing until a load has finished, so a list from before loading cannot overwrite the
    /// file. Any error is swallowed.
    /// </summary>
    public void SaveData()
    {
        if (isPermanentDataLoaded)
        {
            if (!CConst.IsPathLoaded())
            {
                CConst.LoadPath();
            }

            string path = CConst.internalPath + "/" + filename;
            string tmpPath = CConst.internalPath + "/" + "tmp" + filename;
            bool fileExists = File.Exists(path);
            // The first save writes straight to the file. Later saves write a temp file and then
            // File.Replace swaps it in, so a failed write leaves the old file in place.
            string savePath = fileExists ? tmpPath : path;

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                using FileStream stream = File.Create(savePath);

                CSouvenirListDataHandler data = new CSouvenirListDataHandler();
                data.souvenirList = souvenirList;

                formatter.Serialize(stream, data);
                stream.Close();

                if (fileExists)
                {
                    File.Replace(tmpPath, path, null);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// A missing file is thrown as an exception so it takes the same reset path as a corrupt or
    /// rejected file.
    /// </summary>
    public void LoadData()
    {
        if (!CConst.IsPathLoaded())
        {
            CConst.LoadPath();
        }
        string path = CConst.internalPath + "/" + filename;

        try
        {
            if (!File.Exists(path))
            {
                throw new Exception();
            }

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SouvenirDataBinder();
            using FileStream stream = File.Open(path, FileMode.Open);

            CSouvenirListDataHandler data = (CSouvenirListDataHandler)formatter.Deserialize(stream);
            stream.Close();

            souvenirList = data.souvenirList;

            // A count that differs from the master table means the save lacks newer ids, which are
            // then added at level 0.
            if (souvenirList.Count != DSouvenirMaster.souvenirMasterTable.Count)
            {
                AddNewSouvenirFromMaster();
            }
        }
        catch
        {
            InitData();
            // Set before SaveData because SaveData does nothing while the flag is false.
            isPermanentDataLoaded = true;
            SaveData();
        }

        isPermanentDataLoaded = true;
    }

    /// <summary>
    /// Writes one entry per souvenir, e.g. id "abc" at level 3 becomes "souvenirLevel_abc" = "3".
    /// Dictionary.Add throws if data already holds such a key.
    /// </summary>
    public void SaveCloudData(ref Dictionary<string, string> data)
    {
        foreach (KeyValuePair<string, int> item in souvenirList)
        {
            data.Add(string.Format("souvenirLevel_{0}", item.Key), item.Value.ToString());
        }
    }

    /// <summary>
    /// The id is the text after the first underscore, so "souvenirLevel_a_b" gives "a_b". A
    /// non-numeric level makes Convert.ToInt32 throw. Ids missing from data keep their current
    /// level.
    /// </summary>
    public void LoadCloudData(Dictionary<string, string> data)
    {
        string[] keyCollection = data.Keys.Where(s => s.StartsWith("souvenirLevel_")).ToArray();
        int length = keyCollection.Length;
        for (int i = 0; i < length; i++)
        {
            string id = keyCollection[i].Substring(keyCollection[i].IndexOf("_") + 1);
            int level = Convert.ToInt32(data[keyCollection[i]]);

            if (souvenirList.ContainsKey(id))
            {
                souvenirList[id] = level;
            }
            else
            {
                souvenirList.Add(id, level);
            }
        }

        // Clears the notice and the counters before recomputing them from the merged levels.
        souvenirCount = 0;
        souvenirLastIndex = 0;
        checkNewSouvenirIndex = -1;
        checkNewSouvenirViewerPrequisite = string.Empty;
        checkNewSouvenirPrice = 0;
        checkNewSouvenirState = 0;

        CalculateLastSouvenirIndex();
        CalculateSouvenirCount();

    }

}

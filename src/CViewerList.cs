/*
 * Keeps each viewer's level and hype meter, keyed by viewer id, and saves them to a binary file
 * and to cloud key/value data. Awake loads the save and then derives cached values: the last owned
 * index, the owned type count, the level total, and the next viewer's index, price and state.
 * AddViewer, ResetForTravel and LoadCloudData recompute these caches. Positions in viewerList's
 * enumeration are used as indexes into viewerDisplay, viewerHypeDisplay and viewerMasterKeys, so
 * their orders must match. Update raises owned meters on a short tick and shows a viewer's balloon
 * once its meter reaches 100.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;


public class CViewerList : MonoBehaviour, IPermanentData	
{

	#region DATA
	public Dictionary<string, int> viewerList = new Dictionary<string, int>();
	public Dictionary<string, double> viewerHypeMeterList = new Dictionary<string, double>();
	#endregion

	#region INSTANCE
	public static CViewerList instance = null;
	#endregion

	#region VIEWER DISPLAY
	public GameObject[] viewerDisplay;
	private Animator[] viewerAnimator;
	public CViewerHypeDisplay[] viewerHypeDisplay;
	private bool[] viewerAnimatorState;
	#endregion

	#region ANALYTIC
	private List<CViewerMasterKey> viewerMasterKeys = new List<CViewerMasterKey>();
	#endregion

	public CAnalyticDictionary<string, object> analyticDict = new CAnalyticDictionary<string, object>();

	private int viewerLastIndex = -1;
	private int viewerTypeCount;
	private int viewerCount;
	public int checkNewViewerIndex = -1;
	private double checkNewViewerPrice;
	private int checkNewViewerState;

	// 0 is super locked (not unlocked yet)
	// 1 is normal
	// 2 is notif seen 


	private List<string> viewerListNotZero = new List<string>();
	/// <summary>
	/// When true, GetViewerListNotZero rebuilds its cached list of owned ids; it is set wherever
	/// levels change in a way that can add or remove owners.
	/// </summary>
	private bool refreshNotZeroViewer = true;

	/// <summary>
	/// Each tap adds fillRate divided by this to a meter; LoadConst overwrites it from constants.
	/// </summary>
	private int hypeFillRateDivisorPerTap = 15;
	private float _updateHypeMeterInterval = 0.05f;
	private float _currentUpdateHypeTick;

	#region PERMANENT DATA HANDLING
	private bool isPermanentDataLoaded;
	private string filename = "ViewerList.dat";
	#endregion

	#region MONOBEHAVIOUR

	/// <summary>
	/// Only the first instance registers. LoadData must run before the Calculate calls, because
	/// they read viewerList, and the animators are cached here for SetHype.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LoadData();

			LoadViewerMasterKeys();
			GetAnimatorComponent(true);
			CalculateLastViewerIndex();
			CalculateVIewerTypeCount();
			CalculateViewerCount();

			LoadConst();
		}
	}

	private void LoadViewerMasterKeys() {
		var viewerMasterKeysArr = DViewerMaster.viewerMasterTable.Keys.ToArray();
		for (int i = 0; i < viewerMasterKeysArr.Length; i++) {
			viewerMasterKeys.Add(viewerMasterKeysArr[i]);
		}
	}

	private void GetAnimatorComponent(bool forceUpdate = false) {
		if (forceUpdate || viewerAnimator == null) {
			viewerAnimator = new Animator[viewerDisplay.Length];
			viewerAnimatorState = new bool[viewerDisplay.Length];
			for (int i = 0; i < viewerAnimator.Length; i++) {
				viewerAnimator[i] = viewerDisplay[i].GetComponent<Animator>();
				viewerAnimatorState[i] = false;
			}
		}
	}

	/// <summary>
	/// A non-empty name touches only animators whose GameObject has that name; an empty name
	/// touches every active one. viewerAnimatorState keeps the same bool from being sent twice.
	/// </summary>
	public void SetHype(bool hype, string viewerName = "") {
		if (viewerName != string.Empty) {
			for (int i = 0; i < viewerAnimator.Length; i++) {
				if (viewerAnimator[i].gameObject.name == viewerName) {
					if (hype != viewerAnimatorState[i]) {
						viewerAnimator[i].SetBool("hype", hype);
						viewerAnimatorState[i] = hype;
					}
				}
			}
		}
		else {
			for (int i = 0; i < viewerAnimator.Length; i++) {
				if (viewerAnimator[i].gameObject.activeInHierarchy) {
					if (hype != viewerAnimatorState[i]) {
						viewerAnimator[i].SetBool("hype", hype);
						viewerAnimatorState[i] = hype;
					}
				}
			}
		}
	}

	private void LoadConst() {
		if (!DConstant.GetIntValueOf("HYPE_VIEWER_FILL_DIVISOR_PER_TAP", out hypeFillRateDivisorPerTap)) {
			hypeFillRateDivisorPerTap = 15;
		}
	}

	void Start()
	{
		CSouvenirList.instance.UpdateCheckNewSouvenirPriceAndIndex();
		ShowAvailableViewer();
		CGame.instance.CalculateViewerIncomePerSecond();
		CUIViewer.instance.UpdateAllDisplay();
	}

	/// <summary>
	/// Frame time is summed and applied in one batch once it passes 0.05 s, so meter gain still
	/// matches the elapsed time.
	/// </summary>
	void Update() {
		_currentUpdateHypeTick += Time.deltaTime;
		if (_currentUpdateHypeTick > _updateHypeMeterInterval) {
			UpdateHypeViewerMeterByDeltaTime(_currentUpdateHypeTick);
			_currentUpdateHypeTick = 0f;
		}
	}

	#endregion
	/// <summary>
	/// Indexing viewerList throws for an unknown id. The increase is capped at
	/// DViewer.maxViewerLevel: at level 8 with amount 5 and max 10, only 2 is added, and the cached
	/// total grows by 2. A first purchase (level 0 and a positive amount) shows the viewer, raises
	/// the type count and recomputes the next viewer. Achievements receive only the amount above
	/// their stored progress.
	/// </summary>
	public void AddViewer(string name, int amount)
	{

		int viewerOriginalLevel = viewerList[name];
		bool isNewViewer = viewerOriginalLevel == 0 && amount > 0;

		if (isNewViewer)
		{
			refreshNotZeroViewer = true;
			CTalkingCharacter.instance.RegisterConditionTalk(109);
			ShowViewer(name);
		}


		var realAmountAdded = amount;
		
		if (viewerList[name] + amount > DViewer.maxViewerLevel) {
			realAmountAdded = DViewer.maxViewerLevel - viewerList[name];
		}		

		viewerList[name] = viewerList[name] + realAmountAdded;
		viewerCount += realAmountAdded;
		
		if (isNewViewer)
		{
			viewerTypeCount++;
			CalculateLastViewerIndex();
			CSouvenirList.instance.UpdateCheckNewSouvenirPriceAndIndex();
		}

		analyticDict.UpdateParam(name, viewerList[name]);
		var ach = CAchievement.instance.achievementList["Ach08"];
		if (viewerTypeCount > (int)ach.progress){
			CAchievement.instance.UpdateAchievement("Ach08", viewerTypeCount - ach.progress);
		}
		var ach2 = CAchievement.instance.achievementList["Ach09"];
		if (viewerCount > (int)ach2.progress){
			CAchievement.instance.UpdateAchievement("Ach09", viewerCount - ach2.progress);
		}
		if (viewerCount > CStatistic.instance.statisticData["stat025"]){
			CStatistic.instance.UpdateStatisticData("stat025", viewerCount);
		}
		UpdateMission(realAmountAdded, name);
    }

    private void UpdateMission(int value, string name) {
		if (CMission.instance.activeMission.missionId == "Mission2"
			&& CMission.instance.activeMission.checkValue == name)
		{
			CMission.instance.UpdateMissionTarget(value);
		}
	}

	/// <summary>
	/// Returns true only when the next viewer is in state 1, tutorial mask 4003 is not set and
	/// lovePoint covers that viewer's level-1 price.
	/// </summary>
	public bool CheckViewerCondition() {
		if (checkNewViewerState == 0 || checkNewViewerState == 2 || CTutorial.instance.GetMaskValueDictionary(4003))
			return false;

		if (checkNewViewerState == 1) {
			if (CGame.instance.lovePoint >= checkNewViewerPrice)
				return true;
			else
				return false;
		}

		return false;
	}

	/// <summary>
	/// State 2 stops CheckViewerCondition from returning true until CalculateLastViewerIndex sets
	/// the state again.
	/// </summary>
	public void UpdateViewerNotifSeen() {
		//BOOL EXCLUDE TUTORIAL FOR VIEWER CERTIFICATE NOTIF
		if (CTutorial.instance.GetMaskValueDictionary(4121))
			return;

		checkNewViewerState = 2;
		CUIViewer.instance.ScrollToIndex(checkNewViewerIndex);
    }

    /// <summary>
    /// Gives each master id missing from a loaded save level 0; existing levels keep their values.
    /// </summary>
    private void AddNewViewerFromMaster() {
		var totalViewer = DViewerMaster.viewerMasterTable.Keys.Select(k => k.id).ToList();
		for (int i = 0; i < totalViewer.Count; i++) {
			if (!viewerList.ContainsKey(totalViewer[i])) {
				viewerList.Add(totalViewer[i], 0);
			}
		}
	}

	private void AddNewViewerHypeMeterFromMaster() {
		var totalViewer = DViewerMaster.viewerMasterTable.Keys.Select(k => k.id).ToList();
		for (int i = 0; i < totalViewer.Count; i++) {
			if (!viewerHypeMeterList.ContainsKey(totalViewer[i])) {
				viewerHypeMeterList.Add(totalViewer[i], 0f);
			}
		}
	}

	/// <summary>
	/// Returns the id's position in viewerList's enumeration, or -1 when it is absent; callers use
	/// the result directly as an array index.
	/// </summary>
	public int FindIndexByName(string name)
	{
		var counter = 0;
		foreach (var viewer in viewerList)
		{
			if (viewer.Key == name)
			{
				return counter;
			}
			counter += 1;
		}
		return -1;
	}

	/// <summary>
	/// Always returns the same list instance, so callers see its contents change on the next
	/// rebuild.
	/// </summary>
	public List<string> GetViewerListNotZero()
	{
		if (refreshNotZeroViewer)
		{
			viewerListNotZero.Clear();
			foreach (var viewer in viewerList)
			{
				if (viewer.Value > 0)
				{
					viewerListNotZero.Add(viewer.Key);
				}
			}
			refreshNotZeroViewer = false;
		}
		return viewerListNotZero;
	}

	private void ShowViewer(string name) {
		var index = FindIndexByName(name);
		viewerDisplay[index].SetActive(true);

        if (CSuperstar.instance.InSuperstar()) {
            SetHype(true, name);
        }
	}

	private void ShowAvailableViewer()
	{
		if (refreshNotZeroViewer)
		{
			GetViewerListNotZero();
		}

		int listLength = viewerListNotZero.Count;
		for (int i = 0; i < listLength; i++)
		{
			ShowViewer(viewerListNotZero[i]);
		}

        if (CSuperstar.instance.InSuperstar()) {
            SetHype(true);
        }
    }

	/// <summary>
	/// Returns one of the last two candidates at random. Five candidates give Random.Range(3, 5),
	/// so index 3 or 4; one candidate gives Range(-1, 1), and -1 is raised to 0. Returns an empty
	/// string when no level can take the addition.
	/// </summary>
	public string GetViewerForMission(int addition)
	{
		//get a viewer up to the last owned viewer index whose level can still take the addition
		var viewerIndex = GetLastViewerIndex();
		if (viewerIndex < 0){
			viewerIndex = 0;
		}

		List<string> rawCandidates = new List<string>();
		var viewerArr = viewerList.Keys.ToArray();
		for (int i = 0; i <= viewerIndex; i++) {
			rawCandidates.Add(viewerArr[i]);
		}

		var candidates = viewerList.Where(v => (rawCandidates.Contains(v.Key)) && (v.Value + addition <= DViewer.maxViewerLevel)).Select(v => v.Key).ToArray();

		int size = candidates.Length;
		if (size == 0){
			return string.Empty;
		}

		int selectedIndex = Random.Range(size - 2, size);
		if (selectedIndex < 0){
			selectedIndex = 0;
		}

		return candidates[selectedIndex];
	}

	/// <summary>
	/// Scans from the end for the highest position with a level above 0; the next viewer is the one
	/// after it, or index 0 when none is owned. Example: levels [3, 1, 0, 0] give last index 1 and
	/// next index 2. The next viewer's level-1 price is cached with state 1, which also replaces a
	/// seen state 2. When no position is left, the state becomes 0.
	/// </summary>
	private void CalculateLastViewerIndex() {

		var valueList = viewerList.Values.ToList();

		viewerLastIndex = -1;
		var isFound = false;
		for (int i = valueList.Count - 1; i > -1; i--) {
			if (valueList[i] > 0) {
				viewerLastIndex = i;
				isFound = true;
				break;
			}
		}
		if (!isFound) {
			if (valueList[0] == 0) {
				checkNewViewerIndex = 0;
			} else {
				checkNewViewerIndex = 1;
			}
		}
		else {
			checkNewViewerIndex = viewerLastIndex + 1;
		}

		if (checkNewViewerIndex < viewerList.Count) {
			string viewerId = viewerList.Keys.ToArray()[checkNewViewerIndex];
			checkNewViewerPrice = DViewer.viewerTable[new CViewerKey(viewerId, 1)].price;
			checkNewViewerState = 1;
		}
		else {
			checkNewViewerState = 0;
		}
	}

	public int GetLastViewerIndex() {
		return viewerLastIndex;
	}

	/// <summary>
	/// Reuses the owned-id cache and rebuilds it first when it is flagged.
	/// </summary>
	private void CalculateVIewerTypeCount()
	{
		if (refreshNotZeroViewer)
		{
			GetViewerListNotZero();
		}
		viewerTypeCount = viewerListNotZero.Count;
	}

	public int GetViewerTypeCount()
	{
		return viewerTypeCount;
	}

	private void CalculateViewerCount()
	{
		viewerCount = viewerList.Select(v => v.Value).Sum();
	}

	public int GetViewerCount() {
      	return viewerCount;
	}

	public void SendAnalyticData()
	{
		if (analyticDict.Count > 0)
		{
			CAnalytics.instance.SendCustomEvent("Viewer Tab", analyticDict);
			analyticDict.Clear();
		}
	}

    /// <summary>
    /// Walks the first viewerTypeCount master keys, using the same index for the balloon and the UI
    /// meter. Each owned meter grows by fillRate times seconds and is clamped at 100, where its
    /// balloon is shown. Example: fillRate 20 over 0.06 s adds 1.2.
    /// </summary>
    public void UpdateHypeViewerMeterByDeltaTime(float deltaTime) {
        var isViewerBotVisible = CUIViewer.instance.GetViewerBotVisibleState();
        for (int i = 0; i < viewerTypeCount; i++) {
            var data = DViewerMaster.viewerMasterTable[viewerMasterKeys[i]];
            var viewerId = viewerMasterKeys[i].id;

            if (viewerList[viewerId] > 0) {
                viewerHypeMeterList[viewerId] += data.fillRate * deltaTime;

                if (viewerHypeMeterList[viewerId] >= 100) {
                    if (!viewerHypeDisplay[i].IsShown)
                        viewerHypeDisplay[i].ShowHypeDisplay();

                    viewerHypeMeterList[viewerId] = 100;
                }

                if (isViewerBotVisible) {
                    CUIViewer.instance.UpdateHypeMeterByIndex(i, viewerHypeMeterList[viewerId]);
                }
            }
        }
    }

	/// <summary>
	/// Works like the time-based walk, but the gain is fillRate × tapCount / divisor: fillRate 30
	/// with 5 taps and divisor 15 adds 10. The UI is refreshed for every walked index, owned or
	/// not.
	/// </summary>
	public void UpdateHypeViewerMeterByTap(int tapCount) {
		var isViewerBotVisible = CUIViewer.instance.GetViewerBotVisibleState();
		for (int i = 0; i < viewerTypeCount; i++) {
			var data = DViewerMaster.viewerMasterTable[viewerMasterKeys[i]];
			var viewerId = viewerMasterKeys[i].id;

			if (viewerList[viewerId] > 0) {
				viewerHypeMeterList[viewerId] += data.fillRate * tapCount / hypeFillRateDivisorPerTap;

				if (viewerHypeMeterList[viewerId] >= 100) {
					if (!viewerHypeDisplay[i].IsShown)
						viewerHypeDisplay[i].ShowHypeDisplay();

					viewerHypeMeterList[viewerId] = 100;
				}
			}

			if (isViewerBotVisible) {
				CUIViewer.instance.UpdateHypeMeterByIndex(i, viewerHypeMeterList[viewerId]);
			}
		}
	}

	/// <summary>
	/// Called by a balloon after its reward is collected; the index selects the master key at the
	/// same position.
	/// </summary>
	public void ResetHypeViewer(int index) {
		var viewerKey = viewerMasterKeys[index].id;
		viewerHypeMeterList[viewerKey] = 0;
		CUIViewer.instance.UpdateHypeMeterByIndex(index, viewerHypeMeterList[viewerKey]);
	}

	/// <summary>
	/// Sets every viewer to level 0 with an empty meter, turns off hype animations and hides each
	/// display. The cached counts and the next viewer are then recomputed.
	/// </summary>
	public void ResetForTravel()
	{
		viewerListNotZero.Clear();
		refreshNotZeroViewer = true;

		var viewerKeys = viewerList.Keys.ToList();
        SetHype(false);

        for (int i = 0; i < viewerKeys.Count; i++)
		{
			viewerList[viewerKeys[i]] = 0;
			viewerHypeMeterList[viewerKeys[i]] = 0f;

			var index = FindIndexByName(viewerKeys[i]);
			viewerDisplay[index].SetActive(false);
		}
		CalculateLastViewerIndex();
		CalculateVIewerTypeCount();
		CalculateViewerCount();
	}
    #region PERMANENT DATA HANDLING

    /// <summary>
    /// Serialized shape of the save file. OptionalField lets saves written without the meter field
    /// still deserialize; that field then comes back null, which LoadData replaces.
    /// </summary>
    [System.Serializable]
    class CViewerListDataHandler {
        public Dictionary<string, int> viewerList = new Dictionary<string, int>();

        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public Dictionary<string, double> viewerHypeMeterList = new Dictionary<string, double>();
    }

    public void InitData() {
		List<string> totalViewer = DViewerMaster.viewerMasterTable.Keys.Select(k => k.id).ToList();
		viewerList.Clear();
		for (int i = 0; i < totalViewer.Count; i++) {
			viewerList.Add(totalViewer[i], 0);
			viewerHypeMeterList.Add(totalViewer[i], 0f);
		}
    }

	/// <summary>
	/// Returns early until LoadData has finished, so nothing is written before a save has been read
	/// or created. When a file already exists, the data goes to a tmp-prefixed file first and
	/// File.Replace swaps it in, keeping the old save if the write fails. Every exception is
	/// swallowed.
	/// </summary>
	public void SaveData() {
		if (!isPermanentDataLoaded)
			return;

		if (!CConst.IsPathLoaded()) {
			CConst.LoadPath();
		}
		var path = CConst.internalPath + "/" + filename;
		var tmpPath = CConst.internalPath + "/tmp" + filename;

		bool hadOldFile = File.Exists(path);
		var destinationPath = hadOldFile ? tmpPath : path;

		try {
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using FileStream file = File.Create(destinationPath);
			CViewerListDataHandler data = new CViewerListDataHandler();
			data.viewerList = viewerList;
			data.viewerHypeMeterList = viewerHypeMeterList;

			bf.Serialize(file, data);
			// The stream has to be closed here because the using declaration would only dispose it
			// at the end of the block, after File.Replace needs the file.
			file.Close();

			if (hadOldFile) {
				File.Replace(tmpPath, path, null);
			}
		}
		catch { }
	}

	/// <summary>
	/// A missing file is thrown as an exception so the same catch handles it and any read failure.
	/// That catch builds defaults and saves them at once, setting the loaded flag first because
	/// SaveData otherwise returns early. After a good read, master ids missing from the save are
	/// added.
	/// </summary>
	public void LoadData() {
		if (!CConst.IsPathLoaded()) {
			CConst.LoadPath();
		}

		string path = CConst.internalPath + "/" + filename;

		try
		{
			if (!File.Exists(path))
				throw new System.Exception();

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using FileStream file = File.Open(path, FileMode.Open);
			CViewerListDataHandler data = (CViewerListDataHandler)bf.Deserialize(file);
			file.Close();

			viewerList = data.viewerList;
			viewerHypeMeterList = data.viewerHypeMeterList;
			if (viewerHypeMeterList == null)
				viewerHypeMeterList = new Dictionary<string, double>();

			if (viewerList.Count != DViewerMaster.viewerMasterTable.Count) {
				AddNewViewerFromMaster();
			}

			if (viewerHypeMeterList.Count != DViewerMaster.viewerMasterTable.Count) {
				AddNewViewerHypeMeterFromMaster();
			}
		}
		catch
		{
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	/// <summary>
	/// Writes one viewerLevel_&lt;id&gt; entry per viewer; Dictionary.Add throws if a key is
	/// already present. Hype meters are not included.
	/// </summary>
	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		foreach (var item in viewerList)
		{
			data.Add(string.Format("viewerLevel_{0}", item.Key), item.Value.ToString());
		}
    }

    /// <summary>
    /// Ids not yet in viewerList are added rather than skipped, and a non-numeric value makes
    /// Convert.ToInt32 throw. The caches are zeroed and then recomputed; displays and meters are
    /// left unchanged.
    /// </summary>
    public void LoadCloudData(Dictionary<string, string> data)
    {
        string[] keys = data.Keys.Where(s => s.StartsWith("viewerLevel_")).ToArray();
        int length = keys.Length;

        for (int i = 0; i < length; i++)
        {
            // Substring(12) removes the 12-character viewerLevel_ prefix.
            string name = keys[i].Substring(12);
            int value = System.Convert.ToInt32(data[keys[i]]);
            if (viewerList.ContainsKey(name))
            {

                viewerList[name] = value;
            }
            else
            {
                viewerList.Add(name, value);
            }
        }
        viewerLastIndex = -1;
        viewerTypeCount = 0;
        viewerCount = 0;
        checkNewViewerIndex = -1;
        checkNewViewerPrice = 0;
        checkNewViewerState = 0;

        viewerListNotZero.Clear();
        refreshNotZeroViewer = true;
        
        CalculateLastViewerIndex();
        CalculateVIewerTypeCount();
        CalculateViewerCount();
    }
	#endregion
}

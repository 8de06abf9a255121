/*
 * Holds the player's love points, gems, current location and total play time, and earns love
 * points two ways: taps on the stage collider, which may be critical, and a repeating income tick
 * from viewers, souvenirs and the tap-auto bonus. Each rate is built on demand from table values
 * multiplied by CBonus raises, CSuperstar raises and clamped decreases, so a bonus change applies
 * to the next tap or tick. Viewer and souvenir base incomes are cached and need recalculating when
 * they change. Data is saved to a binary file through a tmp copy and to the cloud dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CGame : MonoBehaviour, IPermanentData
{
	public static CGame instance = null;

	public double lovePoint;
	public int gem;
	public string currentLocation = string.Empty;
	public TimeSpan fullTimeSpan;
	public TimeSpan sessionTimeSpan;

	public CLovePooler lovePoolerScript;
	public Collider2D stageCollider;

	private double viewerIncomePerSecond;
	private double souvenirIncomePerSecond;
	private float lastPlayTimeTick;
	private float baseCriticalChance;
	private float baseCriticalMultiplier;
	private float incomeInterval = 1f;

	private bool isPermanentDataLoaded;
	private string filename = "Game.dat";

	[Serializable]
	class CGameDataHandler
	{
		public double lovePoint;
		public int gem;
		public string currentLocation;
		public double fullTimeSeconds;
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			// Set before LoadData because a failed load saves at once, and SaveData reads this
			// through UpdatePlayTime.
			lastPlayTimeTick = Time.realtimeSinceStartup;
			LoadData();
			LoadConst();
			CLocalization.instance.ResetLocalizeContentGroups();
		}
	}

	void LoadConst()
	{
		// Table values override the built-in 0.05 chance and 5× multiplier.
		if (!DConstant.GetFloatValueOf("CRITICAL_CHANCE", out baseCriticalChance)) baseCriticalChance = 0.05f;
		if (!DConstant.GetFloatValueOf("CRITICAL_MULTIPLIER", out baseCriticalMultiplier)) baseCriticalMultiplier = 5f;
	}

	void Start()
	{
		CalculateViewerIncomePerSecond();
		// The first tick comes one interval after start, with the viewer income already computed.
		InvokeRepeating("AddIncome", incomeInterval, incomeInterval);
	}

	void Update()
	{
		CheckCheater();
		// The cheat check runs every frame; taps are ignored while any menu is stacked and for
		// touches over UI.
		if (Input.touchCount == 0 || CUIMenu.instance.GetStackCount() > 0)
			return;

		Touch[] fingers = Input.touches;
		for (int i = 0; i < fingers.Length; i++)
		{
			// Only a touch that begins this frame counts, and each such finger taps separately.
			if (fingers[i].phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(fingers[i].fingerId))
			{
				Vector3 worldPoint = Camera.main.ScreenToWorldPoint(fingers[i].position);
				if (stageCollider == Physics2D.OverlapPoint(worldPoint))
				{
					TapStage(worldPoint);
				}
			}
		}
	}

	// The love bottle and the wheel check the device clock against their saved dates; a clock set back shows the warning.
	void CheckCheater()
	{
		if (CLoveBottle.instance.doneCheckCheater && CLoveBottle.instance.isCheat)
		{
			CLoveBottle.instance.doneCheckCheater = false;
			ShowCheatPopup(CLoveBottle.instance.lastClaimLoveBottle);
		}
		if (CWheelSpin.instance.doneCheckCheater && CWheelSpin.instance.isCheat)
		{
			CWheelSpin.instance.doneCheckCheater = false;
			ShowCheatPopup(CWheelSpin.instance.GetLastFreeSpinDate());
		}
	}

	void ShowCheatPopup(DateTime lastDate)
	{
		if (CUIMenu.instance.GetTopMostPopup() == "Cheat")
			return;
		CUIMenu.instance.uiCheatScript.InitializePopup(lastDate);
		CUIMenu.instance.AddStack("Cheat");
		CUIMenu.instance.ProcessingStackMenu();
	}

	void TapStage(Vector3 worldPoint)
	{
		double value;
		// Random.value lies in [0, 1], so a chance of 0.15 crits about 15 in 100 taps and a chance
		// above 1 always crits.
		if (UnityEngine.Random.value < GetCriticalChance())
		{
			value = GetTapCritical();
			lovePoolerScript.GetCriticalLove(CConverter.ToFormatString(value, 2), worldPoint);
		}
		else
		{
			value = GetTap();
			lovePoolerScript.GetNormalLove(CConverter.ToFormatString(value, 2), worldPoint);
		}

		lovePoint += value;
		CStatistic.instance.AddStatisticData("stat022", value);
		CAchievement.instance.UpdateAchievement("Ach02", value);
		CSuperstar.instance.AddTapCount(1);
		CViewerList.instance.UpdateHypeViewerMeterByTap(1);
		if (CMission.instance.activeMission.missionId == "Mission4")
		{
			CMission.instance.UpdateMissionTarget(1);
		}
	}

	void AddIncome()
	{
		UpdatePlayTime();

		// income = (total rate + tap × tap-auto raise) × interval: a rate of 10, a tap of 4 and a
		// tap-auto raise of 0.5 give 12 per second.
		double income = (GetTotalRate() + GetTap() * CBonus.instance.GetTotalBonusByBonusType("tap-auto")) * incomeInterval;
		// With no income nothing is credited, recorded or animated.
		if (income <= 0d)
			return;

		lovePoint += income;
		CStatistic.instance.AddStatisticData("stat022", income);
		CAchievement.instance.UpdateAchievement("Ach02", income);

		List<string> viewers = CViewerList.instance.GetViewerListNotZero();
		for (int i = 0; i < viewers.Count; i++)
		{
			// One love effect per viewer in the nonzero list, at that viewer's display position.
			int index = CViewerList.instance.FindIndexByName(viewers[i]);
			lovePoolerScript.GetViewerLove(CViewerList.instance.viewerDisplay[index].transform.position);
		}
		CUITop.instance.StartUpdateLovePoint();
	}

	/// <summary>
	/// Credits and animates the value without the statistic and achievement updates of a tap.
	/// </summary>
	public void GetCustomLoveFromPooler(Vector3 position, double value, bool isGolden = false)
	{
		lovePoint += value;
		if (isGolden)
			lovePoolerScript.GetCriticalLove(CConverter.ToFormatString(value, 2), position);
		else
			lovePoolerScript.GetNormalLove(CConverter.ToFormatString(value, 2), position);
	}

	public void UpdateGemValue(int value)
	{
		gem += value;
		CUITop.instance.UpdateGemDisplay();
	}

	#region RATES
	double GetBaseTap()
	{
		return DPlayer.playerTable[new CPlayerKey(CPlayer.instance.level)].tapValue;
	}

	/* Superstar bonuses grow with the bonuses of their kind */
	public double GetSuperstarTapBonusRate()
	{
		return 1d + CBonus.instance.GetTotalBonusByBonusType("tap");
	}

	public double GetSuperstarViewerBonusRate()
	{
		return 1d + CBonus.instance.GetTotalBonusByBonusType("viewer");
	}

	public double GetSuperstarCritMultBonusRate()
	{
		return 1d + CBonus.instance.GetTotalBonusByBonusType("crit-mult");
	}

	public double GetTapBonusRate()
	{
		// Tap raise times superstar tap raise: with 0.5 and 0.2 this is 1.5 × 1.2 = 1.8.
		return GetSuperstarTapBonusRate() * (1d + CSuperstar.instance.GetTapBonus());
	}

	public double GetTapDecreaseRate()
	{
		// Clamped so a decrease of 1 or more makes taps worth 0, never negative.
		return Math.Max(0d, 1d - CBonus.instance.GetTotalDecreaseByBonusType("tap"));
	}

	public double GetTap()
	{
		// A base of 10 with a rate of 1.8 and a decrease of 0.25 gives 10 × 1.8 × 0.75 = 13.5.
		return GetBaseTap() * GetTapBonusRate() * GetTapDecreaseRate();
	}

	public double GetCriticalChance()
	{
		// Raises add to the base chance rather than multiply it.
		return baseCriticalChance + CBonus.instance.GetTotalBonusByBonusType("crit-chance");
	}

	public double GetCriticalMultiplier()
	{
		return baseCriticalMultiplier * GetSuperstarCritMultBonusRate() * (1d + CSuperstar.instance.GetCritMultBonus());
	}

	public double GetTapCritical()
	{
		return GetTap() * GetCriticalMultiplier();
	}

	public double GetTapCriticalWithoutSuperstar()
	{
		// The same critical tap with both CSuperstar factors left out.
		return GetBaseTap() * GetSuperstarTapBonusRate() * GetTapDecreaseRate() * baseCriticalMultiplier * GetSuperstarCritMultBonusRate();
	}

	public double GetViewerBonusRate()
	{
		return GetSuperstarViewerBonusRate() * (1d + CSuperstar.instance.GetViewerBonus())
			* Math.Max(0d, 1d - CBonus.instance.GetTotalDecreaseByBonusType("viewer"));
	}

	public double GetSouvenirBonusRate()
	{
		return (1d + CBonus.instance.GetTotalBonusByBonusType("souvenir"))
			* Math.Max(0d, 1d - CBonus.instance.GetTotalDecreaseByBonusType("souvenir"));
	}

	public void CalculateViewerIncomePerSecond()
	{
		// Sums the unmodified per-second values of viewer entries with a value above 0; bonuses
		// are applied later in GetTotalRate.
		viewerIncomePerSecond = 0d;
		foreach (var viewer in CViewerList.instance.viewerList)
		{
			if (viewer.Value > 0)
				viewerIncomePerSecond += DViewer.viewerTable[new CViewerKey(viewer.Key, viewer.Value)].currValue;
		}
		souvenirIncomePerSecond = CSouvenirList.instance.CalculateSouvenirIncome();
	}

	public double GetTotalRate()
	{
		// Bonuses are applied on every call, so only the base incomes need recalculating: viewer
		// income 20 at rate 1.5 plus souvenir income 10 at rate 1.2 gives 42.
		return viewerIncomePerSecond * GetViewerBonusRate() + souvenirIncomePerSecond * GetSouvenirBonusRate();
	}
	#endregion

	public void UpdatePlayTime()
	{
		float now = Time.realtimeSinceStartup;
		// The full time grows by the time since the last call, while the session length is simply
		// the time since the app started.
		fullTimeSpan += TimeSpan.FromSeconds(now - lastPlayTimeTick);
		sessionTimeSpan = TimeSpan.FromSeconds(now);
		lastPlayTimeTick = now;
	}

	public void LoadScene(string sceneName)
	{
		CPermanentStorage.instance.SaveData();
		SceneManager.LoadScene(sceneName);
	}

	#region PERMANENT DATA HANDLING
	public void InitData()
	{
		lovePoint = 0d;
		gem = 0;
		fullTimeSpan = TimeSpan.Zero;
		// Picks the location with the lowest order, keeping the first found on a tie; an empty
		// table leaves currentLocation as it was.
		int firstOrder = int.MaxValue;
		foreach (var location in DLocation.locationTable)
		{
			if (location.Value.order < firstOrder)
			{
				firstOrder = location.Value.order;
				currentLocation = location.Key.id;
			}
		}
	}

	public void SaveData()
	{
		if (!isPermanentDataLoaded)
			return;

		if (!CConst.IsPathLoaded()) CConst.LoadPath();
		string path = CConst.internalPath + "/" + filename;
		string tmpPath = CConst.internalPath + "/tmp" + filename;
		bool hadOldFile = File.Exists(path);

		// Brings the play time up to date so the saved total includes this session.
		UpdatePlayTime();
		try
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using FileStream file = File.Create(hadOldFile ? tmpPath : path);
			CGameDataHandler data = new CGameDataHandler();
			data.lovePoint = lovePoint;
			data.gem = gem;
			data.currentLocation = currentLocation;
			data.fullTimeSeconds = fullTimeSpan.TotalSeconds;
			bf.Serialize(file, data);
			// Closed before File.Replace, since the using declaration would hold the file until
			// the end of the try block.
			file.Close();

			if (hadOldFile)
				File.Replace(tmpPath, path, null);
		}
		catch { }
	}

	public void LoadData()
	{
		if (!CConst.IsPathLoaded()) CConst.LoadPath();
		string path = CConst.internalPath + "/" + filename;

		try
		{
			// A missing file is handled like a broken one: defaults are set and saved at once.
			if (!File.Exists(path))
				throw new Exception();

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using FileStream file = File.Open(path, FileMode.Open);
			CGameDataHandler data = (CGameDataHandler)bf.Deserialize(file);
			file.Close();

			lovePoint = data.lovePoint;
			gem = data.gem;
			currentLocation = data.currentLocation;
			fullTimeSpan = TimeSpan.FromSeconds(data.fullTimeSeconds);
		}
		catch
		{
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		// "R" keeps the doubles exact through the string round trip.
		data.Add("lovePoint", lovePoint.ToString("R"));
		data.Add("gem", gem.ToString());
		data.Add("currentLocation", currentLocation);
		data.Add("fullTimeSeconds", fullTimeSpan.TotalSeconds.ToString("R"));
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		// Every key must be present, since the indexer throws on a missing one.
		lovePoint = System.Convert.ToDouble(data["lovePoint"]);
		gem = System.Convert.ToInt32(data["gem"]);
		currentLocation = data["currentLocation"];
		fullTimeSpan = TimeSpan.FromSeconds(System.Convert.ToDouble(data["fullTimeSeconds"]));
	}
	#endregion
}

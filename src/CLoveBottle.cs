/*
 * Runs the love bottle. While the game is active the bottle fills from 0 to 100 percent over
 * onlineMaxDuration seconds and can then be collected for the online capacity. Time spent paused
 * or closed turns into an offline earning, which is computed on resume and collected separately.
 * Pausing records the offline start time and schedules a local notification; resuming cancels the
 * notification and computes the earning, granting nothing when the clock is earlier than the last
 * offline claim. The two dates are kept in a binary file written through a temporary copy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CLoveBottle : MonoBehaviour, IPermanentData
{
	public static CLoveBottle instance = null;
	/// <summary>
	/// A fixed id, so the scheduled reminder can be cancelled and replaced.
	/// </summary>
	private const int OFFLINE_EARNING_NOTIF_ID = 1001;
	public float fillPercentage;
	/// <summary>
	/// UTC time when offline counting starts; MinValue means there is no offline period to
	/// evaluate.
	/// </summary>
	public DateTime offlineCalculationDate = DateTime.MinValue;
	/// <summary>
	/// UTC time of the last offline claim; a current time earlier than this is treated as the clock
	/// having been set back.
	/// </summary>
	public DateTime lastClaimLoveBottle = DateTime.MinValue;
	bool fullSoundPlayed;
	public double offlineEarningValue;
	public double offlineSeconds;	
	public bool hasOfflineEarning;
	
	private int onlineMaxDuration;
	private double onlineMaxMult;
	private int offlineMinDuration;
	private int offlineMaxDuration;
	private double offlineMaxMult;
	
	public CUILoveBottle uiLoveBottleScript;
	
	/// <summary>
	/// Set false on resume and true once CalculateOfflineEarning has settled, so other code can
	/// wait for the check.
	/// </summary>
	public bool doneCheckCheater;
	public bool isCheat;
	
	/// <summary>
	/// Collections made since the last pause or quit; they are reported to analytics at that point
	/// and then reset.
	/// </summary>
	private int collectLoveBottleCount;
	private int loveBottleNotifId;
	private int loveBottleNotifUnlimitId;
	private float talkingIdleLoveBottleDelay = 10.0f;
	/// <summary>
	/// Countdown that triggers talk 103 each time it drops below zero while the bottle is
	/// collectable.
	/// </summary>
	private float currentTalkingIdleLoveBottleDelay = 10.0f;
	
	/// <summary>
	/// Guards SaveData so nothing is written before LoadData has filled the fields.
	/// </summary>
	private bool isPermanentDataLoaded;

	void Awake () 
	{
		if (instance == null)
		{
			instance = this;
			
			// The saved dates load first. Each tunable below keeps its listed default when the
			// DConstant lookup fails.
			LoadData();
			if (!DConstant.GetIntValueOf("LOVEBOTTLE_ON_DURATION", out onlineMaxDuration)) onlineMaxDuration = 15;
			if (!DConstant.GetDoubleValueOf("LOVEBOTTLE_ON_MAXMULT", out onlineMaxMult)) onlineMaxMult = 10.0;
			if (!DConstant.GetIntValueOf("LOVEBOTTLE_OFF_DURATION", out offlineMaxDuration)) offlineMaxDuration = 30 * 60;
			if (!DConstant.GetDoubleValueOf("LOVEBOTTLE_OFF_MAXMULT", out offlineMaxMult)) offlineMaxMult = 120.0;
			if (!DConstant.GetIntValueOf("LOVEBOTTLE_OFF_MINDURATION", out offlineMinDuration)) offlineMinDuration = 60;
			if (!DConstant.GetIntValueOf("LOVEBOTTLE_NOTIF", out loveBottleNotifId)) loveBottleNotifId = 800000002;
			if (!DConstant.GetIntValueOf("LOVEBOTTLE_NOTIF_UNLIMIT", out loveBottleNotifUnlimitId)) loveBottleNotifUnlimitId = 800000001;
			
			
		}
        
	}
	
	void Start()
	{
		collectLoveBottleCount = 0;
		// CalculateOfflineEarning refreshes the bar itself except when no offline start time
		// exists, so only that case updates it here.
		if (!CalculateOfflineEarning())
		{
			uiLoveBottleScript.UpdateBarSize();
		}
		
		var talkingCharaVal = DTalkingChara.talkingCharaTable[103];
		// The delay comes from the parameter of talking-character row 103; text that is not a
		// float falls back to 10 s.
		if (!float.TryParse(talkingCharaVal.parameter, out talkingIdleLoveBottleDelay))
		{
			talkingIdleLoveBottleDelay = 10.0f;
		}
		currentTalkingIdleLoveBottleDelay = talkingIdleLoveBottleDelay;
	}
	
	void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			// On resume the reminder is dropped and the earning recomputed; doneCheckCheater stays
			// false until that check sets it.
			doneCheckCheater = false;
			UnregisterOfflineEarningNotif();
			CalculateOfflineEarning();
		}
		else
		{
			if (collectLoveBottleCount > 0)
			{
				// Send analytic data for collect love bottle
				CAnalytics.instance.SendCustomEvent("Collect Love Bottle",
					new Dictionary<string, object>{
						{"collectCount", collectLoveBottleCount}
					});
				collectLoveBottleCount = 0;
			}
            
			// A pending earning keeps its original start time, so pausing again neither resets it
			// nor stacks a second one.
			if (!hasOfflineEarning)
			{
				offlineCalculationDate = DateTime.UtcNow;
			}
			RegisterOfflineEarningNotif();
		}
	}
	
	void OnApplicationQuit()
	{
		if (collectLoveBottleCount > 0)
		{
			// Send analytic data for collect love bottle
			CAnalytics.instance.SendCustomEvent("Collect Love Bottle",
				new Dictionary<string, object>{
					{"collectCount", collectLoveBottleCount}
				});
			collectLoveBottleCount = 0;
		}
		
		RegisterOfflineEarningNotif();
	}
	
	void UnregisterOfflineEarningNotif()
	{
		LocalNotification.CancelNotification(OFFLINE_EARNING_NOTIF_ID);
	}
	
	void RegisterOfflineEarningNotif()
	{
		bool notifCheck = true;
		// Reminders are on unless NotifCheck is stored as something other than 1.
		if (PlayerPrefs.HasKey("NotifCheck"))
		{
			notifCheck = (PlayerPrefs.GetInt("NotifCheck") == 1) ? true : false;
		}
		
		if (notifCheck)
		{
			string notifText = string.Empty;
			// Owning perks09 selects a different message id.
			if (CBonus.instance.perkBonusList["perks09"] > 0)
			{
				notifText = CLocalization.instance.GetStringWithID(loveBottleNotifId);
			}
			else
			{
				notifText = CLocalization.instance.GetStringWithID(loveBottleNotifUnlimitId);
			}
			
			// [Amount] shows the capped offline capacity even with the perk, because
			// checkMagicBottle is passed as false.
			notifText = notifText.Replace("[Amount]", CConverter.ToFormatString(GetLoveBottleMaxOfflineCapacity(false), 2, false));
			
			// Cancels any earlier reminder so only one stays scheduled.
			UnregisterOfflineEarningNotif();
			
			int totalOfflineDuration = offlineMaxDuration;
			// If the last claim lies in the future, the remaining gap is added; for example, 120 s
			// ahead with the default 1800 s gives 1920 s.
			if (DateTime.UtcNow < lastClaimLoveBottle)
			{
				totalOfflineDuration = (int)(lastClaimLoveBottle - DateTime.UtcNow).TotalSeconds;
				totalOfflineDuration += offlineMaxDuration;
			}
			
			LocalNotification.SendNotification(OFFLINE_EARNING_NOTIF_ID, totalOfflineDuration,
				"Bunbu Dance Tour", notifText, new Color32(128, 128, 128, 1), true, false, true, "notify_icon_big",
				LocalNotification.NotificationExecuteMode.Exact);
		}
	}
	
	public double GetLoveBottleAdditionalCapacity(double baseValue = 1.0f)
	{
		// Starts from baseValue (1 by default) and adds the svnBonus4 souvenir bonus, giving the
		// capacity multiplier.
		return (baseValue + CBonus.instance.souvenirBonusList["svnBonus4"]);
	}
	
	// max capacity when collect love bottle
	public double GetLoveBottleMaxCapacity()
	{
		// Online capacity is total rate times onlineMaxMult (default 10) times the bonus
		// multiplier; for example, rate 5 with no souvenir bonus gives 50.
		return CGame.instance.GetTotalRate() * onlineMaxMult * GetLoveBottleAdditionalCapacity();
	}
	
	// max capacity when offline earning
	public double GetLoveBottleMaxOfflineCapacity(bool checkMagicBottle = true)
	{
		if (checkMagicBottle && CBonus.instance.perkBonusList["perks09"] > 0)
		{
			// Any perks09 level removes the offline cap when checkMagicBottle is true.
			return double.MaxValue;
		}
		return GetLoveBottleMaxCapacity() * offlineMaxMult;
	}
	
	public bool HasOfflineEarning()
	{
		return hasOfflineEarning;
	}
	
	public bool IsReadyToCollect()
	{
		return fillPercentage >= 100.0f || hasOfflineEarning;
	}
	
	/// <summary>
	/// Returns false only when no offline start time is recorded. An earning that is already
	/// pending is left as it is, and that path neither recomputes it nor sets doneCheckCheater.
	/// </summary>
	private bool CalculateOfflineEarning()
	{
		isCheat = false;
		
		if (hasOfflineEarning)
		{
			uiLoveBottleScript.UpdateBarSize();
			
			return true;
		}
		
		if (offlineCalculationDate == DateTime.MinValue)
		{
			doneCheckCheater = true;
			hasOfflineEarning = false;
			return false;
		}
		
		DateTime dateNow = DateTime.UtcNow;
		
		// A current time earlier than the last claim means the clock went back. That branch grants
		// nothing, shows the chain and empties the bottle.
		if (dateNow >= lastClaimLoveBottle)
		{
			double totalOfflineSecond = ((dateNow - offlineCalculationDate).TotalSeconds);
			// Absences shorter than offlineMinDuration (default 60 s) earn nothing.
			if (totalOfflineSecond >= offlineMinDuration)
			{
				double maxOfflineCapacity = GetLoveBottleMaxOfflineCapacity();
				// The earning grows linearly with time. With capacity 100, 900 s away and the
				// defaults 1800 s and 120, it is 100*900/1800*120 = 6000, under the cap of 12000
				// that is reached after 1800 s.
				double totalOfflineEarning = GetLoveBottleMaxCapacity() * totalOfflineSecond / (double)offlineMaxDuration * offlineMaxMult;
				
				if (totalOfflineEarning > maxOfflineCapacity)
				{
					totalOfflineEarning = maxOfflineCapacity;
				}
				
				offlineEarningValue = totalOfflineEarning;
				offlineSeconds = totalOfflineSecond;
				hasOfflineEarning = true;
			}
			else
			{
				hasOfflineEarning = false;
			}
		}
		else
		{
			hasOfflineEarning = false;
            
			uiLoveBottleScript.ShowChain();
			fillPercentage = 0.0f;
            
			isCheat = true;
		}
		
		uiLoveBottleScript.UpdateBarSize();
		doneCheckCheater = true;

		return true;
	}
	
	private void UpdateMission()
	{
		if (CMission.instance.activeMission.missionId == "Mission6")
		{
			CMission.instance.UpdateMissionTarget(1);
		}
	}
	
	public void CollectLoveBottle()
	{
		if (hasOfflineEarning)
		{
			// Once tutorial group 141 is finished or active, collection goes through the Offline
			// menu; before that the earning is granted at once with multiplier 1.
			if (CTutorial.instance.IsTutorialGroupFinished(141) ||
				CTutorial.instance.GetCurrentGroup() == 141)
			{
				CUIMenu.instance.AddStack("Offline");
				CUIMenu.instance.ProcessingStackMenu();
			}
			else
			{
				CollectOfflineLoveBottle();
			}
		}
		else if (fillPercentage >= 100.0f)
		{
			// Online collection needs a full bottle and gives the online capacity.
			CollectLoveBottleAction(GetLoveBottleMaxCapacity());
		}
	}
	
	public void CollectOfflineLoveBottle(double multiplier = 1.0d)
	{
		// Recording the claim time lets a later resume detect the clock being set back.
		lastClaimLoveBottle = DateTime.UtcNow;
		hasOfflineEarning = false;
		
		CollectLoveBottleAction(offlineEarningValue * multiplier);
	}
	
	private void CollectLoveBottleAction(double value)
	{
		// Counted toward the next pause or quit analytics event.
		collectLoveBottleCount++;
		CTalkingCharacter.instance.UnregisterConditionTalk(103);
		CSound.instance.PlaySfx("LoveBottle-Collect");
		
		CStatistic.instance.AddStatisticData("stat019", value);	
		CStatistic.instance.AddStatisticData("stat022", value);	
		CStatistic.instance.AddStatisticData("stat033", 1.0d);
		CAchievement.instance.UpdateAchievement("Ach05", 1.0d);
		CAchievement.instance.UpdateAchievement("Ach02", value);
		
		CGame.instance.lovePoint += value;
		
		UpdateMission();
		
		uiLoveBottleScript.CollectLoveBottleAnimation(value);
		// Emptying the bottle lets online filling restart on the next Update.
		fillPercentage = 0.0f;
	}

	void Update()
	{
		// Online filling stops while an offline earning is pending or the collect animation is
		// running.
		if (fillPercentage < 100.0f && !hasOfflineEarning && !uiLoveBottleScript.isCollecting) 
		{
			// Each frame adds 100*dt/onlineMaxDuration percent; with the default 15 s at 60 fps
			// that is about 0.11 percent per frame.
			fillPercentage += (100.0f * Time.deltaTime) / onlineMaxDuration;
			if (fillPercentage >= 100.0f)
			{
				// The full sound plays once per fill and restarts the talk countdown; the flag
				// clears whenever the bottle is below full.
				if (!fullSoundPlayed)
				{
					CSound.instance.PlaySfx("LoveBottle-Full");
					currentTalkingIdleLoveBottleDelay = talkingIdleLoveBottleDelay;
					fullSoundPlayed = true;
				}
			}
			else 
			{
				fullSoundPlayed = false;
			}
			uiLoveBottleScript.UpdateBarSize();
		}
		
		if (IsReadyToCollect())
		{
			// Repeats talk 103 every talkingIdleLoveBottleDelay seconds for as long as the bottle
			// stays collectable.
			if (currentTalkingIdleLoveBottleDelay < 0.0f)
			{
				CTalkingCharacter.instance.RegisterConditionTalk(103);
				currentTalkingIdleLoveBottleDelay = talkingIdleLoveBottleDelay;
			}
			currentTalkingIdleLoveBottleDelay -= Time.deltaTime;
		}
	}
	
	public void SetUILoveBottleVisibility(bool value)
	{
		uiLoveBottleScript.gameObject.SetActive(value);
	}
	
	public void ResetForTravel()
	{
		fillPercentage = 0.0f;
		// Restarts offline counting from now, so time before the travel is not earned.
		offlineCalculationDate = DateTime.UtcNow;
		uiLoveBottleScript.UpdateBarSize();
	}

	public void InitData()
	{
		offlineCalculationDate = DateTime.MinValue;
		lastClaimLoveBottle = DateTime.MinValue;
	}

	#region Serialize-Deserialize
	[Serializable]
	private class CLoveBottleDataHandler
	{
		public DateTime offlineCalculationDate;
		public DateTime lastClaimLoveBottle;

		/// <summary>
		/// Runs before the fields are filled, so a stream without offlineCalculationDate leaves it
		/// at MinValue.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		private void Deserializing(System.Runtime.Serialization.StreamingContext sc)
		{
			offlineCalculationDate = DateTime.MinValue;
		}
	}
	
	private string filename = "LoveBottle.dat";
	
	public void SaveData()
	{
		if (isPermanentDataLoaded)
		{
			if (!CConst.IsPathLoaded())	CConst.LoadPath();
			
			string path = CConst.internalPath + "/" + filename;
			// When a save already exists, the new data is written to this temp file and then
			// swapped in, so a failed write leaves the previous save in place.
			string tempPath = CConst.internalPath + "/tmp" + filename;
			
			bool fileExists = System.IO.File.Exists(path);
			string savePath = fileExists ? tempPath : path;
			
			try
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				using System.IO.FileStream file =
					System.IO.File.Create(savePath);
					
				CLoveBottleDataHandler data = new CLoveBottleDataHandler();
				// Without a pending earning, the stored start time is the save time, so after a
				// quit the offline time is measured from the last save.
				if (!hasOfflineEarning) data.offlineCalculationDate = DateTime.UtcNow;
				else data.offlineCalculationDate = offlineCalculationDate;
				data.lastClaimLoveBottle = lastClaimLoveBottle;

				bf.Serialize(file, data);
				file.Close();
				
				if (fileExists)
				{
					System.IO.File.Replace(tempPath, path, null);
				}
			}
			catch
			{
				// Save data failed!
			}
		}
	}
	
	public void LoadData()
	{
		if (!CConst.IsPathLoaded())	CConst.LoadPath();
		
		string path = CConst.internalPath + "/" + filename;

		try
		{
			// A missing file is handled like an unreadable one: defaults are set and saved.
			if (!System.IO.File.Exists(path))
				throw new Exception();
				
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using System.IO.FileStream file =
				System.IO.File.Open(path, System.IO.FileMode.Open);
				
			CLoveBottleDataHandler data = (CLoveBottleDataHandler)bf.Deserialize(file);
			file.Close();

			offlineCalculationDate = data.offlineCalculationDate;
			lastClaimLoveBottle = data.lastClaimLoveBottle;
		}
		catch
		{
			// Load data failed
			InitData();
			// Marked as loaded before SaveData so that the defaults are actually written.
			isPermanentDataLoaded = true;
			SaveData();
		}
		
		isPermanentDataLoaded = true;
	}
	#endregion

	#region Cloud
	
	public void SaveCloudData(ref Dictionary<string, string> data)
	{
	}
	
	public void LoadCloudData(Dictionary<string, string> data)
	{
	}
	
	#endregion
}

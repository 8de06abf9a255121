/*
 * Runs the timed job-offer cycle: after a random gap of play time with no menu, tutorial step or
 * chat in the way, it picks an offer from DOfferMaster, works out its reward and shows an icon.
 * The popup and AcceptOffer then grant the reward through CBonus and CCustomAction, and ResetOffer
 * starts the next cycle by drawing a new gap. Alongside, it counts how often each offer was shown
 * on the current day, stored in a binary file under CConst.internalPath through the nested
 * handler. Awake must load the constants before Start calls ResetOffer, which reads them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class CJobOfferCounter
{
    /// <summary>
    /// Stored as a date with no time part, so comparing with DateTime.Now.Date tells whether the
    /// count belongs to today.
    /// </summary>
    public DateTime lastUpdate;
    public int counter;

    public CJobOfferCounter()
    {
        lastUpdate = System.DateTime.Now.Date;
        counter = 0;
    }
}

public class CJobOffer : MonoBehaviour, IPermanentData
{
    public static CJobOffer instance = null;
	
	/// <summary>
	/// Reward values for AcceptOffer to use over the ones in the offer's bonus JSON; only positive
	/// amounts are put in.
	/// </summary>
	public Dictionary<string, object> overrideDict = new Dictionary<string, object>();

    public Dictionary<string, CJobOfferCounter> offerCounterDict = new Dictionary<string, CJobOfferCounter>();

    public string offerId;
    public bool isGemOffer;
    public bool isLPOffer;
    public double rewardAmount;
    public double rewardDuration;

    /// <summary>
    /// Play time in seconds the player needs before offers gated by it become available; see
    /// GenerateNewOffer.
    /// </summary>
    private int etcOfferMinPlayTime;

    private int offerMinGap;
    private int offerMaxGap;
    private int offerRoundingGap;
    private int firstOfferReduceDuration;

    private float delayChatAndOfferQueue;

    /// <summary>
    /// Seconds of eligible time counted toward nextShowDuration; it only advances while no popup or
    /// chat is showing.
    /// </summary>
    private float currentTick;
    private float nextShowDuration;
    private int showCount;
    /// <summary>
    /// True once an offer icon has been shown in this cycle; it stops the timer and starts the
    /// idle-talk reminders.
    /// </summary>
    private bool hasShown;
    public bool isShowPopup;
    public CUIJobOffer uiJobOfferScript;
    public CUIJobOfferPopup uiJobOfferPopupScript;

    private float talkingIdleOfferDelay = 10f;
    private float currentTalkingIdleOfferDelay = 10f;

    /// <summary>
    /// Countdown between generation attempts, so a failed attempt is retried every maxGenerateTick
    /// seconds instead of every frame.
    /// </summary>
    private float currentGenerateTick;
    private float maxGenerateTick = 10f;
    /// <summary>
    /// Keeps SaveData from overwriting the file before LoadData has run.
    /// </summary>
    private bool isPermanentDataLoaded;

    private string filename = "JobOffer.dat";

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            LoadConstData();
            LoadData();
        }
    }

    void LoadConstData()
    {
        // Each constant falls back to a built-in default when DConstant has no value for its key.
        if(!DConstant.GetIntValueOf("ETC_OFFER_MINPLAYTIME", out etcOfferMinPlayTime))
        {
            etcOfferMinPlayTime = 1200;
        }
        if(!DConstant.GetIntValueOf("OFFER_MIN_GAP", out offerMinGap))
        {
            offerMinGap = 180;
        }
        if(!DConstant.GetIntValueOf("OFFER_MAX_GAP", out offerMaxGap))
        {
            offerMaxGap = 300;
        }
        if(!DConstant.GetIntValueOf("OFFER_ROUNDING_GAP", out offerRoundingGap))
        {
            offerRoundingGap = 60;
        }
        if(!DConstant.GetIntValueOf("FIRSTOFFER_REDUCE_DURATION", out firstOfferReduceDuration))
        {
            firstOfferReduceDuration = 30;
        }
        if(!DConstant.GetFloatValueOf("DELAY_CHAT_OFFER_QUEUE", out delayChatAndOfferQueue))
        {
            delayChatAndOfferQueue = 15f;
        }
    }

    // Use this for initialization
    void Start()
    {
        ResetOffer();
        CTalkingCharaValue talkingCharaValue = DTalkingChara.talkingCharaTable[107];
        // The delay between idle-talk reminders comes from that table row's parameter text,
        // defaulting to 10 seconds when it does not parse as a float.
        if(!float.TryParse(talkingCharaValue.parameter, out talkingIdleOfferDelay))
        {
            talkingIdleOfferDelay = 10f;
        }
        currentTalkingIdleOfferDelay = talkingIdleOfferDelay;
    }

    public bool IsShowing()
    {
        return uiJobOfferScript.IsActiveInHierarchy() || uiJobOfferPopupScript.gameObject.activeInHierarchy;
    }

    public void ResetOffer()
    {
        offerId = string.Empty;
        rewardAmount = 0;
        rewardDuration = 0;
        currentTick = 0;
        // A random gap between the min and max gaps, rounded by offerRoundingGap. Before any popup
        // has been opened the gap is shortened: a draw of 240 becomes 210 with the default
        // reduction of 30.
        nextShowDuration = CCalcUtil.GetRandomWithRounding(offerMinGap, offerMaxGap, offerRoundingGap);
        if(showCount == 0)
        {
            nextShowDuration -= firstOfferReduceDuration;
        }
        currentGenerateTick = 0;
        hasShown = false;
        isShowPopup = false;
    }

    bool GenerateNewOffer()
    {
        // Offers that need enough total play time are only requested once fullTimeSpan reaches
        // etcOfferMinPlayTime seconds.
        bool isPlayedSufficient = CGame.instance.fullTimeSpan.TotalSeconds >= etcOfferMinPlayTime;
        List<string> availOfferIdList = DOfferMaster.GetAvailOfferIds(isPlayedSufficient);
        if(availOfferIdList.Count == 0)
        {
            // With nothing available, offerId stays empty, which Update reads as no offer and
            // retries later.
            offerId = string.Empty;
            return false;
        }

        int randIndex = UnityEngine.Random.Range(0, availOfferIdList.Count);
        offerId = availOfferIdList[randIndex];
        COfferMasterValue value = DOfferMaster.offerMasterTable[new COfferMasterKey(offerId)];
        // The "InviteFb" action gives a fixed gem amount and skips the bonus JSON; AcceptOffer
        // likewise adds no bonus for it.
        if(value.action == "InviteFb")
        {
            rewardAmount = 5;
            rewardDuration = 0;
            isGemOffer = true;
            isLPOffer = false;
        }
        else
        {
            overrideDict.Clear();
            rewardAmount = CJSONUtil.GetIntValueFromKey(value.bonus, "value");
            rewardDuration = CJSONUtil.GetIntValueFromKey(value.bonus, "duration");
            if(value.action == "VideoAds")
            {
                // Video offers get extra reward from the merchandise multipliers. With a value of
                // 100 and a multiplier of 0.1 the amount becomes 110; a duration of 30 with 0.25
                // adds CeilToInt(7.5) = 8, giving 38.
                double rewardAmountAddition = rewardAmount * CBonus.instance.merchandiseBonusList["Bunbu Keychain"];
                double rewardDurationAddition = Mathf.CeilToInt((float)(rewardDuration * CBonus.instance.merchandiseBonusList["Bunbu Phone Case"]));
                rewardAmount += rewardAmountAddition;
                rewardDuration += rewardDurationAddition;
            }

            if(rewardAmount > 0)
            {
                overrideDict.Add("value", rewardAmount);
            }
            if(rewardDuration > 0)
            {
                overrideDict.Add("duration", rewardDuration);
            }

            // These flags are read from the bonus JSON, not from the computed amounts.
            isGemOffer = CBonus.instance.BonusJSONIsGemOffer(value.bonus);
            isLPOffer = CBonus.instance.BonusJSONIsLoveOffer(value.bonus);
        }

        return true;
    }

    public void ShowOfferPopup()
    {
        uiJobOfferScript.SetActiveOfferIcon(false);
        CUIMenu.instance.AddStack("JobOffer");
        CUIMenu.instance.ProcessingStackMenu();
        isShowPopup = true;
        // showCount above zero turns off the shortened first gap in later ResetOffer calls.
        ++showCount;
        UpdateOfferCounter(offerId);
    }

    public int GetOfferCounter(string offerParam)
    {
        // offerParam must already be a key in offerCounterDict for the indexer; a count dated an
        // earlier day reads as 0.
        if(offerCounterDict[offerParam].lastUpdate == System.DateTime.Now.Date)
        {
            return offerCounterDict[offerParam].counter;
        }
        else
        {
            return 0;
        }
    }

    void UpdateOfferCounter(string offerParam)
    {
        // Starts the count at 1 on a new day instead of adding to the earlier day's total.
        if(offerCounterDict[offerParam].lastUpdate == System.DateTime.Now.Date)
        {
            ++offerCounterDict[offerParam].counter;
        }
        else
        {
            offerCounterDict[offerParam].counter = 1;
        }
        offerCounterDict[offerParam].lastUpdate = System.DateTime.Now.Date;
    }

    public void AcceptOffer()
    {
        CTalkingCharacter.instance.UnregisterConditionTalk((int) CTalkingCharacter.TALKINGCHARA_INDEX.OFFER);

        // send event
        CAnalytics.instance.SendCustomEvent(string.Format("ofr_{0}", offerId), new Dictionary<string, object>() {
                { "action", "accept" },
            });

        COfferMasterValue value = DOfferMaster.offerMasterTable[new COfferMasterKey(offerId)];
        // The action runs for every offer. The bonus and action reward are only added for actions
        // other than "InviteFb", passing overrideDict so the computed amounts replace the JSON
        // values.
        CCustomAction.instance.DoAction(value.action);
        if(value.action != "InviteFb")
        {
            CBonus.instance.AddBonusFromJsON(value.bonus, overrideDict);
            CCustomAction.instance.UpdateActionReward(value.action, 1);
        }
    }

    public void UpdateOfferIconVisibility(bool visibility)
    {
        if(visibility == true)
        {
            // The icon is only restored when an offer was actually generated in this cycle.
            if(hasShown == true)
            {
                uiJobOfferScript.SetActiveOfferIcon(true);
            }
        }
        else
        {
            uiJobOfferScript.SetActiveOfferIcon(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Any open menu or the job-offer tutorial step pauses the whole cycle, timers included.
        if(CUIMenu.instance.GetStackCount() > 0)
        {
            return;
        }

        if(CTutorial.instance.GetMaskValueDictionary((int) CTutorial.TUTORIAL.SHOW_JOB_OFFER))
        {
            return;
        }

        if(hasShown == false)
        {
            bool isChatShowing = CChat.instance.IsShowing();

            if(isShowPopup == false)
            {
                if(isChatShowing == true)
                {
                    // When chat is open with less than delayChatAndOfferQueue seconds left, the
                    // timer is pushed back by that delay so the offer does not follow right after
                    // chat. With a gap of 200, a tick of 190 and a delay of 15, the tick drops to
                    // 175. The tick does not advance while chat shows, so the push happens once
                    // per chat.
                    if(nextShowDuration - currentTick < delayChatAndOfferQueue)
                    {
                        currentTick -= delayChatAndOfferQueue;
                        currentGenerateTick = 0;
                    }
                }
                else
                {
                    currentTick += Time.deltaTime;
                }
            }

            if(currentTick >= nextShowDuration && isChatShowing == false)
            {
                // Generation is tried as soon as the gap is reached, then every maxGenerateTick
                // seconds until an offer is shown; an icon that is already active also counts as a
                // failed attempt.
                if(currentGenerateTick <= 0)
                {
                    GenerateNewOffer();
                    if(offerId != string.Empty && uiJobOfferScript.IsActiveInHierarchy() == false)
                    {
                        uiJobOfferScript.SetActiveOfferIcon(true);
                        currentTalkingIdleOfferDelay = talkingIdleOfferDelay;
                        hasShown = true;
                    }
                    currentGenerateTick = maxGenerateTick;
                }
                currentGenerateTick -= Time.deltaTime;
            }
        }
        else
        {
            // After the icon appears, a talking-character reminder for the offer is registered
            // every talkingIdleOfferDelay seconds until ResetOffer clears hasShown.
            if(currentTalkingIdleOfferDelay <= 0)
            {
                CTalkingCharacter.instance.RegisterConditionTalk((int) CTalkingCharacter.TALKINGCHARA_INDEX.OFFER);
                currentTalkingIdleOfferDelay = talkingIdleOfferDelay;
            }
            currentTalkingIdleOfferDelay -= Time.deltaTime;
        }
    }

    public void InitData()
    {
        // Gives every known offer id a fresh counter dated today with a count of 0.
        string[] idList = DOfferMaster.GetAllOferIds();
        offerCounterDict.Clear();
        for(int i = 0; i < idList.Length; ++i)
        {
            offerCounterDict.Add(idList[i], new CJobOfferCounter());
        }
    }

    public void SaveData()
    {
        if(isPermanentDataLoaded == false)
        {
            return;
        }

        if(CConst.IsPathLoaded() == false)
        {
            CConst.LoadPath();
        }

        string filePath = CConst.internalPath + "/" + filename;
        string tempFilePath = CConst.internalPath + "/tmp" + filename;

        bool isFileExists = File.Exists(filePath);
        // An existing file is left alone while the new data goes to a temporary file, and
        // File.Replace then swaps it in, so a failed write does not destroy the last good save.
        string savePath = isFileExists ? tempFilePath : filePath;
        // Any exception during the write is swallowed and the save is skipped.
        try
        {
            // Open the file for Writing
            using FileStream fileStream = File.Create(savePath);

            // Save Game data to the file
            CJobOfferDataHandler jobOfferDataHandler = new CJobOfferDataHandler();
            jobOfferDataHandler.offerCounterDict = offerCounterDict;

            jobOfferDataHandler.Write(fileStream);

            fileStream.Close();

            // Replace Files
            if(isFileExists == true)
            {
                File.Replace(tempFilePath, filePath, null);
            }
        }
        catch(System.Exception)
        {
        }
    }

    public void LoadData()
    {
        if(CConst.IsPathLoaded() == false)
        {
            CConst.LoadPath();
        }

        string filePath = CConst.internalPath + "/" + filename;
        try
        {
            // Check if file exists before import
            if(File.Exists(filePath) == false)
            {
                // A missing file takes the same path as an unreadable one: the catch below starts
                // fresh.
                throw new System.Exception();
            }

            // Load a DataHandler
            using FileStream fileStream = File.Open(filePath, FileMode.Open);

            CJobOfferDataHandler jobOfferDataHandler = CJobOfferDataHandler.Read(fileStream);
            
            fileStream.Close();

            // Load Data from Handler.
            offerCounterDict = jobOfferDataHandler.offerCounterDict;
            // Counters are added for offer ids that appeared since the file was written; ids no
            // longer in the master stay in the table.
            if(!System.Array.TrueForAll(DOfferMaster.GetAllOferIds(), offerCounterDict.ContainsKey))
            {
                string[] allOfferIdList = DOfferMaster.GetAllOferIds();
                for(int i = 0; i < allOfferIdList.Length; ++i)
                {
                    if(offerCounterDict.ContainsKey(allOfferIdList[i]) == false)
                    {
                        offerCounterDict.Add(allOfferIdList[i], new CJobOfferCounter());
                    }
                }
            }
        }
        catch(System.Exception)
        {
            InitData();
            // The flag is set before SaveData so the fresh table is written at once instead of
            // being stopped by its guard.
            isPermanentDataLoaded = true;
            SaveData();
        }

        isPermanentDataLoaded = true;
    }

    public void SaveCloudData(ref Dictionary<string, string> data)
    {
    }

    public void LoadCloudData(Dictionary<string, string> data)
    {
    }

    [System.Serializable]
    class CJobOfferDataHandler
    {
        public Dictionary<string, CJobOfferCounter> offerCounterDict = new Dictionary<string, CJobOfferCounter>();

        /// <summary>
        /// Layout: an Int32 count, then for each entry the length-prefixed key, lastUpdate as a
        /// DateTime.ToBinary Int64, and the counter as an Int32. Read expects exactly this order.
        /// </summary>
        public void Write(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(offerCounterDict.Count);
            foreach(KeyValuePair<string, CJobOfferCounter> pair in offerCounterDict)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value.lastUpdate.ToBinary());
                writer.Write(pair.Value.counter);
            }
            // Only flushed, not disposed, so the caller's stream stays open for it to close.
            writer.Flush();
        }

        public static CJobOfferDataHandler Read(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            CJobOfferDataHandler handler = new CJobOfferDataHandler();
            int count = reader.ReadInt32();
            // A negative count throws, which sends LoadData into its reset path; repeated keys in
            // the file keep the last entry.
            if(count < 0)
            {
                throw new System.IO.InvalidDataException();
            }
            for(int i = 0; i < count; ++i)
            {
                string key = reader.ReadString();
                CJobOfferCounter counter = new CJobOfferCounter();
                counter.lastUpdate = DateTime.FromBinary(reader.ReadInt64());
                counter.counter = reader.ReadInt32();
                handler.offerCounterDict[key] = counter;
            }
            return handler;
        }
    }
}

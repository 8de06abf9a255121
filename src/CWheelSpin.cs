/*
 * Tracks wheel spins through three values. One is a free-spin quota that refills to one after each
 * interval, another is extra spins granted on top, and the third is a gem price that rises with
 * each paid spin until a reset window passes. Awake makes the first instance the shared one, loads
 * saved state from a binary file and then reads tunable constants. Update counts down to the next
 * refill and refreshes the icon when the countdown ends. Pausing or quitting schedules a local
 * notification for that moment, and resuming cancels it and checks the device clock against the
 * stored timestamps.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CWheelSpin : MonoBehaviour, IPermanentData
{
    /// <summary>
    /// A fixed id lets cancelling and rescheduling act on the same pending notification.
    /// </summary>
    private const int WHEEL_SPIN_NOTIF_ID = 1002;
    private DateTime lastFreeSpinDate;
    private int freeSpinInterval;
    private int freeSpinQuota;
    private int freeSpinAddition;

    private int freeSpinNotificationId;
    /// <summary>
    /// Seconds left until the next free-spin refill; -1 means the value has not been computed yet.
    /// </summary>
    private float nextUpdateFreeSpin = -1f;

    private int spinGemCost;
    private int spinGemCostAddition;
    private int spinGemCostAdditionConstant;
    private DateTime lastSpinReset;
    private DateTime lastSpinUsed;
    private int spinResetDurationConst;

    public static CWheelSpin instance = null;
    public CUIFreeSpin uiFreeSpinScript;

    public bool doneCheckCheater;
    public bool isCheat;

    private float updateFreeSpinTick;
    private bool isPermanentDataLoaded;

    private string filename = "WheelSpin.dat";

    /// <summary>
    /// Holds the six saved values, which SaveData and LoadData write and read field by field in
    /// this order: one Int64 date, three Int32 values and two Int64 dates, 36 bytes in all.
    /// </summary>
    [System.Serializable]
    class CWheelSpinDataHandler
    {
        public DateTime lastFreeSpinDate;
        public int freeSpinQuota;
        public int freeSpinAddition;

        public int spinGemCostAddition;
        public DateTime lastSpinReset;
        public DateTime lastSpinUsed;
    }

    // Use this for initialization
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            LoadData();
            LoadConst();
        }
    }

    void LoadConst()
    {
        // Each constant falls back to a built-in default when DConstant has no int value for its
        // key, and all durations are in seconds.
        if (!DConstant.GetIntValueOf("WHEEL_SPIN_COST", out spinGemCost))
        {
            spinGemCost = 3;
        }

        if (!DConstant.GetIntValueOf("WHEEL_SPIN_COST_ADDITION", out spinGemCostAdditionConstant))
        {
            spinGemCostAdditionConstant = 2;
        }

        if (!DConstant.GetIntValueOf("WHEEL_SPIN_COST_RESET_DURATION", out spinResetDurationConst))
            spinResetDurationConst = 86400;

        if (!DConstant.GetIntValueOf("FREE_WHEEL_SPIN_INTERVAL", out freeSpinInterval))
        {
            freeSpinInterval = 14400;
        }

        if (!DConstant.GetIntValueOf("FREE_WHEEL_SPIN_NOTIFICATION", out freeSpinNotificationId))
        {
            freeSpinNotificationId = 800000003;
        }
    }

    public void SetLastFreeSpinDate(DateTime value)
    {
        lastFreeSpinDate = value;
    }

    public DateTime GetLastFreeSpinDate()
    {
        return lastFreeSpinDate;
    }

    public void SetLastSpinReset(DateTime value)
    {
        lastSpinReset = value;
    }

    public DateTime GetLastSpinReset()
    {
        return lastSpinReset;
    }

    public void SetLastSpinUsed(DateTime value)
    {
        lastSpinUsed = value;
    }

    public DateTime GetLastSpinUsed()
    {
        return lastSpinUsed;
    }

    public void AddFreeSpinQuota(int addition)
    {
        freeSpinQuota += addition;
    }

    public int GetFreeSpinQuota()
    {
        return freeSpinQuota;
    }

    public void AddFreeSpinAddition(int addition)
    {
        freeSpinAddition += addition;
    }

    public int GetFreeSpinAddition()
    {
        return freeSpinAddition;
    }

    public int GetSpinGemCostAddition()
    {
        return spinGemCostAddition;
    }

    public int GetNextFreeSpinInterval()
    {
        // The first call computes the countdown, and the float is truncated to whole seconds.
        if (nextUpdateFreeSpin < 0)
        {
            CheckFreeSpinQuota();
        }
        return (int)nextUpdateFreeSpin;
    }

    void Start()
    {
        doneCheckCheater = false;
        CheckCheating();
        UpdateFreeSpinIcon();
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            UnregisterWheelSpinNotif();
            doneCheckCheater = false;
            CheckCheating();
            UpdateFreeSpinIcon();
        }
        else
        {
            RegisterWheelSpinNotif();
        }
    }

    void OnApplicationQuit()
    {
        RegisterWheelSpinNotif();
    }

    void UnregisterWheelSpinNotif()
    {
        LocalNotification.CancelNotification(WHEEL_SPIN_NOTIF_ID);
    }

    void RegisterWheelSpinNotif()
    {
        bool enableNotification = true;
        // Notifications are on unless a stored NotifCheck value other than 1 turns them off;
        // tutorial flag 4118 also turns them off.
        if (PlayerPrefs.HasKey("NotifCheck"))
        {
            enableNotification = PlayerPrefs.GetInt("NotifCheck") == 1;
        }
        if (CTutorial.instance.GetMaskValueDictionary(4118))
        {
            enableNotification = false;
        }
        string msg = CLocalization.instance.GetStringWithID(freeSpinNotificationId, string.Empty);
        if (enableNotification)
        {
            // Cancels any pending notification first so only one stays queued, and schedules it
            // nextUpdateFreeSpin seconds ahead.
            UnregisterWheelSpinNotif();
            LocalNotification.SendNotification(WHEEL_SPIN_NOTIF_ID, (int)nextUpdateFreeSpin, "Bunbu Dance Tour", msg, new Color32(128, 128, 128, 1), true, false, true, "notify_icon_big", LocalNotification.NotificationExecuteMode.Exact);
        }
    }

    private bool CheckCheating()
    {
        DateTime utcNow = DateTime.UtcNow;
        // A device clock earlier than any stored timestamp sets isCheat, and the result is kept in
        // public fields for other code to read.
        isCheat = utcNow < lastFreeSpinDate ||
                    utcNow < lastSpinUsed ||
                    utcNow < lastSpinReset;

        doneCheckCheater = true;
        return isCheat;
    }

    public void CheckFreeSpinQuota()
    {
        DateTime utcNow = DateTime.UtcNow;

        DateTime freeSpinNextDate = lastFreeSpinDate.AddSeconds(freeSpinInterval);
        // Refills to exactly one spin, not one per missed interval, and restarts the interval now.
        // E.g. with a 14400-second interval and the last refill 10800 seconds ago, 3600 seconds
        // remain.
        if (utcNow >= freeSpinNextDate)
        {
            freeSpinQuota = 1;
            lastFreeSpinDate = utcNow;
            nextUpdateFreeSpin = freeSpinInterval;
        }
        else
        {
            nextUpdateFreeSpin = (float)(freeSpinNextDate - utcNow).TotalSeconds;
        }
    }

    public bool AnyFreeSpin()
    {
        return freeSpinQuota + freeSpinAddition > 0;
    }

    public void UpdateFreeSpinIcon()
    {
        if (CTutorial.instance.GetMaskValueDictionary(4118))
            return;

        CheckFreeSpinQuota();

        uiFreeSpinScript.UpdateFreeSpinIcon(AnyFreeSpin());

        CUIBot.instance.UpdateNotificationIcon(-1);
    }

    public void UseFreeSpinQuota(int decreaseValue = 1)
    {
        // Spends the refilling quota first and extra spins second, never going below zero. E.g.
        // with quota 1 and addition 2, the first use leaves 0 and 2 and the next leaves 0 and 1.
        if (freeSpinQuota > 0)
        {
            freeSpinQuota -= decreaseValue;
            if (freeSpinQuota < 0)
            {
                freeSpinQuota = 0;
            }
        }
        else
        {
			freeSpinAddition -= decreaseValue;
            if (freeSpinAddition < 0)
            {
                freeSpinAddition = 0;
            }
        }

        UpdateFreeSpinIcon();
    }

    private bool CheckResetSpinCost()
    {
        // MinValue means no cost window has started yet, so a reset is due.
        if (lastSpinReset == DateTime.MinValue)
            return true;
        
        return DateTime.UtcNow >= lastSpinReset.AddSeconds(spinResetDurationConst);
    }

    private void ResetSpinCost()
    {
        spinGemCostAddition = 0;
        if (lastSpinReset == DateTime.MinValue)
        {
            lastSpinReset = DateTime.UtcNow;
        }
        else
        {
            DateTime utcNow = DateTime.UtcNow;
            // Steps forward in whole windows so the boundaries stay on the first window's
            // schedule. E.g. with an 86400-second window started 2.5 windows ago, it advances
            // twice and leaves the current window half used.
            while (lastSpinReset.AddSeconds(spinResetDurationConst) < utcNow)
            {
                lastSpinReset = lastSpinReset.AddSeconds(spinResetDurationConst);
            }
        }
    }

    public void UpdateSpinCostAddition()
    {
        lastSpinUsed = DateTime.UtcNow;

        // Inside the current window the price grows by the constant, and the first paid spin after
        // a reset (addition 0) restarts the window at this moment. Outside the window the price
        // resets instead, and this spin leaves the addition at zero.
        if (lastSpinUsed < lastSpinReset.AddSeconds(spinResetDurationConst))
        {
            if (spinGemCostAddition == 0)
            {
                lastSpinReset = DateTime.UtcNow;
            }
            spinGemCostAddition += spinGemCostAdditionConstant;
        }
        else
        {
            ResetSpinCost();
        }
    }

    public int GetSpinGemCost()
    {
        DateTime utcNow = DateTime.UtcNow;

        // When the window has not expired but the clock reads earlier than the stored times, the
        // window restarts now and the last-use time is cleared. E.g. base 3, constant 2 and two
        // paid spins in one window give a price of 3 + 4 = 7.
        if (CheckResetSpinCost())
        {
            ResetSpinCost();
        }
        else if (utcNow < lastSpinReset || utcNow < lastSpinUsed)
        {
            lastSpinReset = utcNow;
            lastSpinUsed = DateTime.MinValue;
        }

        return spinGemCost + spinGemCostAddition;
    }

    public string GetTimeFormatUntilNextCostReset()
    {
        return CConverter.ToTimeFormat(GetSecondDurationUntilNextCostReset());
    }

    public int GetSecondDurationUntilNextCostReset()
    {
        DateTime utcNow = DateTime.UtcNow;
        DateTime lastPossibleSpinReset = lastSpinReset.AddSeconds(spinResetDurationConst);
        // Advances by whole windows to the first boundary at or after now.
        while (lastPossibleSpinReset < utcNow)
            lastPossibleSpinReset = lastPossibleSpinReset.AddSeconds(spinResetDurationConst);

        return (int)(lastPossibleSpinReset - utcNow).TotalSeconds;
    }

    public void UpdateSpinIconVisibility(bool visibility)
    {
        // Hiding skips the quota check and shows no free spin.
        if (visibility)
            UpdateFreeSpinIcon();
        else
            uiFreeSpinScript.UpdateFreeSpinIcon(false);

        CUIBot.instance.UpdateNotificationIcon(-1);
    }

    void Update()
    {
        // Adds up frame time and applies it to the countdown in steps of at least one second. Once
        // the countdown passes zero, UpdateFreeSpinIcon refills the quota and restarts it.
        if (updateFreeSpinTick >= 1f)
        {
            nextUpdateFreeSpin -= updateFreeSpinTick;
            if (nextUpdateFreeSpin < 0)
            {
                UpdateFreeSpinIcon();
            }

            updateFreeSpinTick = 0f;
        }
        else
        {
            updateFreeSpinTick += Time.deltaTime;
        }
    }

    public void InitData()
    {
        // Sets defaults for a fresh save: one free spin, no extra spins or surcharge, a free-spin
        // interval starting now and no cost window yet.
        freeSpinQuota = 1;
        freeSpinAddition = 0;
        spinGemCostAddition = 0;
        lastFreeSpinDate = DateTime.UtcNow;
        lastSpinReset = DateTime.MinValue;
        lastSpinUsed = DateTime.MinValue;
    }

    public void SaveData()
    {
        // Does nothing until LoadData has run, so a save cannot overwrite the file before it is
        // read.
        if (isPermanentDataLoaded)
        {
            if (!CConst.IsPathLoaded())
            {
                CConst.LoadPath();
            }

            string path = CConst.internalPath + "/" + filename;

            string tmpPath = CConst.internalPath + "/tmp" + filename;
            bool isMainFileExist = File.Exists(path);
            // When the file already exists, the data goes to a tmp file that File.Replace then
            // swaps in, so the main file is replaced only by a fully written one. Errors during
            // saving are ignored.
            string savePath = isMainFileExist ? tmpPath : path;

            try
            {
                using FileStream stream = File.Create(savePath);
                CWheelSpinDataHandler data = new CWheelSpinDataHandler();
                data.lastFreeSpinDate = lastFreeSpinDate;
                data.freeSpinQuota = freeSpinQuota;
                data.freeSpinAddition = freeSpinAddition;

                data.spinGemCostAddition = spinGemCostAddition;
                data.lastSpinReset = lastSpinReset;
                data.lastSpinUsed = lastSpinUsed;
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(data.lastFreeSpinDate.ToBinary());
                writer.Write(data.freeSpinQuota);
                writer.Write(data.freeSpinAddition);
                writer.Write(data.spinGemCostAddition);
                writer.Write(data.lastSpinReset.ToBinary());
                writer.Write(data.lastSpinUsed.ToBinary());
                writer.Close();

                if (isMainFileExist)
                {
                    File.Replace(tmpPath, path, null);
                }
            }
            catch
            {

            }
        }
    }

    public void LoadData()
    {
        if (!CConst.IsPathLoaded())
        {
            CConst.LoadPath();
        }

        string path = CConst.internalPath + "/" + filename;

        try
        {
            // A missing file takes the same fallback path as any read error.
            if (!File.Exists(path))
            {
                throw new Exception();
            }

            using FileStream stream = File.Open(path, FileMode.Open);
            BinaryReader reader = new BinaryReader(stream);
            CWheelSpinDataHandler data = new CWheelSpinDataHandler();
            data.lastFreeSpinDate = DateTime.FromBinary(reader.ReadInt64());
            data.freeSpinQuota = reader.ReadInt32();
            data.freeSpinAddition = reader.ReadInt32();
            data.spinGemCostAddition = reader.ReadInt32();
            data.lastSpinReset = DateTime.FromBinary(reader.ReadInt64());
            data.lastSpinUsed = DateTime.FromBinary(reader.ReadInt64());
            // A file with extra bytes is rejected here, and a short file throws while being read;
            // both cases fall back to defaults.
            bool isWholeFileRead = stream.Position == stream.Length;
            reader.Close();
            if (!isWholeFileRead)
            {
                throw new Exception();
            }
            lastFreeSpinDate = data.lastFreeSpinDate;
            freeSpinQuota = data.freeSpinQuota;
            freeSpinAddition = data.freeSpinAddition;

            spinGemCostAddition = data.spinGemCostAddition;
            lastSpinReset = data.lastSpinReset;
            lastSpinUsed = data.lastSpinUsed;
        }
        catch
        {
            // On any failure, loads defaults and writes them. The flag is set first because
            // SaveData skips saving until it is true.
            InitData();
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
}

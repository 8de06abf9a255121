/*
 * Runs a periodic promo and decides whether a shop entry can be bought. A promo picks a random
 * shop entry of type "prk" bought with "gem-" and applies a discount. It can be used once, and a
 * new one is drawn only after promoInterval seconds from the promo date. A device clock earlier
 * than that date blocks promos. Promo state is written to a local JSON file and to the cloud
 * dictionary through the IPermanentData methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CShop : MonoBehaviour, IPermanentData
{
    private const string TUTORIAL_PROMO_ID = "perks05";

    public static CShop instance = null;

    public string promoItemId = string.Empty;
    public double promoDiscount;
    public CAnalyticDictionary<string, object> analyticDict = new CAnalyticDictionary<string, object>();

    private DateTime lastPromoDate;
    private bool isPromoUsed;
    private int promoInterval;
    private float promoDiscountConst;

    private string filename = "Shop.dat";
    private bool isPermanentDataLoaded = false;

    [Serializable]
    class CShopDataHandler
    {
        public string promoItemId;
        public double promoDiscount;
        public long lastPromoDate;
        public bool isPromoUsed;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            LoadConst();
            LoadData();
        }
    }

    private void LoadConst()
    {
        // Defaults are 86400 seconds between promos and a discount fraction of 0.5.
        if (!DConstant.GetIntValueOf("SHOP_PROMO_INTERVAL", out promoInterval))
            promoInterval = 86400;

        if (!DConstant.GetFloatValueOf("SHOP_PROMO_DISCOUNT", out promoDiscountConst))
            promoDiscountConst = 0.5f;
    }

    private void UpdatePromo()
    {
        // After InitData the promo date is DateTime.MinValue, so the first call draws a promo.
        // Later calls draw only once the interval has passed.
        if (CheckShopCheating() || DateTime.UtcNow < lastPromoDate.AddSeconds(promoInterval))
            return;

        List<CShopMasterKey> keys = DShopMaster.GetKeyByTypeAndBuyType("prk", "gem-");
        // Integer Random.Range excludes the upper bound, so any key can be picked, but an empty
        // key list throws on the index.
        promoItemId = keys[UnityEngine.Random.Range(0, keys.Count)].id;
        promoDiscount = promoDiscountConst;
        lastPromoDate = DateTime.UtcNow;
        isPromoUsed = false;
    }

    public bool CheckShopCheating()
    {
        return DateTime.UtcNow < lastPromoDate;
    }

    public bool CanBuyPromo()
    {
        UpdatePromo();
        // The promo is refreshed first, so this call may replace an expired promo.
        return !CheckShopCheating() && !isPromoUsed && promoItemId.Length > 0;
    }

    public void UsePromo()
    {
        isPromoUsed = true;
    }

    public string GetTimeFormatUntilNextPromo()
    {
        return CConverter.ToTimeFormat((int)(lastPromoDate.AddSeconds(promoInterval) - DateTime.UtcNow).TotalSeconds);
    }

    public void GenerateTutorialPromo()
    {
        promoItemId = TUTORIAL_PROMO_ID;
        promoDiscount = promoDiscountConst;
        lastPromoDate = DateTime.UtcNow;
        isPromoUsed = false;
    }

    public int GetTutorialPromoGemCost()
    {
        // Uses the configured discount, not the stored one. With buyValue 100 and 0.5, the cost is
        // (int)50.0 = 50.
        return (int)(DShopMaster.shopTable[new CShopMasterKey(TUTORIAL_PROMO_ID)].buyValue * (1.0 - promoDiscountConst));
    }

    public bool CheckCanBuyShopElement(string shopKey)
    {
        CShopMasterValue shopValue = DShopMaster.shopTable[new CShopMasterKey(shopKey)];

        // Non-consumables are buyable only while no receipt exists. "gem-" entries compare gems
        // with the price after any promo discount, "gem+" entries defer to the custom action
        // check, and other buy types are always buyable.
        if (shopValue.buyType == "non-consumable")
            return !CPurchaser.instance.HasReceipt(shopValue.shopLink);

        if (shopValue.buyType == "gem-")
        {
            // CanBuyPromo runs only for the current promo item, and it may roll a new promo as a
            // side effect.
            double discount = (shopKey == promoItemId && CanBuyPromo()) ? promoDiscount : 0.0;
            // With buyValue 150 and a 0.5 discount the price is 75; a fractional price is
            // truncated down.
            return CGame.instance.gem >= (int)(shopValue.buyValue * (1.0 - discount));
        }

        if (shopValue.buyType == "gem+")
            return CCustomAction.instance.CanDoAction(shopValue.action);

        return true;
    }

    public void SendAnalyticData()
    {
        if (analyticDict.Count > 0)
        {
            CAnalytics.instance.SendCustomEvent("Shop Tab", analyticDict);
            analyticDict.Clear();
        }
    }

    public void InitData()
    {
        promoItemId = string.Empty;
        promoDiscount = 0;
        lastPromoDate = DateTime.MinValue;
        isPromoUsed = false;
    }

    private string ToJson()
    {
        CShopDataHandler data = new CShopDataHandler();
        data.promoItemId = promoItemId;
        data.promoDiscount = promoDiscount;
        data.lastPromoDate = lastPromoDate.ToBinary();
        data.isPromoUsed = isPromoUsed;
        return JsonUtility.ToJson(data);
    }

    private void FromJson(string json)
    {
        CShopDataHandler data = JsonUtility.FromJson<CShopDataHandler>(json);
        promoItemId = data.promoItemId;
        promoDiscount = data.promoDiscount;
        lastPromoDate = DateTime.FromBinary(data.lastPromoDate);
        isPromoUsed = data.isPromoUsed;
    }

    public void SaveData()
    {
        // Saving waits until LoadData has run, so defaults do not overwrite a file that has not
        // yet been read.
        if (isPermanentDataLoaded)
        {
            if (!CConst.IsPathLoaded()) CConst.LoadPath();
            string path = CConst.internalPath + "/" + filename;
            string tmpPath = CConst.internalPath + "/tmp" + filename;
            bool fileExist = File.Exists(path);
            try
            {
                // An existing file is replaced through a temporary file, so a failed write leaves
                // the old data in place; a first save writes directly. Exceptions are caught and
                // dropped.
                File.WriteAllText(fileExist ? tmpPath : path, ToJson());
                if (fileExist)
                    File.Replace(tmpPath, path, null);
            }
            catch { }
        }
    }

    public void LoadData()
    {
        if (!CConst.IsPathLoaded()) CConst.LoadPath();
        string path = CConst.internalPath + "/" + filename;
        try
        {
            FromJson(File.ReadAllText(path));
        }
        catch
        {
            // A missing or unreadable file resets the promo state to its defaults.
            InitData();
        }
        isPermanentDataLoaded = true;
    }

    public void SaveCloudData(ref Dictionary<string, string> data)
    {
        // Add throws if the dictionary already holds a "shop" key.
        data.Add("shop", ToJson());
    }

    public void LoadCloudData(Dictionary<string, string> data)
    {
        if (data.ContainsKey("shop"))
            FromJson(data["shop"]);
    }
}

/*
 * Loads "ShopMaster", keyed by shop item id, with eleven columns per row describing the item's
 * type, texts, cost, link, action, bonus data and icon type. Queries filter the table by shop
 * type, by buy type or by action. Icons come from a static instance that Awake sets, so a
 * DShopMaster component must have awoken before GetIcon or GetSocMedIcon is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CShopMasterKey
{
    public string id;

    public CShopMasterKey(string[] data)
    {
        this.id = data[0];
    }

    public CShopMasterKey(string id)
    {
        this.id = id;
    }
}

public class CShopMasterValue
{
    public string shopType;
    /// <summary>
    /// title and description are localization ids.
    /// </summary>
    public int title;
    public int description;
    public string buyType;
    public int buyValue;
    public string shopLink;
    public string action;
    /// <summary>
    /// Stored as raw text; parsing it is left to the caller.
    /// </summary>
    public string bonusJSON;
    public string iconType;
    public string additionalDesc;

    public CShopMasterValue(string[] data)
    {
        this.shopType = data[1];
        this.title = System.Convert.ToInt32(data[2]);
        this.description = System.Convert.ToInt32(data[3]);
        this.buyType = data[4];
        this.buyValue = System.Convert.ToInt32(data[5]);
        this.shopLink = data[6];
        this.action = data[7];
        this.bonusJSON = data[8];
        this.iconType = data[9];
        // Each row needs at least 11 columns, or indexing throws IndexOutOfRangeException and
        // aborts the load.
        this.additionalDesc = data[10];
    }
}

public class CShopMasterComparer : IEqualityComparer<CShopMasterKey>
{
    public bool Equals(CShopMasterKey x, CShopMasterKey y)
    {
        return x.id == y.id;
    }
    public int GetHashCode(CShopMasterKey obj)
    {
        return obj.id.GetHashCode();
    }
}

public class DShopMaster : MonoBehaviour
{
    public static Dictionary<CShopMasterKey, CShopMasterValue> shopTable = new Dictionary<CShopMasterKey, CShopMasterValue>(new CShopMasterComparer());

    public CSpriteRespository[] shopIcons;
    public CSpriteRespository[] socMedIcons;

    private static DShopMaster instance = null;

    private void Awake()
    {
        instance = this;
    }

    public static void LoadData()
    {
        shopTable.Clear();
        string text = DData.DecryptData("ShopMaster");
        string[] lines = text.Split(new char[] { '\n', '\r' });
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] data = lines[i].Split(new char[] { '|' });
            // Add throws on a repeated shop id.
            shopTable.Add(new CShopMasterKey(data), new CShopMasterValue(data));
        }
    }

    public static List<CShopMasterKey> GetKeyByType(string shopType)
    {
        // Returns new key objects; an unknown type gives an empty list.
        return shopTable.Where(s => s.Value.shopType == shopType).Select(s => s.Key).ToList();
    }

    public static List<CShopMasterKey> GetKeyByTypeAndBuyType(string shopType, string buyType)
    {
        // Both strings must match exactly.
        return shopTable.Where(s => s.Value.shopType == shopType && s.Value.buyType == buyType).Select(s => s.Key).ToList();
    }

    public static CShopMasterValue GetShopMasterValueByAction(string action)
    {
        // Returns the first match in dictionary enumeration order, or null when no item has that
        // action.
        return shopTable.Values.FirstOrDefault(s => s.action == action);
    }

    public static CSpriteRespository GetIcon(string shopId)
    {
        // First throws InvalidOperationException when no icon matches, unlike the null-returning
        // icon lookups elsewhere, so callers must pass an id that has an icon.
        return instance.shopIcons.First(s => s.name == shopId);
    }

    public static CSpriteRespository GetSocMedIcon(string socMedKey)
    {
        // Also throws when no social media icon has that name.
        return instance.socMedIcons.First(s => s.name == socMedKey);
    }
}

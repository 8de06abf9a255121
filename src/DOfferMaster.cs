/*
 * Loads "OfferMaster", keyed by offer id, and selects which offers are available right now. Each
 * row's action links it to the custom-action limits and to icon lists. GetAvailOfferIds combines
 * the table with live counters from CJobOffer.instance and CCustomAction.instance, so those must
 * exist before it is called. Icon lookups use a static instance that Awake sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class COfferMasterKey
{
    public string id;

    public COfferMasterKey(string id)
    {
        this.id = id;
    }
}

public class COfferMasterValue
{
    /// <summary>
    /// Used both as the custom-action name checked for remaining rewards and, by callers, as the
    /// name for icon lookups.
    /// </summary>
    public string action;
    public string bonus;
    public int desc;
    public string iconKey;
    public int rewardDesc1;
    public int rewardDesc2;
    public bool isEtc;
    public int dailyLimit;

    public COfferMasterValue(string[] data)
    {
        this.action = data[1];
        this.bonus = data[2];
        this.desc = System.Convert.ToInt32(data[3]);
        this.iconKey = data[4];
        this.rewardDesc1 = System.Convert.ToInt32(data[5]);
        this.rewardDesc2 = System.Convert.ToInt32(data[6]);
        // Offers with this flag are only offered when GetAvailOfferIds is called with
        // isPlayedSufficient true.
        this.isEtc = System.Convert.ToBoolean(data[7]);
        // The number of times per day an offer may be shown; it is compared against the offer's
        // counter.
        this.dailyLimit = System.Convert.ToInt32(data[8]);
    }
}

public class COfferMasterComparer : IEqualityComparer<COfferMasterKey>
{
    public bool Equals(COfferMasterKey x, COfferMasterKey y)
    {
        return x.id == y.id;
    }
    public int GetHashCode(COfferMasterKey obj)
    {
        return obj.id.GetHashCode();
    }
}

public class DOfferMaster : MonoBehaviour
{
	public static Dictionary<COfferMasterKey, COfferMasterValue> offerMasterTable = new Dictionary<COfferMasterKey, COfferMasterValue>(new COfferMasterComparer());

	public CSpriteRespository[] bigIcons;
	public CSpriteRespository[] smallIcons;

	private static DOfferMaster instance = null;

	private void Awake()
	{
		instance = this;
	}

	public static void LoadData()
	{
		offerMasterTable.Clear();
		string text = DData.DecryptData("OfferMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated offer id.
			offerMasterTable.Add(new COfferMasterKey(data[0]), new COfferMasterValue(data));
		}
	}

	public static string[] GetAllOferIds()
	{
		// Lists every loaded offer id, with no filtering.
		return offerMasterTable.Keys.Select(k => k.id).ToArray();
	}

	/// <summary>
	/// An offer qualifies only if it passes all three tests: it is not restricted by isEtc (or play
	/// is sufficient), its counter is still below dailyLimit (a limit of 3 with a counter of 3
	/// excludes it), and its action has a reward left. The result is a new list, which is empty
	/// when nothing qualifies.
	/// </summary>
	public static List<string> GetAvailOfferIds(bool isPlayedSufficient)
	{
		return (from o in offerMasterTable
		        where (isPlayedSufficient || !o.Value.isEtc)
		            && CJobOffer.instance.GetOfferCounter(o.Key.id) < o.Value.dailyLimit
		            && CCustomAction.instance.HasRemainingReward(o.Value.action)
		        select o.Key.id).ToList();
	}

	public static CSpriteRespository GetBigIconRepository(string action)
	{
		// Returns null when no big icon is named after the action.
		return instance.bigIcons.FirstOrDefault(r => r.name == action);
	}

	public static CSpriteRespository GetSmallIconRepository(string action)
	{
		// Returns null when no small icon is named after the action.
		return instance.smallIcons.FirstOrDefault(r => r.name == action);
	}
}

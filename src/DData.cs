/*
 * Loads every master data table at startup. LoadData calls each table's static LoadData in turn,
 * ending with localization. DecryptData supplies their text from Resources/Data and gives an empty
 * string when the asset is missing.
 */
using UnityEngine;
using System.IO;

public class DData : MonoBehaviour
{
	public static DData instance;

	void Awake()
	{
		// Unlike the UI singletons, every Awake overwrites instance, so the last one to run wins.
		instance = this;
	}

	public void LoadData()
	{
		DAchievement.LoadData();
		DBonusMaster.LoadData();
		DChat.LoadData();
		DChatPerson.LoadData();
		DConstant.LoadData();
		DCustomAction.LoadData();
		DHelp.LoadData();
		DLocation.LoadData();
		DLocationReq.LoadData();
		DLoveCurrency.LoadData();
		DMerchandise.LoadData();
		DMerchandiseMaster.LoadData();
		DMerchandiseReveal.LoadData();
		DMiniGameReward.LoadData();
		DMiniGames.LoadData();
		DMission.LoadData();
		DOfferMaster.LoadData();
		DPlayer.LoadData();
		DPlayerProp.LoadData();
		DPropMaster.LoadData();
		DRewardJSON.LoadData();
		DShopMaster.LoadData();
		DSouvenir.LoadData();
		DSouvenirBonus.LoadData();
		DSouvenirBonusMaster.LoadData();
		DSouvenirMaster.LoadData();
		DSpinRewardMaster.LoadData();
		DStatistic.LoadData();
		DSuperstar.LoadData();
		DTalkingChara.LoadData();
		DTutorialDialog.LoadData();
		DTutorialGuiding.LoadData();
		DTutorialMaskObject.LoadData();
		DTutorialMaster.LoadData();
		DTutorialObject.LoadData();
		DViewer.LoadData();
		DViewerMaster.LoadData();
		DLocalization.LoadDataAllOnly();
	}

	// Master data ships as plain text in Resources/Data (no cipher is known, so none is applied).
	public static string DecryptData(string name)
	{
		TextAsset asset = Resources.Load<TextAsset>("Data/" + name);
		// An empty string lets a table loader run with no rows instead of failing on a null asset.
		return asset == null ? string.Empty : asset.text;
	}
}

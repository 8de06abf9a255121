/*
 * Maps the Escape key, which Unity also raises for the Android back button, onto the menu stack.
 * Each press either closes the top popup through CUIMenu or, when no popup is open, opens the exit
 * confirmation. A press is ignored while back is disabled or a tutorial is showing. It is also
 * ignored when the top popup is Chat or JobOffer, when a redeem is in progress, or when the cloud
 * save buttons are disabled.
 */
using UnityEngine;

public class CMenuBack : MonoBehaviour 
{
	public static CMenuBack instance = null;
	private bool backEnabled = true;

	void Awake () 
	{
		// Only the first instance registers as the singleton.
		if (instance == null)
		{
			backEnabled = true;
			instance = this;
		}
	}
	
	public void SetBackEnabled(bool value)
	{
		backEnabled = value;
	}
	
	public bool GetBackEnabled(bool value)
	{
		return backEnabled;
	}
	
	void BackPressed() 
	{
		if (!backEnabled) return;

		if (CTutorial.instance.IsShowing()) return;

		string topMenu = CUIMenu.instance.GetTopMostPopup();
		if (topMenu == "Chat" ||
			topMenu == "JobOffer")
			return;

		// Check when menu is redeem
		if (topMenu == "Redeem")
		{
			if (CRedeem.instance.IsRedeeming()) return;
		}
		// check when menu is cloud save
		else if (topMenu == "CloudSave" && !CUIMenu.instance.uiCloudSaveScript.IsButtonEnabled)
		{
			return;
		}

		// An empty top-popup name means no popup is open, so Back offers to exit instead.
		if (topMenu == string.Empty) // open exit game menu
		{
			CUIMenu.instance.AddStack("ExitConfirm");
			CUIMenu.instance.ProcessingStackMenu();
		}
		else // hide current menu
		{
			CUIMenu.instance.PopMenu();
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) BackPressed();
	}
}

/*
 * Covers travel, merchandise crafting, recrafting and upgrades by calling UI handlers through the
 * host and reading CMerchandise, CBonus and CGame. Travel and upgrade tests restart on the same
 * data folder to check that location, travel count, points and levels were saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TravelTests
{
	static void CraftOne(Host h)
	{
		// The first call opens the craft popup. Five down/up pairs on its craft button then finish
		// one craft; the callers' merchandisePoint of 1 is used up by it.
		h.Do("call CUITravel.CraftButtonPointerUp");
		h.Wait(0.5f);
		for (int i = 0; i < 5; i++)
		{
			h.Do("call CUIMerchandisePopup.CraftButtonPointerDown");
			h.Do("call CUIMerchandisePopup.CraftButtonPointerUp");
		}
		h.Wait(1f);
	}

	[Fact]
	public void TravelToUnlockedDestinationResetsAndEarnsPoints()
	{
		string dir = TestGame.NewDataFolder();
		Host h = TestGame.StartInGameplay(dir);
		// Level 15 is below destination 3's Lv.20 requirement, so that destination stays locked.
		CPlayer.instance.level = 15;
		CViewerList.instance.viewerList["Mouse"] = 3;
		double viewerRate = CGame.instance.GetViewerBonusRate();
		// The perk bonus is added after viewerRate was read. The final rate check shows that after
		// travel the rate is back to the value read before the perk.
		CBonus.instance.AddBonusFromJsON("{\"source\":\"perk\",\"id\":\"perks05\",\"type\":\"bn-viewer-up\",\"value\":1,\"duration\":300}");
		h.Do("call CUITravel.TravelButtonPointerUp");
		h.Wait(0.5f);
		h.Do("tap CUITravelPopup.closeImage");
		h.Wait(1f);
		Assert.False(CUIMenu.instance.uiTravelScript.travelPopup.activeSelf);
		Assert.Contains("tapViewerBonusText = \"Your viewers and souvenirs start over\" (hidden)", h.Do("show CUITravelPopup"));
		h.Do("call CUITravel.TravelButtonPointerUp");
		h.Wait(0.5f);
		Assert.Contains("You will earn 3 merchandise points", h.Do("show CUITravelPopup"));
		// Choosing a destination before the selector is opened returns text starting with "no
		// active".
		Assert.StartsWith("no active", h.Do("call CUIDestinationElement#2.ChooseLocation"));
		h.Do("call CUITravelPopup.SelectorButtonPointerUp");
		Assert.Contains("requireLvText = \"Lv.20 Required\"", h.Do("show CUIDestinationElement#3"));

		// The locked destination does not start travel: the scene stays Gameplay.
		h.Do("call CUIDestinationElement#3.ChooseLocation");
		h.Wait(0.1f);
		Assert.Equal("Gameplay", TestGame.Scene);
		h.Do("call CUIDestinationElement#2.ChooseLocation");
		h.Wait(1.1f);
		Assert.Equal("TravelLoading", TestGame.Scene);
		Assert.Contains("etaText = \"ETA: 2 seconds\"", h.Do("show CTravelLoading"));
		h.Wait(3f);
		Assert.Equal("Gameplay", TestGame.Scene);
		Assert.Equal("Bali", CGame.instance.currentLocation);
		// Travel clears the viewer levels and sets merchandisePoint to the 3 points the popup
		// promised.
		Assert.Equal(0, CViewerList.instance.viewerList["Mouse"]);
		Assert.Equal(3d, CMerchandise.instance.merchandisePoint);
		Assert.Equal(viewerRate, CGame.instance.GetViewerBonusRate(), 6);

		TestGame.StartInGameplay(dir);
		Assert.Equal("Bali", CGame.instance.currentLocation);
		Assert.Equal(1, CTravel.instance.GetTravelCount());
		Assert.Equal(3d, CMerchandise.instance.merchandisePoint);
	}

	[Fact]
	public void CraftingRevealsMerchandiseAndAppliesItsBonus()
	{
		Host h = TestGame.StartInGameplay();
		CMerchandise.instance.merchandisePoint = 1;
		CraftOne(h);
		string id = CMerchandise.instance.ownedMerchandise.Keys.Single();
		Assert.Equal(0d, CMerchandise.instance.merchandisePoint);
		Assert.Equal(0.05, CBonus.instance.merchandiseBonusList[id]);
		string shown = h.Do("show CUIMerchandisePopup");
		Assert.Contains("merchandiseTitle = \"" + id.ToUpper() + "\"", shown);
		Assert.Contains("merchandiseImage: " + id, shown);
		Assert.Contains("+5%", shown);

		h.Do("call CUIMerchandisePopup.CloseMerchandiseClicked");
		h.Wait(1f);
		Assert.Equal(0, CUIMenu.instance.GetStackCount());
		Assert.False(CUIMenu.instance.uiMerchandiseScript.merchandisePopup.activeSelf);
	}

	[Fact]
	public void RecraftSwapsForGemsOrAsksForGems()
	{
		Host h = TestGame.StartInGameplay();
		CMerchandise.instance.merchandisePoint = 1;
		CraftOne(h);
		string first = CMerchandise.instance.ownedMerchandise.Keys.Single();
		// Recrafting needs two presses: the first only changes the button to Confirm. The second
		// swaps the item, zeroes its bonus and takes 20 gems (25 to 5).
		CGame.instance.gem = 25;
		h.Do("call CUIMerchandisePopup.RecraftButtonPointerUp");
		Assert.Contains("recraftText = \"Confirm\"", h.Do("show CUIMerchandisePopup"));
		h.Do("call CUIMerchandisePopup.RecraftButtonPointerUp");
		h.Wait(1f);
		Assert.NotEqual(first, CMerchandise.instance.ownedMerchandise.Keys.Single());
		Assert.Equal(0d, CBonus.instance.merchandiseBonusList[first]);
		Assert.Equal(5, CGame.instance.gem);

		// With 5 gems left a third recraft cannot be paid for and opens BuyGem.
		h.Do("call CUIMerchandisePopup.RecraftButtonPointerUp");
		Assert.Equal("BuyGem", CUIMenu.instance.GetTopMostPopup());
	}

	[Fact]
	public void UpgradeTakesPointsUntilMax()
	{
		string dir = TestGame.NewDataFolder();
		Host h = TestGame.StartInGameplay(dir);
		CMerchandise.instance.AddNewMerchandise("Bunbu Pin");
		CMerchandise.instance.merchandisePoint = 3;
		h.Wait(0.1f);
		// Each upgrade costs one point and adds 0.05 to the bonus: level 1 goes to 2 (0.1), and 3
		// points go to 2. The next upgrade reaches level 3, which shows MAX.
		h.Do("call CUIMerchandiseElement.OnPointer1Up");
		Assert.Equal(2, CMerchandise.instance.ownedMerchandise["Bunbu Pin"]);
		Assert.Equal(2d, CMerchandise.instance.merchandisePoint);
		Assert.Equal(0.1, CBonus.instance.merchandiseBonusList["Bunbu Pin"]);
		h.Do("call CUIMerchandiseElement.OnPointer1Up");
		Assert.Contains("button1MaxText = \"MAX\"", h.Do("show CUIMerchandiseElement"));

		CMerchandise.instance.merchandisePoint = 10;
		// At MAX the upgrade is refused even with 10 points.
		Assert.False(CUITravel.instance.Button1Press("Bunbu Pin"));
		Assert.Equal(3, CMerchandise.instance.ownedMerchandise["Bunbu Pin"]);

		TestGame.StartInGameplay(dir);
		Assert.Equal(3, CMerchandise.instance.ownedMerchandise["Bunbu Pin"]);
	}

	[Fact]
	public void UpgradeRefusedWithoutEnoughPoints()
	{
		TestGame.StartInGameplay();
		CMerchandise.instance.AddNewMerchandise("Bunbu Pin");
		// 0.5 points is less than the one-point cost, so both the level and the points stay
		// unchanged.
		CMerchandise.instance.merchandisePoint = 0.5;
		Assert.False(CUITravel.instance.Button1Press("Bunbu Pin"));
		Assert.Equal(1, CMerchandise.instance.ownedMerchandise["Bunbu Pin"]);
		Assert.Equal(0.5, CMerchandise.instance.merchandisePoint);
	}
}

/*
 * Drives the shop, gem purchases and the wheel spin through the host's text commands ("call",
 * "show", "tap", "pause") and checks component state and the field dumps that "show" returns. Shop
 * tests start in Gameplay, open bottom tab 4 and a shop tab, then find items among the active
 * CUIShopElement entries by key. Spin and promo tests write WheelSpin.dat or Shop.dat into a fresh
 * data folder before starting, so saved timestamps lie in the past or the future. Element numbers
 * sent to the host are 1-based, and ElementOf produces them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Bottom tab 4 opens the shop, then the given shop tab is chosen. The 1s wait lets the tab
	/// switch finish before callers read elements. A null dir lets StartInGameplay create a new
	/// folder.
	/// </summary>
	static Host OpenShopTab(int tab, string dir = null)
	{
		Host host = TestGame.StartInGameplay(dir);
		host.Do("call CUIBot.TabClicked 4");
		host.Do("call CUIShop.ShopTabClicked " + tab);
		host.Wait(1f);
		return host;
	}

	static int ElementOf(string key)
	{
		// Gives the 1-based position of the first active element with this key, matching
		// "CUIShopElement#n". A missing or hidden key gives FindIndex's -1 plus 1, which is 0.
		return Array.FindIndex(CUIShop.instance.shopElements, e => e.shopKey == key && e.gameObject.activeSelf) + 1;
	}

	static void Tap(Host host, string target)
	{
		// Down is sent before up because the button reacts to the pair. The wait lets any popup it
		// opens appear.
		host.Do("call " + target + "PointerDown");
		host.Do("call " + target + "PointerUp");
		host.Wait(1f);
	}

	[Fact]
	public void TabsListTheirItemsAndThePromoShowsDiscountThenCountdown()
	{
		Host host = OpenShopTab(0);
		// Tab 0 shows exactly these four keys, in this order.
		Assert.Equal(new[] { "gem01", "gem02", "gem03", "pack01" }, CUIShop.instance.shopElements.Where(e => e.gameObject.activeSelf).Select(e => e.shopKey));
		Assert.Contains("buttonText1 = \"$0.01\"", host.Do("show CUIShopElement#1"));

		host.Do("call CUIShop.ShopTabClicked 1");
		host.Wait(1.1f);
		string promo = CShop.instance.promoItemId;
		Assert.Equal(4, CUIShop.instance.shopElements.Count(e => e.gameObject.activeSelf));
		Assert.Contains("discText = \"50%\"\n", host.Do("show CUIShopElement#" + ElementOf(promo)));
		// Picks whichever of perks01 and perks05 is not the promo. The discount label must be
		// hidden on that element.
		Assert.Contains("discText = \"\" (hidden)", host.Do("show CUIShopElement#" + ElementOf(promo == "perks01" ? "perks05" : "perks01")));
		string title = CLocalization.instance.GetStringWithID(DShopMaster.shopTable[new CShopMasterKey(promo)].title);
		Assert.Equal("Promo: 50% off " + title + "!", CUIShop.instance.specialPromoText.text);

		// Once the promo is used, the banner switches to a countdown. The 1.1s wait lets the text
		// refresh.
		CShop.instance.UsePromo();
		host.Wait(1.1f);
		Assert.StartsWith("Next promo in 23h 59m", CUIShop.instance.specialPromoText.text);

		host.Do("call CUIShop.ShopTabClicked 2");
		Assert.Equal(8, CUIShop.instance.shopElements.Count(e => e.gameObject.activeSelf));
		Assert.Contains("title = \"WATCH VIDEO (5 LEFT)\"", host.Do("show CUIShopElement#1"));
	}

	[Fact]
	public void PerkGoesThroughConfirmTakesGemsAndAppliesItElseBuyGemOpens()
	{
		Host host = OpenShopTab(1);
		string promo = CShop.instance.promoItemId;
		// The promo takes 50% off, so the expected price is half of buyValue. Integer division
		// floors it: a buyValue of 25 gives 12.
		int price = DShopMaster.shopTable[new CShopMasterKey(promo)].buyValue / 2;
		Tap(host, "CUIShopElement#" + ElementOf(promo) + ".Button");
		Assert.Contains("buttonBuyText = \"" + price + "\"", host.Do("show CUIShopConfirmPopup"));
		// A new folder starts with no gems, so buying opens BuyGem above the confirm popup.
		// Closing BuyGem must bring ShopConfirm back to the top.
		host.Do("call CUIShopConfirmPopup.ButtonBuyPointerUp");
		host.Wait(1f);
		Assert.Equal("BuyGem", CUIMenu.instance.GetTopMostPopup());
		Assert.True(CUIMenu.instance.uiBuyGemPopupScript.popup.activeSelf);
		host.Do("call CUIMenuBuyGem.CloseButtonPointerUp");
		host.Wait(1f);
		Assert.Equal("ShopConfirm", CUIMenu.instance.GetTopMostPopup());

		// The confirm popup is still open, so after 100 gems are granted the same button buys. The
		// price is taken, the perk is applied, the promo is spent and the popup stack empties.
		host.Do("call CGame.UpdateGemValue 100");
		host.Do("call CUIShopConfirmPopup.ButtonBuyPointerUp");
		host.Wait(1f);
		Assert.Equal(100 - price, CGame.instance.gem);
		Assert.True(CBonus.instance.perkBonusList[promo] > 0);
		Assert.False(CShop.instance.CanBuyPromo());
		Assert.Equal(0, CUIMenu.instance.GetStackCount());
	}

	[Fact]
	public void GemPackFailsUnpaidAndFreeItemsRunTheirActions()
	{
		Host host = OpenShopTab(0);
		Tap(host, "CUIShopElement#1.Button");
		// This product is not marked paid, so after tapping its buy button the gem count stays 0.
		CUIMenu.instance.uiBuyGemPopupScript.InitializeBuyGemPopup(true);
		Tap(host, "CBuyGemElement#1.Buy");
		host.Wait(3f);
		Assert.Equal(0, CGame.instance.gem);

		host.Do("call CUIShop.ShopTabClicked 2");
		Tap(host, "CUIShopElement#" + ElementOf("video01") + ".Button");
		// With no video available an error popup opens. It is popped before the next tap so it
		// cannot catch that tap.
		Assert.Equal("No video is available right now. Please try again later.", CUIMenu.instance.uiErrorScript.errorMessageText.text);
		host.Do("call CUIMenu.PopMenu");
		host.Wait(1f);
		Tap(host, "CUIShopElement#" + ElementOf("tw01") + ".Button");
		host.Wait(3f);
		// tw01 grants 5 gems and opens its link. A second tap after it shows CLAIMED grants
		// nothing more.
		Assert.Equal(5, CGame.instance.gem);
		Assert.Equal("https://twitter.com/melnelio", Application.openedUrls.Last());
		Assert.Contains("buttonText1 = \"CLAIMED\"", host.Do("show CUIShopElement#" + ElementOf("tw01")));
		Tap(host, "CUIShopElement#" + ElementOf("tw01") + ".Button");
		host.Wait(3f);
		Assert.Equal(5, CGame.instance.gem);

		Tap(host, "CUIShopElement#" + ElementOf("fb01") + ".Button");
		Tap(host, "CUIShopElement#" + ElementOf("fb01") + ".Button");
		host.Wait(3f);
		// Two taps on fb01 bring the total from 5 to 25, so that item is worth 20, and it then
		// reads DONE.
		Assert.Equal(25, CGame.instance.gem);
		Assert.Contains("buttonText1 = \"DONE\"", host.Do("show CUIShopElement#" + ElementOf("fb01")));
	}

	[Fact]
	public void PaidPackIsGrantedOwnedAndRestoredAfterRestart()
	{
		string dir = TestGame.NewDataFolder();
		Host host = OpenShopTab(0, dir);
		// Only products marked paid succeed. The two grants together come to 550 gems, and the
		// pack then shows OWNED.
		UnityPurchasing.MarkPaidForTest("com.mineria.bdt.gem01");
		UnityPurchasing.MarkPaidForTest("com.mineria.bdt.starterpack");
		Tap(host, "CUIShopElement#1.Button");
		Tap(host, "CUIShopElement#4.Button");
		host.Wait(4f);
		Assert.Equal(550, CGame.instance.gem);
		Assert.Contains("buttonText1 = \"OWNED\"", host.Do("show CUIShopElement#4"));
		host.Do("pause");

		host = OpenShopTab(0, dir);
		// After a restart on the same folder, pack01 can be bought again until a restore marks it
		// owned.
		Assert.True(CShop.instance.CheckCanBuyShopElement("pack01"));
		host.Do("call CUIMenuSetting.RestorePurchasePointerUp");
		Assert.False(CShop.instance.CheckCanBuyShopElement("pack01"));
	}

	[Fact]
	public void WheelSpinsToTheSegmentUnderTheArrowGivesItAndCostsRise()
	{
		string dir = TestGame.NewDataFolder();
		Host host = TestGame.StartPastTutorial(dir);
		Assert.True(CWheelSpin.instance.uiFreeSpinScript.freeSpinIcon.activeSelf);
		host.Do("tap CUIFreeSpin.freeSpinImage");
		host.Wait(1f);
		Assert.Contains("buttonText = \"FREE SPIN\"", host.Do("show CUIMenuSpin"));

		// Seed 3 fixes the spin result, which every later check expects to be Spin02.
		UnityEngine.Random.InitState(3);
		host.Do("call CUIMenuSpin.SpinButtonClicked");
		host.Wait(1f);
		Assert.Contains("infoText = \"Spinning", host.Do("show CUIMenuSpin"));
		host.Wait(10f);
		CUIMenuSpin spin = CUIMenu.instance.uiSpinScript;
		// The 8 segments are 45° each. Adding 22.5° puts each segment's centre at the middle of
		// its index band. Example: z = 50 gives (72.5 % 360) / 45 = 1.61, so index 1, which is
		// Spin02.
		int segment = (int)(((spin.spinArea.localEulerAngles.z + 22.5f) % 360f) / 45f);
		Assert.Equal("Spin02", new[] { "Spin05", "Spin02", "Spin03", "Spin06", "Spin04", "Spin07", "RandomPerk", "Spin08" }[segment]);
		string shown = host.Do("show CUIMenuSpin");
		Assert.Contains("infoImage: Spin02", shown);
		Assert.Contains("infoText = \"5 Gems\"", shown);
		Assert.Contains("buttonText = \"SPIN 3\"", shown);
		Assert.Empty(spin.GetSpinRewardQueue());
		Assert.False(CWheelSpin.instance.AnyFreeSpin());

		host.Do("call CUIMenuSpin.CloseSpinClicked");
		host.Wait(3f);
		// The spin's 5 gems are credited only when the spin menu closes.
		Assert.Equal(5, CGame.instance.gem);
		host.Do("call CUIFreeSpin.FreeSpinClicked");
		host.Wait(1f);
		Assert.Contains("infoText = \"Next free spin in 3h 59m\"", host.Do("show CUIMenuSpin"));
		host.Do("call CUIMenuSpin.SpinButtonClicked");
		// The free spin is used up, so this spin costs the 3 shown on the button: 5 - 3 = 2. The
		// next cost shown is 5.
		Assert.Equal(2, CGame.instance.gem);
		host.Wait(11f);
		Assert.Contains("buttonText = \"SPIN 5\"", host.Do("show CUIMenuSpin"));

		host.Do("pause");
		// Pausing schedules notification 1002 about four hours ahead. The check uses > 14300
		// rather than 14400 to allow for time spent in the test.
		Assert.Contains(LocalNotification.scheduled, n => n.id == 1002 && n.delaySeconds > 14300);
		host = TestGame.StartInGameplay(dir);
		Assert.Equal(5, CWheelSpin.instance.GetSpinGemCost());
		Assert.False(CWheelSpin.instance.AnyFreeSpin());
		Assert.False(CWheelSpin.instance.uiFreeSpinScript.freeSpinIcon.activeSelf);
	}

	[Fact]
	public void FreeSpinComesBackWhenTheIntervalEnds()
	{
		string dir = TestGame.NewDataFolder();
		DateTime due = DateTime.UtcNow.AddSeconds(8);
		// The last free spin is set 14400s before `due`, so a free spin should return about 8s
		// after start. The thread sleep plus the 9s wait cover that moment.
		WriteWheelSpin(dir, due.AddSeconds(-14400), 0);
		Host host = TestGame.StartPastTutorial(dir);
		Assert.False(CWheelSpin.instance.uiFreeSpinScript.freeSpinIcon.activeSelf);
		System.Threading.Thread.Sleep(due - DateTime.UtcNow + TimeSpan.FromSeconds(0.5));
		host.Wait(9f);
		Assert.True(CWheelSpin.instance.AnyFreeSpin());
		Assert.True(CWheelSpin.instance.uiFreeSpinScript.freeSpinIcon.activeSelf);
	}

	[Fact]
	public void PaidSpinGivesItsRewardWhenTheCostResetsMidSpin()
	{
		string dir = TestGame.NewDataFolder();
		// A cost addition of 2 and a last reset 3s short of a day ago make the cost reset fall
		// during the spin. The spin costs 5 and Spin02 pays 5, so the gems stay at 10.
		WriteWheelSpin(dir, DateTime.UtcNow, 0, 2, DateTime.UtcNow.AddSeconds(3 - 86400).ToBinary());
		Host host = TestGame.StartPastTutorial(dir);
		CGame.instance.UpdateGemValue(10);
		host.Do("call CUIFreeSpin.FreeSpinClicked");
		host.Wait(1f);
		Assert.Contains("buttonText = \"SPIN 5\"", host.Do("show CUIMenuSpin"));
		UnityEngine.Random.InitState(3);
		host.Do("call CUIMenuSpin.SpinButtonClicked");
		host.Wait(11f);
		Assert.Contains("infoImage: Spin02", host.Do("show CUIMenuSpin"));
		Assert.Equal(10, CGame.instance.gem);
	}

	[Fact]
	public void ClockSetBackIsCaughtByShopAndSpin()
	{
		string dir = TestGame.NewDataFolder();
		DateTime later = DateTime.UtcNow.AddDays(1);
		// Promo and free-spin dates a day in the future must be refused as a clock set back.
		File.WriteAllText(Path.Combine(dir, "Shop.dat"), "{\"promoItemId\":\"perks01\",\"promoDiscount\":0.5,\"lastPromoDate\":" + later.ToBinary() + ",\"isPromoUsed\":false}");
		WriteWheelSpin(dir, later, 0);
		Host host = OpenShopTab(1, dir);
		Assert.False(CShop.instance.CanBuyPromo());
		Assert.Equal("Promo unavailable. Check your device clock.", CUIShop.instance.specialPromoText.text);
		Assert.Contains("discText = \"\" (hidden)", host.Do("show CUIShopElement#1"));
		Assert.True(CWheelSpin.instance.isCheat);
		Assert.False(CWheelSpin.instance.AnyFreeSpin());
	}

	static void WriteWheelSpin(string dir, DateTime lastFreeSpin, int quota, int costAddition = 0, long lastReset = 0)
	{
		// Writes fields in the order the save reader expects. They are the last free spin as
		// DateTime binary, the quota, a zero int, the cost addition, the last reset
		// (DateTime.MinValue when 0 is passed) and one more DateTime.MinValue.
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(dir, "WheelSpin.dat"))))
		{
			w.Write(lastFreeSpin.ToBinary());
			w.Write(quota);
			w.Write(0);
			w.Write(costAddition);
			w.Write(lastReset == 0 ? DateTime.MinValue.ToBinary() : lastReset);
			w.Write(DateTime.MinValue.ToBinary());
		}
	}
}

/*
 * Drives a running game through Host text commands to check temporary bonuses, chats and job
 * offers. Each test starts a session past the tutorial and waits for gameplay. It then calls game
 * methods directly or by "call" commands, and asserts on the singleton instances and on text read
 * back with "show". Restart saves, quits and starts a new Host on the same persistent data path,
 * so a test can check what a reload keeps. The "wait" times sit on either side of the intervals
 * the assertions expect, such as a chat icon that is off at 100 s and on by 125 s.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BonusTests
{
	/// <summary>
	/// The seed defaults to 1 and is passed on to StartPastTutorial; some tests pass 3 instead.
	/// </summary>
	static Host StartGameplay(int seed = 1)
	{
		return WaitGameplay(TestGame.StartPastTutorial(null, seed));
	}

	static Host WaitGameplay(Host h)
	{
		// Advances one second at a time, at most 60 times, until CChat.instance exists, then one
		// more second; if CChat never appears the Host is still returned and later asserts fail.
		for (int i = 0; i < 60 && CChat.instance == null; i++) h.Do("wait 1");
		h.Do("wait 1");
		return h;
	}

	static Host Restart(Host h)
	{
		// Data is saved explicitly before "quit", and the new Host reads the same
		// Application.persistentDataPath, so the reloaded game sees this state.
		CPermanentStorage.instance.SaveData();
		h.Do("quit");
		return WaitGameplay(Host.Start(Application.persistentDataPath));
	}

	[Fact]
	public void TemporaryBonusRaisesRateShowsAndExpires()
	{
		Host h = StartGameplay();
		// Baseline rate; later checks compare against it to 6 decimal places.
		double rate = CGame.instance.GetTapBonusRate();
		// A perk bonus of type bn-tap-up with value 1, lasting 10 s: the tap rate must rise by
		// exactly 1 and perkBonusList must hold 1 under perks01.
		CBonus.instance.AddBonusFromJsON("{\"source\":\"perk\",\"id\":\"perks01\",\"type\":\"bn-tap-up\",\"value\":1,\"duration\":10}");
		Assert.Equal(rate + 1d, CGame.instance.GetTapBonusRate(), 6);
		Assert.Equal(1d, CBonus.instance.perkBonusList["perks01"]);
		Assert.True(Object.FindObjectOfType<CUIBonusHiglight>().gameObject.activeSelf);
		// With the value-1 tap bonus active, the first balloon rect is expected to read x2 and to
		// be ticking.
		h.Do("call CUIBonusBaloon.ShowBonusBaloon tap \"\"");
		Assert.Equal("x2", CUIBonusBaloon.instance._bonusRects[0]._bonusText.text);
		Assert.True(CUIBonusBaloon.instance._bonusRects[0].IsBonusTicking);
		// The gem balloon, relocalize and update-by-type calls only run the code: no assert checks
		// their effect.
		h.Do("call CUIBonusBaloon.ShowBonusBaloon gem \"\"");
		h.Do("call CUIBonusBaloon.LocalizeBaloonText");
		h.Do("call CUIBonusBaloon.UpdateBonusBaloonWithType bn-tap-up");

		// Right after the reload the 10 s bonus is still in the rate, so its remaining time is
		// expected to carry across the restart.
		h = Restart(h);
		Assert.Equal(rate + 1d, CGame.instance.GetTapBonusRate(), 6);
		// 11 s passes the 10 s duration: the rate is back at baseline, the perk entry stays in the
		// list with value 0 rather than being removed, and no bonus notification remains.
		h.Do("wait 11");
		Assert.Equal(rate, CGame.instance.GetTapBonusRate(), 6);
		Assert.Equal(0d, CBonus.instance.perkBonusList["perks01"]);
		Assert.Empty(CUIBonusNotification.instance.bonusNotificationList);
	}

	[Fact]
	public void ChatShowsAfterIntervalAndAcceptAppliesIt()
	{
		Host h = StartGameplay();
		// The chat icon is expected off at 100 s and on by 125 s, which brackets the chat
		// interval.
		h.Do("wait 100");
		Assert.False(CChat.instance.uiChatScript.chatIcon.activeSelf);
		h.Do("wait 25");
		Assert.True(CChat.instance.uiChatScript.chatIcon.activeSelf);
		h.Do("call CUIChat.ShowChatPopup");
		// The chat's uiBonusType decides which of the checks below applies.
		CChatElement chat = CChat.instance.chatElement;
		Assert.Contains(chat.personName, h.Do("show CUIChatPopup"));

		double lovePoint = CGame.instance.lovePoint;
		int gem = CGame.instance.gem;
		// Accept is pressed twice, 0.2 s apart. In the gem+ case the exact total shows that the
		// second press applied nothing more.
		h.Do("call CUIChatPopup.AcceptButtonPointerUp");
		h.Do("wait 0.2");
		h.Do("call CUIChatPopup.AcceptButtonPointerUp");
		h.Do("wait 3");
		Assert.False(CChat.instance.isShowPopup);
		// An lp- chat may leave love points unchanged, hence <=. Any other type must land in
		// chatBonusList under chat.type, equal to chat.effect.
		if (chat.uiBonusType == "lp+") Assert.True(CGame.instance.lovePoint > lovePoint);
		else if (chat.uiBonusType == "lp-") Assert.True(CGame.instance.lovePoint <= lovePoint);
		else if (chat.uiBonusType == "gem+") Assert.Equal(gem + (int)chat.effect, CGame.instance.gem);
		else Assert.Equal(chat.effect, CBonus.instance.chatBonusList[chat.type], 6);

		// the next chat comes after its interval, unless a showing job offer holds it back
		h.Do("wait 125");
		Assert.True(CChat.instance.uiChatScript.chatIcon.activeSelf || CJobOffer.instance.IsShowing());
	}

	[Fact]
	public void ChatGemAcceptTakesGemsOrAsksToBuyAndDeclineAppliesNothing()
	{
		Host h = StartGameplay(3);
		h.Do("wait 125");
		h.Do("call CUIChat.ShowChatPopup");
		// Subtracting the current count leaves exactly 0 gems, so the gem button must open BuyGem
		// instead of paying.
		CGame.instance.UpdateGemValue(-CGame.instance.gem);
		h.Do("call CUIChatPopup.GemButtonPointerUp");
		Assert.Equal("BuyGem", CUIMenu.instance.GetTopMostPopup());
		h.Do("call CUIMenu.PopMenu");
		h.Do("wait 1");

		// With 6 gems, two presses leave 3: a single charge of 3, with nothing taken by the second
		// press.
		CGame.instance.UpdateGemValue(6);
		h.Do("call CUIChatPopup.GemButtonPointerUp");
		h.Do("wait 0.2");
		h.Do("call CUIChatPopup.GemButtonPointerUp");
		Assert.Equal(3, CGame.instance.gem);
		h.Do("wait 1");
		Assert.Equal(0, CUIMenu.instance.GetStackCount());

		h.Do("wait 125");
		h.Do("call CUIChat.ShowChatPopup");
		// The notification count is taken before declining; an unchanged count and gem total show
		// that declining applied no bonus.
		int count = CUIBonusNotification.instance.bonusNotificationList.Count;
		h.Do("call CUIChatPopup.DeclineButtonPointerUp");
		h.Do("wait 3");
		Assert.Equal(0, CUIMenu.instance.GetStackCount());
		Assert.Equal(3, CGame.instance.gem);
		Assert.Equal(count, CUIBonusNotification.instance.bonusNotificationList.Count);
	}

	[Fact]
	public void JobOfferShowsAcceptsAndCountsDaily()
	{
		Host h = StartGameplay(3);
		// the buy-gem popup seen first keeps its own localized flag
		h.Do("call CUIMenuBuyGem.InitializeBuyGemPopup True");
		// a showing chat holds the offer back: the player declines chats meanwhile
		for (int i = 0; i < 100 && !CJobOffer.instance.uiJobOfferScript.offerIcon.activeSelf; i++)
		{
			if (CChat.instance.uiChatScript.chatIcon.activeSelf)
			{
				h.Do("call CUIChat.ShowChatPopup");
				h.Do("call CUIChatPopup.DeclineButtonPointerUp");
			}
			// The loop runs up to 100 steps of 5 s, 500 s in all, before the assert below fails.
			h.Do("wait 5");
		}
		Assert.True(CJobOffer.instance.uiJobOfferScript.offerIcon.activeSelf);
		h.Do("call CUIJobOffer.OnPointerUp");
		string offerId = CJobOffer.instance.offerId;
		Assert.True(CJobOffer.instance.uiJobOfferPopupScript.gameObject.activeSelf);
		// Opening the popup counts one showing for this offer id.
		Assert.Equal(1, CJobOffer.instance.GetOfferCounter(offerId));
		Assert.Equal("Job offer", CJobOffer.instance.uiJobOfferPopupScript.popupTitle.text);
		// The offer's action decides the path: a VideoAds offer must end in an Error popup, and
		// any other must open its custom action's webUrl and use up that reward.
		COfferMasterValue offer = DOfferMaster.offerMasterTable[new COfferMasterKey(offerId)];

		h.Do("call CUIJobOfferPopup.AcceptButtonPointerUp");
		if (offer.action == "VideoAds")
		{
			Assert.Equal("Error", CUIMenu.instance.GetTopMostPopup());
		}
		else
		{
			Assert.Contains(DCustomAction.customActionTable[new CCustomActionKey(offer.action)].webUrl, Application.openedUrls);
			Assert.False(CCustomAction.instance.HasRemainingReward(offer.action));
			// The pause and resume pair, then one second, must close the popup.
			h.Do("pause");
			h.Do("resume");
			h.Do("wait 1");
			Assert.False(CJobOffer.instance.uiJobOfferPopupScript.gameObject.activeSelf);

			// shown again: a second Accept after the 2 s lock only closes it
			CJobOffer.instance.offerId = offerId;
			h.Do("call CJobOffer.ShowOfferPopup");
			h.Do("call CUIJobOfferPopup.AcceptButtonPointerUp");
			// The URL count is taken after the first Accept; the Accept 2.5 s later must add none.
			int opened = Application.openedUrls.Count;
			h.Do("wait 2.5");
			h.Do("call CUIJobOfferPopup.AcceptButtonPointerUp");
			h.Do("wait 1");
			Assert.Equal(opened, Application.openedUrls.Count);
			Assert.False(CJobOffer.instance.uiJobOfferPopupScript.gameObject.activeSelf);
		}
	}

	[Fact]
	public void VideoOfferWithoutVideoShowsErrorAndDeclineCloses()
	{
		Host h = StartGameplay();
		// Offer01 is expected to take the video path here, so Accept raises Error.
		CJobOffer.instance.offerId = "Offer01";
		h.Do("call CJobOffer.ShowOfferPopup");
		h.Do("call CUIJobOfferPopup.AcceptButtonPointerUp");
		Assert.Equal("Error", CUIMenu.instance.GetTopMostPopup());
		// After the error is popped and the waits pass, Decline closes the offer popup and resets
		// offerId to an empty string.
		h.Do("call CUIMenu.PopMenu");
		h.Do("wait 1");
		h.Do("wait 3");
		h.Do("call CUIJobOfferPopup.DeclineButtonPointerUp");
		h.Do("wait 1");
		Assert.False(CJobOffer.instance.uiJobOfferPopupScript.gameObject.activeSelf);
		Assert.Equal(string.Empty, CJobOffer.instance.offerId);

		// a save from before a data update: same number of offers, one id no longer in the data
		CJobOffer.instance.offerCounterDict.Remove("Offer02");
		CJobOffer.instance.offerCounterDict.Add("OfferGone", new CJobOfferCounter());
		h = Restart(h);
		CJobOffer.instance.offerId = "Offer02";
		h.Do("call CJobOffer.ShowOfferPopup");
		// Offer02 was dropped from the save, so once it is shown after the reload it gets a fresh
		// counter of 1.
		Assert.Equal(1, CJobOffer.instance.GetOfferCounter("Offer02"));
	}

	[Fact]
	public void BonusJsonStacksAndOverrides()
	{
		StartGameplay();
		string json = "[{\"source\":\"chat\",\"id\":\"Booming Topic\",\"type\":\"bn-viewer-up\",\"value\":0.5,\"duration\":30}]";
		// A chat bonus array is not a gem offer, while an object whose type is gem+ is.
		Assert.False(CBonus.instance.BonusJSONIsGemOffer(json));
		Assert.True(CBonus.instance.BonusJSONIsGemOffer("{\"type\":\"gem+\",\"value\":5}"));
		// The duration is read even though the object sits inside a JSON array.
		Assert.Equal(30, CJSONUtil.GetIntValueFromKey(json, "duration"));
		CBonus.instance.AddBonusFromJsON(json);
		// The override sets value to 0.25 for the second add, and both adds stack under one id:
		// 0.5 + 0.25 = 0.75, in the viewer total and in chatBonusList.
		CBonus.instance.AddBonusFromJsON(json, new Dictionary<string, object> { { "value", 0.25 } });
		Assert.Equal(0.75, CBonus.instance.GetTotalBonusByBonusType("viewer"), 6);
		Assert.Equal(0.75, CBonus.instance.chatBonusList["Booming Topic"], 6);
		// Removing 0.5 from the same source and id leaves 0.75 - 0.5 = 0.25 in the viewer total.
		CBonus.instance.RemoveTemporaryBonus("chat", "Booming Topic", 0.5, true);
		Assert.Equal(0.25, CBonus.instance.GetTotalBonusByBonusType("viewer"), 6);
	}
}

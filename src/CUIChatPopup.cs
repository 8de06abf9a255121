/*
 * Shows the current chat message in a popup and applies one choice per showing. Accept calls
 * ApplyChatEffect with 1 and decline with 0. The gem button, shown only when the chat row's isGood
 * is set, spends GetChatGemCost gems for the configured multiplier, or pushes the buy-gem popup
 * when gems fall short. Each choice pops the CUIMenu stack, which plays the hide animation;
 * HideChatPopup then clears CChat's popup flag and lets CUIMenu show the next popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIChatPopup : MonoBehaviour
{
	public Text popupTitle;
	public Text personNameText;
	public Text text1;
	public Text text2;
	public GameObject heartImage;
	public GameObject gemImage;

	public Image acceptButtonImage;
	public Text acceptButtonText;
	public GameObject gemButton;
	public Image gemButtonImage;
	public Text gemButtonText;
	public Text gemCostText;
	public Image declineButtonImage;
	public Text declineButtonText;

	public Animator animator;

	/// <summary>
	/// Read from the CHAT_GEM_MULTIPLIER constant on every showing, or 2 when the constant is
	/// missing; the same value goes into the gem button text and into ApplyChatEffect.
	/// </summary>
	private double gemMultiplier;

	/// <summary>
	/// Reset on each showing and set by the first choice that goes through, so further taps during
	/// the hide animation only restore the button color.
	/// </summary>
	private bool isChatHandled;

	public void ShowChatPopup()
	{
		if(!DConstant.GetDoubleValueOf("CHAT_GEM_MULTIPLIER", out gemMultiplier))
			gemMultiplier = 2d;

		popupTitle.text = CLocalization.instance.GetStringWithID(325020001).ToUpper();
		acceptButtonText.text = CLocalization.instance.GetStringWithID(325020002).ToUpper();
		gemButtonText.text = CLocalization.instance.GetStringWithID(325020003).Replace("[Mult]", gemMultiplier.ToString()).ToUpper();
		declineButtonText.text = CLocalization.instance.GetStringWithID(325020004).ToUpper();

		CChat.instance.UpdateChatMessage();
		CChatElement chatElement = CChat.instance.chatElement;
		CChatValue chatValue = DChat.chatTable[new CChatKey(chatElement.type)];

		personNameText.text = chatElement.personName;
		text1.text = chatElement.text1;
		text2.text = chatElement.text2;
		heartImage.SetActive(chatValue.isHeart);
		gemImage.SetActive(chatValue.isGem);
		gemButton.SetActive(chatValue.isGood);
		gemCostText.text = CChat.instance.GetChatGemCost().ToString();

		isChatHandled = false;

		CConst.instance.popupBlackbox.SetActive(true);
		gameObject.SetActive(true);
		animator.Play("Chat-Popup");
	}

	public void PlayHideAnim()
	{
		animator.Play("Chat-Hide");
	}

	public void HideChatPopup()
	{
		CChat.instance.isShowPopup = false;
		gameObject.SetActive(false);
		CUIMenu.instance.ProcessingStackMenu();
	}

	public void AcceptButtonPointerUp()
	{
		acceptButtonImage.color = CConst.instance.whiteEnabled;
		if(isChatHandled)
			return;

		isChatHandled = true;
		CSound.instance.PlaySfx("Button-Click");
		CChat.instance.ApplyChatEffect(1d);
		CUIMenu.instance.PopMenu();
	}

	public void GemButtonPointerUp()
	{
		gemButtonImage.color = CConst.instance.whiteEnabled;
		if(isChatHandled)
			return;

		CSound.instance.PlaySfx("Button-Click");

		// When gems are short, isChatHandled stays false and the chat popup stays on the stack
		// under the buy-gem popup, so the player can tap again after buying.
		int gemCost = CChat.instance.GetChatGemCost();
		if(CGame.instance.gem >= gemCost)
		{
			isChatHandled = true;
			CGame.instance.UpdateGemValue(-gemCost);
			CChat.instance.ApplyChatEffect(gemMultiplier, true);
			CUIMenu.instance.PopMenu();
		}
		else
		{
			CUIMenu.instance.uiBuyGemPopupScript.InitializeBuyGemPopup(true);
			CUIMenu.instance.AddStack("BuyGem");
			CUIMenu.instance.ProcessingStackMenu();
		}
	}

	public void DeclineButtonPointerUp()
	{
		declineButtonImage.color = CConst.instance.whiteEnabled;
		if(isChatHandled)
			return;

		isChatHandled = true;
		CSound.instance.PlaySfx("Button-Click");
		CChat.instance.ApplyChatEffect(0d);
		CUIMenu.instance.PopMenu();
	}
}

/*
 * Shows an incoming-chat icon with a sound when it appears and dims it while pressed. On click it
 * hides the icon, restores its colors and opens the chat popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CUIChat : MonoBehaviour {
	public GameObject chatIcon;
	public Image chatIconImage;
	public Image iconImage;

	public bool IsActiveInHierarchy() {
		return chatIcon.activeInHierarchy;
	}

	public void SetActiveChatIcon(bool status) {
		// The sound plays only when the icon goes from hidden to shown, so repeated calls stay
		// silent.
		if (status && !chatIcon.activeInHierarchy) {
			CSound.instance.PlaySfx("Chat-Incoming");
		}
		chatIcon.SetActive(status);
	}

	public void ChatPointerDown() {
		chatIconImage.color = CConst.instance.whiteDisabled;
		iconImage.color = CConst.instance.whiteDisabled;
	}

	public void ShowChatPopup() {
		CSound.instance.PlaySfx("Button-Click");
		SetActiveChatIcon(false);
		chatIconImage.color = CConst.instance.whiteEnabled;
		iconImage.color = CConst.instance.whiteEnabled;
		CChat.instance.ShowChatPopup();
	}
}

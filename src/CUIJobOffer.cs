/*
 * Shows a job-offer icon with a notification sound and dims it while pressed. On release it
 * restores the color and opens the offer popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CUIJobOffer : MonoBehaviour {
	public GameObject offerIcon;
	public Image offerIconImage;
	#region Public Available Methods

	public bool IsActiveInHierarchy() {
		return offerIcon.activeInHierarchy;
	}

	public void SetActiveOfferIcon(bool value) {
		offerIcon.SetActive(value);
		// Unlike the chat icon, the sound plays on every call with true, even if the icon is
		// already showing. The color reset undoes any dimming left from a press.
		if (value) {
			CSound.instance.PlaySfx("JobOffer-Notification");
			offerIconImage.color = CConst.instance.whiteEnabled;
		}
	}

	public void OnPointerDown() {
		offerIconImage.color = CConst.instance.whiteDisabled;
	}

	public void OnPointerUp() {
		CSound.instance.PlaySfx("Button-Click");
		offerIconImage.color = CConst.instance.whiteEnabled;
		CJobOffer.instance.ShowOfferPopup();
	}

	#endregion Public Available Methods
}

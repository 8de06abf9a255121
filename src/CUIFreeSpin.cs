/*
 * Toggles the free-spin icon. Clicking queues a "Spin" menu, processes the menu stack, hides the
 * icon and undoes the pressed dimming.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIFreeSpin : MonoBehaviour {
	public GameObject freeSpinIcon;
	public Image freeSpinImage;

	public void UpdateFreeSpinIcon(bool value) {
		freeSpinIcon.SetActive(value);
	}

	public void FreeSpinPointerDown() {
		freeSpinImage.color = CConst.instance.whiteDisabled;
	}

	public void FreeSpinClicked() {
		CSound.instance.PlaySfx("Button-Click");
		CUIMenu.instance.AddStack("Spin");
		CUIMenu.instance.ProcessingStackMenu();
		UpdateFreeSpinIcon(false);
		freeSpinImage.color = CConst.instance.whiteEnabled;
	}
}

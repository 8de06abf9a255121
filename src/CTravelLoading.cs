/*
 * Shows a travel screen for a fixed wait, then loads the Gameplay scene. Start fills the
 * destination name into the loading text and gives the globe a random starting roll. It then
 * starts two coroutines that run side by side. One counts the ETA text down once per second. The
 * other plays the take-off sound, waits the same constant, sets the travel flag and begins the
 * async scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class CTravelLoading : MonoBehaviour {
	#region CONST


	private const float WAITING_TIME = 3.5f;

	#endregion

	public Transform worldTransform;
	public Vector3 rotateSpeed;
	public CLoadingText loadingTextScript;

	#region ETA TEXT
	public Text etaText;
	private string etaStr;
	private string secondStr;
	#endregion

	// Use this for initialization
	void Start () {
		var loadingTextInit = CLocalization.instance.GetStringWithID(400000001);
		etaStr = CLocalization.instance.GetStringWithID(400000002);
		secondStr = CLocalization.instance.GetStringWithID(400000003);

		var destination = DLocation.locationTable[new CLocationKey(CPersistentDynamicData.destination)];
		loadingTextInit = loadingTextInit.Replace("[Destination]", CLocalization.instance.GetStringWithID(destination.displayId));

		loadingTextScript.SetInitialWord(string.Format(loadingTextInit));
		loadingTextScript.enabled = true;

		worldTransform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));

		StartCoroutine(UpdateETAText());
		StartCoroutine(LoadGameplay());
	}

	IEnumerator LoadGameplay() {
		CLocalization.instance.ResetLocalizeContentGroups();

		CSound.instance.PlaySfx("TravelAnimation-TakeOff", 0f, false);
		yield return new WaitForSeconds(WAITING_TIME);

		CPersistentDynamicData.hasTravel = true;
		SceneManager.LoadSceneAsync("Gameplay");
	}

	IEnumerator UpdateETAText() {
		var substraction = 0f;
		while (true) {
			// The cast truncates toward zero, so with 3.5 the loop shows 3, 2, 1, 0 and then 0
			// again (from -0.5), and stops at -1.5; the scene load begins at 3.5 s, while the
			// final 0 would still be showing.
			var time = (int)(WAITING_TIME - substraction);

			if (time < 0)
				yield break;

			substraction += 1;
			etaText.text = string.Format("{0}: {1} {2}", etaStr, time, secondStr);
			yield return new WaitForSeconds(1);
		}
	}

	void Update()
	{
		worldTransform.Rotate(rotateSpeed * Time.deltaTime);
	}
}

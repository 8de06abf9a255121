using UnityEngine;

public class COpenAppOrUrl : MonoBehaviour {
	public static COpenAppOrUrl instance = null;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	public void OpenAppOrUrl(string appUri, string webUrl) {
#if UNITY_ANDROID && !UNITY_EDITOR
		Application.OpenURL(appUri);
#else
		Application.OpenURL(webUrl);
#endif
	}
}

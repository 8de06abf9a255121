using UnityEngine;
using UnityEngine.UI;

public class CLoadingText : MonoBehaviour
{
	public Text loadingText;
	public float dotTime = 0.3f;

	private string initialWord = string.Empty;
	private float currentTick = 0.0f;
	private int dotCount = 0;

	public void SetInitialWord(string word)
	{
		initialWord = word;
		dotCount = 0;
		loadingText.text = initialWord;
	}

	// The word is followed by one to three dots, one more each dotTime.
	void Update()
	{
		currentTick += Time.deltaTime;
		if (currentTick >= dotTime)
		{
			currentTick = 0.0f;
			dotCount = (dotCount + 1) % 4;
			loadingText.text = initialWord + new string('.', dotCount);
		}
	}
}

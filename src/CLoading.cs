/*
 * Drives the boot screen. Start sets up ads, saved data, social and Facebook services, and then
 * Update runs a LoadingStep state machine on every frame while spinning the light object. The
 * machine first settles the language. It uses a stored one, or the language popup picks one and
 * reports the next step through its delegate. It then reveals the bar and loads the next scene
 * asynchronously. Activation is held back until loading is done and either a wait has passed or a
 * rewarded ad is available.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CLoading : MonoBehaviour
{
	public CFBHandler fbScript;
	public CLoadingText loadingTextScript;
	public float loadingTime;
	public Transform circleLightObject;
	public float rotateSpeed;
	public Image barImage;
	/// <summary>
	/// Seconds spent waiting after the scene reached the 0.9 ready point; it only starts counting
	/// from there.
	/// </summary>
	float currentTick = 0.0f;
	/// <summary>
	/// Null until START_LOADING first runs; whether it is null decides if a frame starts the load
	/// or polls it.
	/// </summary>
	AsyncOperation asyncOperation = null;
	
	Texture2D tex;
	private bool splashScreenHidden;
	private float splashScreenTimeout;
	
	[SerializeField]
	public GameObject barObjects;
	[SerializeField]
	public GameObject loadingObects;
	
	public CUIMenuLanguageLoading uiMenuLanguageLoadingScript;
	
	/// <summary>
	/// Longest wait before activation; it is replaced from the LOADING_STALL_FOR_ADS constant when
	/// the animation phase ends.
	/// </summary>
	private float idleWaitingTime = 2.0f;
	private float chekcLanguageDelayTime = 1.0f;
	private float animStartedDelayTIme = 2.0f;
	private float currentTickCheckLanguage = 0.0f;
	private float currentTickAnimStarted = 0.0f;
	
	private LoadingStep currentLoadingStep;

	void Start ()
	{
		LeanTween.init(800);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		CAdsManager.instance.InitAdsManager();
		DData.instance.LoadData();

		// The language popup reports its choice by calling UpdateLoadingStep, so the state machine
		// resumes from whichever step it passes.
		uiMenuLanguageLoadingScript.delegateFunction = UpdateLoadingStep;
		CSocial.instance.InitSocial();
		fbScript.InitFacebook();
		// Set directly, so the state machine runs from the first Update; the pixel-reading
		// coroutine below is the other way this flag gets set.
		splashScreenHidden = true;
	}
	
	public void UpdateLoadingStep(LoadingStep loadingStep)
	{
		currentLoadingStep = loadingStep;
	}
	
	// Main Update
	void Update()
	{
		circleLightObject.Rotate(0, 0, rotateSpeed * Time.deltaTime);
		if (splashScreenHidden)
		{
			if (currentLoadingStep == LoadingStep.NONE)
			{
				DLocalization.LoadDataAllOnly();
				// The language decision waits one second of frames, and the step stays NONE until
				// then.
				currentTickCheckLanguage += Time.deltaTime;
				if (currentTickCheckLanguage >= chekcLanguageDelayTime)
				{
					if (PlayerPrefs.HasKey("ACTIVE_LANGUAGE"))
					{
						currentLoadingStep = LoadingStep.START_ANIM;
					}
					else 
					{
						uiMenuLanguageLoadingScript.ShowLanguagePopup();
						// The machine then idles in SHOW_LANGUAGE until the popup's delegate sets
						// another step.
						currentLoadingStep = LoadingStep.SHOW_LANGUAGE;
					}
				}
			}
			else if (currentLoadingStep == LoadingStep.START_ANIM)
			{
				// Runs for one frame only: it applies the chosen language, reveals the bar and
				// moves on.
				DLocalization.UpdateData(CLocalization.instance.activeLanguage);
				barObjects.SetActive(true);
				loadingObects.SetActive(true);
				currentLoadingStep = LoadingStep.ANIM_STARTED;
			}
			else if (currentLoadingStep == LoadingStep.ANIM_STARTED)
			{
				// The counter is raised after the check, so the move happens on the first frame
				// that starts with 2 s or more already counted.
				if (currentTickAnimStarted >= animStartedDelayTIme)
				{
					DConstant.GetFloatValueOf("LOADING_STALL_FOR_ADS", out idleWaitingTime);
					currentLoadingStep = LoadingStep.START_LOADING;
				}
				currentTickAnimStarted += Time.deltaTime;
			}
			else if (currentLoadingStep == LoadingStep.START_LOADING)
			{
				// Load Scene
				if (asyncOperation == null)
				{
					// Random.Range with ints excludes the upper bound, so the key is
					// LOADING_TEXT1, 2 or 3.
					string loadingKey = string.Format("LOADING_TEXT{0}", Random.Range(1, 4));
					int loadingTextId = 100000001;
					DConstant.GetIntValueOf(loadingKey, out loadingTextId);
					loadingTextScript.SetInitialWord(CLocalization.instance.GetStringWithID(loadingTextId));
					loadingTextScript.enabled = true;
					
					// The ComicStrip scene is loaded until COMIC_SHOWN has been saved; after that
					// Gameplay loads directly.
					if (!PlayerPrefs.HasKey("COMIC_SHOWN"))
					{
						asyncOperation = SceneManager.LoadSceneAsync("ComicStrip");
						// Holding activation stops the scene from switching in as soon as it
						// loads, and Unity then parks progress at 0.9.
						asyncOperation.allowSceneActivation = false;
					}
					else
					{
						asyncOperation = SceneManager.LoadSceneAsync("Gameplay");
						asyncOperation.allowSceneActivation = false;
					}
				}
				
				// Check Load Scene
				else
				{
					// 0.9 is where Unity stops progress while activation is held, so this means
					// loading is done.
					if (asyncOperation.progress >= 0.9f)
					{
						// Example: with idleWaitingTime 3 and no rewarded ad available, the scene
						// activates about 3 s after reaching 0.9. An available ad activates it on
						// the first such frame.
						if (currentTick >= idleWaitingTime || CAdsManager.instance.IsRVAdsAvailable())
						{
							asyncOperation.allowSceneActivation = true;
						}
						currentTick += Time.deltaTime;
					}
					// Adding 0.1 maps the held 0.9 to a full bar; for example, progress 0.45 shows
					// a fill of 0.55.
					float progress = asyncOperation.progress + 0.1f;
					if (progress > 1.0f) progress = 1.0f;
					barImage.fillAmount = progress;
				}
			}
		}
	}
	
	/// <summary>
	/// Once per frame, after rendering, checks whether one screen pixel has a full red channel. If
	/// so it marks the splash screen hidden; otherwise it starts itself again.
	/// </summary>
	IEnumerator ReadPixelsFromScreen() {
     
		// Wait until all frame rendering is done
		yield return new WaitForEndOfFrame();
       
		// Reads the pixel at the horizontal centre and y 0, which is the bottom row in Unity
		// screen coordinates, into texel 0,0 of tex.
		int width = Screen.width;
		int height = Screen.height;

		// Take the screenshot
		tex.ReadPixels(new Rect(width/2, 0, 1, 1), 0, 0);
		tex.Apply();
       
		Color pixelColor = tex.GetPixel(0, 0);
		if (pixelColor.r == 1.0f)
		{
			onSplashScreenHidden();
		}
		else
		{
			StartCoroutine(ReadPixelsFromScreen());
		}
	}
	
	void onSplashScreenHidden()
	{
		splashScreenHidden = true;
	}
}

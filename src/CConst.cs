/*
 * Scene singleton holding inspector-assigned colors and sprites, plus tuning values loaded from
 * DConstant with built-in defaults. Awake keeps the first instance, loads the constants and
 * computes the screen scale factors. The static storage paths are filled by LoadPath, which save
 * code calls when IsPathLoaded is false, before it builds file paths.
 */
using UnityEngine;

public class CConst : MonoBehaviour {
	public double MIN_THRESH = 0.00001;
	// Text color
	public static CConst instance;
	public Color whiteEnabled;
	public Color whiteDisabled;
	public Color whiteTransparent;
	public Color purpleButtonYellow;
	public Color purpleButtonDisabledLight;
	public Color purpleButtonDisabledDark;
	public Color yellowButtonBrownLight;
	public Color yellowButtonBrownDark;
	public Color yellowButtonDisabledLight;
	public Color yellowButtonDisabledDark;
	public Color brownEnabled2;
	public Color brownDisabled2;
	public Color redEnabled;
	public Color redDisabled;
	public Color blueDisabled;
	public Color greenDisabled;
	public Color transparent;

	public Sprite buttonPurpleActive;
	public Sprite buttonPurpleInactive;
	public Sprite buttonYellowActive;
	public Sprite buttonYellowInactive;
	public Sprite buttonx10PurpleActive;
	public Sprite buttonx10PurpleInactive;
	public Sprite buttonx10YellowActive;
	public Sprite buttonx10YellowInactive;
	public Sprite gemActive;
	public Sprite gemInactive;
	public Sprite gemInactiveGreen;
	public Sprite videoActive;
	public Sprite videoInactive;
	public Sprite thunderActive;
	public Sprite thunderInactive;
	public Sprite redHeart;
	public Sprite purpleHeart;
	public Sprite yellowHeart;
	public Sprite redMerchandisePoint;
	public Sprite purpleMerchandisePoint;
	// Shop Button
	public Sprite buttonPurplev2Active;
	public Sprite buttonPurplev2Inactive;
	public Sprite buttonGreenActive;
	public Sprite buttonGreenInactive;
	public Sprite buttonGreenv2Active;
	public Sprite buttonGreenv2Inactive;
	public Sprite buttonRedActive;
	// Chat Button
	public Sprite chatButtonBlueActive;
	public Sprite chatButtonRedActive;
	public Sprite chatButtonRedInactive;
	public Sprite chatButtonGreenActive;
	public Sprite chatButtonGreenInactive;
	public Sprite chatGemActive;
	public Sprite chatGemInactive;
	public Sprite chatVideoActive;
	public Sprite chatVideoInactive;
	public Sprite arrowUpSprite, arrowDownSprite;
	public Sprite propCircleActive, propCircleDefault;
	public Sprite tabLeftActive, tabLeftInactive;
	public Sprite tabMidActive, tabMidInactive;
	public Sprite tabRightActive, tabRightInactive;
	public GameObject popupBlackbox;

	//entire screen scaling
	public float screenWidthFactor;
	public float screenHeightFactor;
	public WaitForEndOfFrame waitForEndofFrame = new WaitForEndOfFrame();

	// Storage Path
	public static string internalPath = string.Empty;
	public static string externalPath = string.Empty;

	// Others
	public const int cSecondPerMinute = 60, cSecondPerHour = 3600;
	public float minDragThreshold;
	public float quickTapGap;
	public int quickTapCountToShow;
	public float criticalLoveSpeed;
	public float normalLoveSpeed;

	void Awake(){
		if(instance == null){
			instance = this;
			LoadConst();
			CalculateScreenFactor();

		}
	}

	void LoadConst(){
		float valueFloat; int valueInt;

		// Each tuning value falls back to its built-in default when the constant is missing.
		if(DConstant.GetFloatValueOf("MIN_DRAG_THRESHOLD",out valueFloat)){minDragThreshold = valueFloat;}
		else{minDragThreshold = 5;}

		if(DConstant.GetFloatValueOf("QUICKTAP_GAP",out valueFloat)){quickTapGap = valueFloat;}
		else{quickTapGap = 0.5f;}

		if(DConstant.GetIntValueOf("QUICKTAP_COUNTTOSHOW",out valueInt)){quickTapCountToShow = valueInt;}
		else{quickTapCountToShow = 3;}

		if(DConstant.GetFloatValueOf("CRITICAL_LOVE_SPEED",out valueFloat)){criticalLoveSpeed = valueFloat;}
		else{criticalLoveSpeed = 15;}

		if(DConstant.GetFloatValueOf("NORMAL_LOVE_SPEED",out valueFloat)){normalLoveSpeed = valueFloat;}
		else{normalLoveSpeed = 10;}
	}

	void CalculateScreenFactor(){

		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		// Scales to a height of 1280 units, so both factors come out equal to 1280 divided by the
		// screen height. For example, 1080x1920 gives desiredWidth 720 and both factors 0.667.
		float desiredWidth = screenWidth * 1280 / screenHeight;
		float desiredHeight = 1280;

		screenWidthFactor = desiredWidth / screenWidth;
		screenHeightFactor = desiredHeight / screenHeight;
	}

	public static bool IsPathLoaded(){
		// Needs both paths. LoadPath only substitutes a fallback for the internal path, so an
		// empty external path keeps this false, and LoadPath runs again on the next check.
		return internalPath.Length != 0 && externalPath.Length != 0;
	}

	public static void LoadPath(){
		// Asks the current Android activity, through a Java storage helper, for both paths; the
		// using blocks release the Java references.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity")){
				using(AndroidJavaClass jc2 = new AndroidJavaClass("com.mineria.utils.Storage")){
					internalPath = jc2.CallStatic<string>("GetInternalStoragePath", currentActivity);
					externalPath = jc2.CallStatic<string>("GetExternalStoragePath", currentActivity);
				}
			}
		}

		if(internalPath.EndsWith("/")) internalPath = internalPath.Substring(0, internalPath.Length - 1);
		if(externalPath.EndsWith("/")) externalPath = externalPath.Substring(0, externalPath.Length - 1);

		// An empty internal path, or one containing "error" in any case, falls back to
		// Application.persistentDataPath.
		if(internalPath.Length == 0 || internalPath.ToLower().Contains("error")) internalPath = Application.persistentDataPath;
	}

}

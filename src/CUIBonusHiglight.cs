/*
 * Queues bonus type strings and plays them one at a time as a three-layer animation: a rotating
 * light, a bouncing icon that then flies onto a top-bar element, and an arrow. Update works as a
 * state machine. In DISABLED it takes the next queued entry, and in each PRE_ state it starts
 * coroutines and moves to the matching running state. The icon coroutines move the state on to
 * PRE_HIGHLIGHT, PRE_VANISH and DISABLED when they finish. Each layer keeps one coroutine handle,
 * so starting a new phase stops that layer's previous coroutine. The object deactivates itself
 * when idle with an empty queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CUIBonusHiglight : MonoBehaviour {
	/// <summary>
	/// Only Update and the icon coroutines change this state; the light and arrow coroutines never
	/// advance it, so the icon timings alone pace the sequence.
	/// </summary>
	private UIBonusHighlightAnimState highlightState = UIBonusHighlightAnimState.DISABLED;

	public RectTransform rectTransform;

	public RectTransform lightRectTransform;
	public RectTransform iconRectTransform;
	public UnityEngine.UI.Image iconImage;
	public RectTransform arrowRectTransform;
	public UnityEngine.UI.Image arrowImage;

	public CSpriteRespository[] iconRepo;
	public Sprite[] arrowRepo;

	/// <summary>
	/// FIFO of waiting highlights, deduplicated by type in AddBonusElement; the entry being played
	/// has already been removed from it.
	/// </summary>
	private List<HighlightQueueData> highlightQueueList = new List<HighlightQueueData>();
	/// <summary>
	/// A copy of the queue head taken by Update; CalculateRefPosition and the icon highlight and
	/// vanish coroutines read its target position.
	/// </summary>
	private HighlightQueueData activeQueueData = null;

	public Transform[] highlightIcons;

	private Coroutine lightCoroutine = null;

	private Coroutine iconCoroutine = null;

	private Coroutine arrowCoroutine = null;

	/// <summary>
	/// Maps each type to an index into highlightIcons (the flight target) and to the index handed
	/// to CUITop after vanishing; AddBonusElement with a type missing here throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, int> highlightIconsDict = new Dictionary<string, int>() {
		{ "bn-viewer-up", 1 },
		{ "bn-souvenir-up", 1 },
		{ "bn-viewer-down", 1 },
		{ "bn-souvenir-down", 1 },

		{ "bn-tap-auto", 0 },
		{ "bn-tap-up", 0 },
		{ "bn-tap-down", 0 },

		{ "bn-critmult-up", 2 },
		{ "bn-critchance-up", 2 },
	};

	#region Animation lighting rotating

	/// <summary>
	/// Zero scale hides the light until the entrance coroutine grows it.
	/// </summary>
	private void ResetLightAnim() {
		StopLightAnim();
		lightRectTransform.localScale = Vector2.zero;
	}

	private void StopLightAnim() {
		if (lightCoroutine != null) {
			StopCoroutine(lightCoroutine);
			lightCoroutine = null;
		}
	}

	/// <summary>
	/// After the delay, the light grows linearly from scale 0 to 1 over entranceDuration while
	/// turning rotationSpeed degrees per frame. It then spins at full scale forever, until
	/// StopLightAnim ends it.
	/// </summary>
	private IEnumerator StartLightEntranceAnim(float entranceDuration, float rotationSpeed, float delay = 0f) {
		yield return new WaitForSeconds(delay);

		lightRectTransform.localScale = Vector3.zero;

		float tick = 0f;
		while (tick < entranceDuration) {
			lightRectTransform.Rotate(Vector3.forward * rotationSpeed);
			lightRectTransform.localScale = Vector3.one * (tick / entranceDuration);

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		lightRectTransform.localScale = Vector3.one;
		while (true) {
			lightRectTransform.Rotate(Vector3.forward * rotationSpeed);
			yield return CConst.instance.waitForEndofFrame;
		}
	}

	/// <summary>
	/// Shrinks from whatever scale the light has reached, so it also works when the entrance was
	/// cut short mid-grow. For example, a start scale of 1 with a 0.4 s duration gives 0.5 at 0.2
	/// s.
	/// </summary>
	private IEnumerator StartLightHideAnim(float hideDuration, float rotationSpeed) {
		float startScale = lightRectTransform.localScale.x;

		float tick = 0f;
		while (tick < hideDuration) {
			lightRectTransform.Rotate(Vector3.forward * rotationSpeed);
			lightRectTransform.localScale = Vector3.one * (startScale - (startScale * tick / hideDuration));

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		lightRectTransform.localScale = Vector3.zero;
	}

	#endregion

	#region Animation icon zoom-distribution

	/// <summary>
	/// Restores position, rotation, scale and an opaque colour, so the previous entry's vanish fade
	/// and shrink do not carry over.
	/// </summary>
	private void ResetIconAnim() {
		StopIconAnim();
		iconRectTransform.localEulerAngles = Vector3.zero;
		iconRectTransform.localScale = Vector3.one;
		iconRectTransform.localPosition = Vector3.zero;
		iconImage.color = Color.white;
	}

	private void StopIconAnim() {
		if (iconCoroutine != null) {
			StopCoroutine(iconCoroutine);
			iconCoroutine = null;
		}
	}

	/// <summary>
	/// Scales this component's whole GameObject from 1 up to scaleUpValue and back down, each over
	/// scaleUpDuration, then plays jumpCount hops. Each hop rises and rotates, then falls back. The
	/// rotation direction alternates, and height and duration are multiplied by jumpReducePerc
	/// after each hop. With Update's arguments there are two hops: 30 units and 10° over 0.25 s
	/// each way, then 28.5 units and -10° over 0.2375 s.
	/// </summary>
	private IEnumerator StartIconEntranceAnim(
		float scaleUpDuration, 
		float scaleUpValue, 
		float jumpDuration, 
		float jumpDistance, 
		float jumpReducePerc, 
		float jumpCount, 
		float rotationValue, 
		float delay = 0f
	) {
		yield return new WaitForSeconds(delay);

		float counter = 0f;

		float targetJumpY = jumpDistance;
		float targetRotationValue = rotationValue;
		float targetDuration = jumpDuration;

		float tick = 0f;

		// scale up
		while (tick < scaleUpDuration) {
			gameObject.transform.localScale = Vector3.one + (Vector3.one * (scaleUpValue - 1f) * tick / scaleUpDuration);

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tick = 0f;
		// The up loop stops before tick reaches the duration, so the down phase starts from the
		// scale actually reached.
		Vector3 startScale = gameObject.transform.localScale;
		float currentScaleX = gameObject.transform.localScale.x;

		// scale down
		while (tick < scaleUpDuration) {
			gameObject.transform.localScale = startScale - (Vector3.one * (currentScaleX - 1f) * tick / scaleUpDuration);			

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		Vector2 currentPosition = Vector2.zero;
		iconRectTransform.anchoredPosition = currentPosition;

		Vector3 currentRotation = Vector3.zero;
		iconRectTransform.localEulerAngles = currentRotation;

		while (counter < jumpCount) {
			//increase position y and rotation
			tick = 0f;
			currentPosition = Vector2.zero;
			float factor;

			while (tick < targetDuration) { 
				factor = tick / targetDuration;

				currentPosition.y = targetJumpY * factor;
				iconRectTransform.anchoredPosition = currentPosition;

				currentRotation.z = targetRotationValue * factor;
				iconRectTransform.localEulerAngles = currentRotation;

				tick += Time.deltaTime;
				yield return CConst.instance.waitForEndofFrame;
			}

			tick = 0f;
			// The peak reached is captured so the descent interpolates from it back to zero.
			float currentY = currentPosition.y;
			float currentRotationZ = currentRotation.z;

			//decrease position y and rotation
			while (tick < targetDuration) {
				factor = tick / targetDuration;

				currentPosition.y = currentY * (1f - factor);
				iconRectTransform.anchoredPosition = currentPosition;

				currentRotation.z = currentRotationZ * (1f - factor);
				iconRectTransform.localEulerAngles = currentRotation;

				tick += Time.deltaTime;
				yield return CConst.instance.waitForEndofFrame;
			}

			targetRotationValue = -targetRotationValue;
			targetJumpY *= jumpReducePerc;
			targetDuration *= jumpReducePerc;

			counter += 1f;

			yield return CConst.instance.waitForEndofFrame;
		}

		// Hands control back to Update, which starts the highlight phase on its next frame.
		highlightState = UIBonusHighlightAnimState.PRE_HIGHLIGHT;
		iconRectTransform.localPosition = Vector2.zero;
		iconRectTransform.localEulerAngles = Vector3.zero;

		yield break;
	}

	/// <summary>
	/// Moves the icon in world space from its centred start toward the target element. The target
	/// is re-read every frame, so the path follows the element if it moves. Progress is linear: at
	/// half the duration the icon is halfway. The coroutine sets PRE_VANISH without a final snap,
	/// because the vanish phase pins the icon to the target anyway.
	/// </summary>
	private IEnumerator StartIconHighlightAnim(float duration) {
		iconRectTransform.localPosition = Vector2.zero;
		iconRectTransform.localEulerAngles = Vector3.zero;

		Vector3 startPos = iconRectTransform.position;

		float tick = 0f;
		while (tick < duration) {
			CalculateRefPosition();

			float timeScale = tick / duration;
			iconRectTransform.position = startPos + ((activeQueueData.refPosition - startPos) * timeScale);

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		highlightState = UIBonusHighlightAnimState.PRE_VANISH;

		yield break;
	}

	/// <summary>
	/// Pins the icon on the target while alpha goes from 1 to 0 and scale from 1 to scale; with the
	/// default 0.4, the halfway point gives alpha 0.5 and scale 0.7.
	/// </summary>
	private IEnumerator StartIconVanishAnimation(float duration, float scale = 0.4f) {
		iconRectTransform.localScale = Vector3.one;

		float tick = 0f;

		float diffScale = 1f - scale;

		Color tmpColor = Color.white;

		while (tick < duration) {
			CalculateRefPosition();
			iconRectTransform.position = activeQueueData.refPosition;

			float timeScale = tick / duration;

			tmpColor.a = 1f - timeScale;
			iconImage.color = tmpColor;

			iconRectTransform.localScale = Vector3.one * (1f - (diffScale * timeScale));
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		// CUITop is notified before the state returns to DISABLED, so the next queued entry can
		// start no earlier than the following Update.
		CUITop.instance.AfterHighlightCallback(highlightIconsDict[activeQueueData.highlightType], activeQueueData.highlightType);
		highlightState = UIBonusHighlightAnimState.DISABLED;

		tmpColor.a = 0f;
		iconImage.color = tmpColor;

		yield break;		
	}

	#endregion

	#region Animation arrow appear

	/// <summary>
	/// Zero scale hides the arrow until its entrance coroutine sets a scale.
	/// </summary>
	private void ResetArrowAnim() {
		StopArrowAnim();
		arrowRectTransform.localScale = Vector3.zero;
		arrowImage.color = Color.white;
	}

	private void StopArrowAnim() {
		if (arrowCoroutine != null) {
			StopCoroutine(arrowCoroutine);
			arrowCoroutine = null;
		}
	}

	/// <summary>
	/// The arrow jumps to scale 1, then grows to bigMultiplier while alpha drops from 1 to
	/// bigTransparency. It then returns toward scale 1 and full alpha over smallDuration. With
	/// Update's arguments it reaches scale 2 and alpha 0.5 after 0.8 s, then settles back over 0.6
	/// s.
	/// </summary>
	private IEnumerator StartArrowEntranceAnim(float bigDuration, float bigMultiplier, float bigTransparency, float smallDuration, float delay = 0f) {
		yield return new WaitForSeconds(delay);

		Color tmpColor = Color.white;

		float tick = 0f;
		float bigDiffScale = bigMultiplier - 1f;
		float timeFactor;
		while (tick < bigDuration) {
			timeFactor = tick / bigDuration;

			arrowRectTransform.localScale = Vector3.one * (1f + (bigDiffScale * timeFactor));

			tmpColor.a = 1f - ((1f - bigTransparency) * timeFactor);
			arrowImage.color = tmpColor;

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tick = 0f;
		// The scale and alpha actually reached are captured so the second phase eases back from
		// them.
		Vector3 startScale = arrowRectTransform.localScale;
		Vector3 diffScale = startScale - Vector3.one;

		float startAlpha = tmpColor.a;
		float alphaDiff = 1f - tmpColor.a;

		while (tick < smallDuration) {
			timeFactor = tick / smallDuration;

			arrowRectTransform.localScale = startScale - (diffScale * timeFactor);

			tmpColor.a = startAlpha + (alphaDiff * timeFactor);
			arrowImage.color = tmpColor;

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		yield break;
	}

	/// <summary>
	/// Fades from full opacity whatever alpha the entrance left; the scale is not touched.
	/// </summary>
	private IEnumerator StartArrowHideAnim(float hideDuration) {
		Color tmpColor = Color.white;

		float tick = 0f;

		float startAlpha = tmpColor.a;

		while (tick < hideDuration) {
			float timeFactor = tick / hideDuration;

			tmpColor.a = startAlpha - (startAlpha * timeFactor);
			arrowImage.color = tmpColor;

			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tmpColor.a = 0f;
		arrowImage.color = tmpColor;

		yield break;
	}

	#endregion

	/// <summary>
	/// After the app resumes, Update skips this many frames before running the state machine again.
	/// </summary>
	private const int FRAME_DELAY_AFTER_PAUSE = 5;
	private int currentFrameDelay = 0;
	private void OnApplicationPause(bool pause) {
		if (!pause) {
			currentFrameDelay = FRAME_DELAY_AFTER_PAUSE;
		}
	}

	/// <summary>
	/// A type already waiting is ignored, but one currently playing is not in the list and can be
	/// queued again. Activating the GameObject lets Update resume.
	/// </summary>
	public void AddBonusElement(string type) {
		for (int i = 0, iLen = highlightQueueList.Count; i < iLen; ++i) {
			if (highlightQueueList[i].highlightType == type) return;
		}

		HighlightQueueData data = new HighlightQueueData();
		data.highlightType = type;
		data.refElement = highlightIcons[highlightIconsDict[type]];

		highlightQueueList.Add(data);

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Refreshes the cached world position of the active target; does nothing when no entry is
	/// active.
	/// </summary>
	private void CalculateRefPosition() {
		if (activeQueueData != null) {
			activeQueueData.refPosition = activeQueueData.refElement.position;
		}
	}

	/// <summary>
	/// Picks the repository name and arrow sprite from the type. Down types use arrow index 1, and
	/// all others use 0. Every repository whose name matches is applied to iconImage.
	/// </summary>
	private void ApplySprite() {
		string iconName = string.Empty;
		int index = 0;

		switch (activeQueueData.highlightType) {
			case "bn-tap-up":			
				iconName = "tap";
				break;
			case "bn-tap-down":			
				iconName = "tap";
				index = 1;
				break;
			case "bn-tap-auto":			
				iconName = "tap-auto";
				break;
			case "bn-viewer-up":			
				iconName = "viewer";
				break;
			case "bn-viewer-down":			
				iconName = "viewer";
				index = 1;
				break;
			case "bn-souvenir-up":			
				iconName = "souvenir";
				break;
			case "bn-souvenir-down":			
				iconName = "souvenir";
				index = 1;
				break;
			case "bn-critmult-up":			
				iconName = "crit-mult";
				break;
			case "bn-critchance-up":			
				iconName = "crit-chance";
				break;
		}

		for (int i = 0; i < iconRepo.Length; ++i) {
			if (iconRepo[i].name == iconName) {
				iconRepo[i].ApplySpriteRepository(ref iconImage);
			}
		}

		arrowImage.sprite = arrowRepo[index];
	}

	/// <summary>
	/// Types containing "up" or "auto" play the highlight sound, and the rest play the unhighlight
	/// sound.
	/// </summary>
	private void PlayBonusSound() {
		if (activeQueueData.highlightType.Contains("up") || activeQueueData.highlightType.Contains("auto")) {
			CSound.instance.PlaySfx("Bonus-Highlight");
		} else {
			CSound.instance.PlaySfx("Bonus-Unhighlight");
		}
	}

	void Update() {
		// delay cause pause/unpause can't extend duration from itself
		if (currentFrameDelay > 0) {
			currentFrameDelay -= 1;
			return;
		}

		if (highlightState == UIBonusHighlightAnimState.DISABLED) {
			// While any menu is stacked the queue is left untouched, so highlights wait until
			// menus close.
			if (CUIMenu.instance.GetStackCount() > 0) return;

			if (highlightQueueList.Count > 0) {
				// The head is copied into a fresh object and removed, so later queue changes do
				// not affect the playing entry.
				activeQueueData = new HighlightQueueData();
				activeQueueData.highlightType = highlightQueueList[0].highlightType;
				activeQueueData.refElement = highlightQueueList[0].refElement;

				highlightQueueList.RemoveAt(0);

				ApplySprite();

				highlightState = UIBonusHighlightAnimState.PRE_ENTRANCE;
			} else {
				// Idle with nothing queued; AddBonusElement reactivates the object.
				this.gameObject.SetActive(false);
			}
		} else if (highlightState == UIBonusHighlightAnimState.PRE_ENTRANCE) {
			// All three layers are reset before the new entrance coroutines start. The icon begins
			// 0.15 s after the light and arrow.
			ResetLightAnim();
			ResetIconAnim();
			ResetArrowAnim();

			StopLightAnim();
			lightCoroutine = StartCoroutine(StartLightEntranceAnim(0.3f, 12f));

			StopIconAnim();
			iconCoroutine = StartCoroutine(StartIconEntranceAnim(0.4f, 2f, 0.25f, 30f, 0.95f, 2f, 10f, 0.15f));

			StopArrowAnim();
			arrowCoroutine = StartCoroutine(StartArrowEntranceAnim(0.8f, 2f, 0.5f, 0.6f));

			PlayBonusSound();

			highlightState = UIBonusHighlightAnimState.ENTRANCE;
		} else if (highlightState == UIBonusHighlightAnimState.PRE_HIGHLIGHT) {
			StopLightAnim();
			lightCoroutine = StartCoroutine(StartLightHideAnim(0.4f, 12f));

			StopIconAnim();
			iconCoroutine = StartCoroutine(StartIconHighlightAnim(0.5f));

			StopArrowAnim();
			arrowCoroutine = StartCoroutine(StartArrowHideAnim(0.4f));

			highlightState = UIBonusHighlightAnimState.HIGHLIGHT;
		} else if (highlightState == UIBonusHighlightAnimState.PRE_VANISH) {
			StopIconAnim();
			iconCoroutine = StartCoroutine(StartIconVanishAnimation(0.3f));

			highlightState = UIBonusHighlightAnimState.VANISH;
		}
	}
}

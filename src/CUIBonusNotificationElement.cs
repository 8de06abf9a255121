/*
 * Drives one bonus badge on screen: a countdown held in tick and duration, whose ratio fills a
 * bar, and short scale pulses for the badge, icon, effect label and arrow. The public Update*
 * methods set the effect text and the countdown, then pick an animation set through
 * StartAnimation, which first stops any running pulses. DecreaseTick lowers the countdown and
 * UpdateDisplay turns tick/duration into the bar fill. Both hold off while the bar-refill
 * coroutine runs (isRefreshing). DecreaseTick also holds while onlySuperstar is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CUIBonusNotificationElement : MonoBehaviour {
	public string instanceName;
	/// <summary>
	/// Remaining countdown time; duration keeps the starting value so tick/duration gives the bar
	/// fill. Both are -1 in only-superstar mode.
	/// </summary>
	float tick = 0f;
	float duration = 0f;
	double effect;
	bool onlySuperstar; // block bonus running down
	bool isRefreshing; // block the circle
	public bool isGood; // is bonus good or bad?
	public bool pauseWhenPopup;
	public Image barImage;
	public Image arrowImage;
	public RectTransform arrowRectTransform;
	public RectTransform iconRectTransform;
	public RectTransform effectRectTransform;
	public Text effectText;
	public Transform particleTransform;
	public ParticleSystem highlightParticleSystem;

	/// <summary>
	/// Handles of the running coroutines, kept so the Stop* methods can cancel them before a new
	/// animation starts.
	/// </summary>
	Coroutine badgeCoroutine;
	Coroutine iconCoroutine;
	Coroutine arrowCoroutine;
	Coroutine effectCoroutine;
	Coroutine barCoroutine;

	public float GetTick() {
		return tick;
	}

	/// <summary>
	/// After the delay, scales the whole badge linearly from 1 up toward bMult over bDuration, then
	/// back down to 1 over sDuration. For example, with bMult 1.2 and bDuration 0.25, the scale is
	/// 1.1 at tick 0.125.
	/// </summary>
	IEnumerator StartBadgeAnim (float bDuration, float bMult, float sDuration, float delay = 0f) {
		yield return new WaitForSeconds(delay);

		float tick = 0f;
		float currentMultiplier = 1f;

		while (tick < bDuration) {
			currentMultiplier = 1f + (bMult - 1f) * (tick / bDuration);
			transform.localScale = Vector3.one * currentMultiplier;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tick = 0f;
		// The last grow frame ends with tick just under bDuration, so the shrink starts from the
		// scale actually reached, not from bMult.
		float sStartMult = currentMultiplier;

		while (tick < sDuration) {
			currentMultiplier = sStartMult - (sStartMult - 1f) * (tick / sDuration);
			transform.localScale = Vector3.one * currentMultiplier;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		// The shrink loop exits before tick/sDuration reaches 1, so the scale is snapped to
		// exactly 1 here.
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Resets the scale so a pulse cut off midway does not leave the badge enlarged.
	/// </summary>
	void StopBadgeAnim () {
		if (badgeCoroutine != null) {
			StopCoroutine(badgeCoroutine);
			badgeCoroutine = null;
		}
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Same grow-then-shrink pulse as StartBadgeAnim, applied only to the icon.
	/// </summary>
	IEnumerator StartIconAnim (float bDuration, float bMult, float sDuration, float delay = 0f) {
		yield return new WaitForSeconds(delay);

		float tick = 0f;
		float currentMultiplier = 1f;

		while (tick < bDuration) {
			currentMultiplier = 1f + (bMult - 1f) * (tick / bDuration);
			iconRectTransform.localScale = Vector3.one * currentMultiplier;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tick = 0f;
		float sStartMult = currentMultiplier;

		while (tick < sDuration) {
			currentMultiplier = sStartMult - (sStartMult - 1f) * (tick / sDuration);
			iconRectTransform.localScale = Vector3.one * currentMultiplier;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		iconRectTransform.localScale = Vector3.one;
	}

	void StopIconAnim () {
		if (iconCoroutine != null) {
			StopCoroutine(iconCoroutine);
			iconCoroutine = null;
		}
		iconRectTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Same pulse again, applied to the effect label.
	/// </summary>
	IEnumerator StartEffectAnim (float bDuration, float bMult, float sDuration, float delay = 0f) {
		yield return new WaitForSeconds(delay);

		float tick = 0f;
		float currentMultiplier = 1f;

		while (tick < bDuration) {
			currentMultiplier = 1f + (bMult - 1f) * (tick / bDuration);
			effectRectTransform.localScale = Vector3.one * currentMultiplier;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tick = 0f;
		float sStartMult = currentMultiplier;

		while (tick < sDuration) {
			currentMultiplier = sStartMult - (sStartMult - 1f) * (tick / sDuration);
			effectRectTransform.localScale = Vector3.one * currentMultiplier;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		effectRectTransform.localScale = Vector3.one;
	}

	void StopEffectAnim () {
		if (effectCoroutine != null) {
			StopCoroutine(effectCoroutine);
			effectCoroutine = null;
		}
		effectRectTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Pulses the arrow's scale like the other pulses and also fades its alpha from 1 down to
	/// bTransparency, then back to 1. With bTransparency 0.6, alpha is 0.8 halfway through the
	/// grow. With isRepeat it pulses again every 2 seconds until stopped.
	/// </summary>
	IEnumerator StartArrowAnim (float bDuration, float bMult, float bTransparency, float sDuration, bool isRepeat = false, float delay = 0f) {
		yield return new WaitForSeconds(delay);
		Color color = Color.white;
		while (true) {
			float tick = 0f;
			float currentMultiplier = 1f;

			while (tick < bDuration) {
				currentMultiplier = 1f + (bMult - 1f) * (tick / bDuration);
				arrowRectTransform.localScale = Vector3.one * currentMultiplier;
				color.a = 1f - (1f - bTransparency) * (tick / bDuration);
				arrowImage.color = color;
				tick += Time.deltaTime;
				yield return CConst.instance.waitForEndofFrame;
			}

			tick = 0f;
			float sStartMult = currentMultiplier;
			float sStartA = color.a;

			while (tick < sDuration) {
				currentMultiplier = sStartMult - (sStartMult - 1f) * (tick / sDuration);
				arrowRectTransform.localScale = Vector3.one * currentMultiplier;
				color.a = sStartA + (1f - sStartA) * (tick / sDuration);
				arrowImage.color = color;
				tick += Time.deltaTime;
				yield return CConst.instance.waitForEndofFrame;
			}
			arrowRectTransform.localScale = Vector3.one;
			arrowImage.color = Color.white;
			if (isRepeat) {
				yield return new WaitForSeconds(2f);
			} else {
				yield break;
			}
		}
	}

	/// <summary>
	/// Restores the scale and opaque white, since a stopped pulse may leave the arrow enlarged or
	/// faded.
	/// </summary>
	void StopArrowAnim () {
		if (arrowCoroutine != null) {
			StopCoroutine(arrowCoroutine);
			arrowCoroutine = null;
		}
		arrowRectTransform.localScale = Vector3.one;
		arrowImage.color = Color.white;
	}

	/// <summary>
	/// Refills the bar from its current fill up to 1 over duration. It sets isRefreshing so that
	/// DecreaseTick and UpdateDisplay do not count down or overwrite the fill meanwhile. An already
	/// full bar clears the flag at once.
	/// </summary>
	IEnumerator StartBarAnim(float duration) {
		isRefreshing = true;
		barImage.enabled = true;
		float startFillAmount = barImage.fillAmount;

		if (startFillAmount < 1) {
			float tick = 0f;
			while (tick < duration) {
				barImage.fillAmount = startFillAmount + ((1f - startFillAmount) * tick / duration);
				tick	+= Time.deltaTime;
				yield return CConst.instance.waitForEndofFrame;
			}
			barImage.fillAmount = 1f;
		}

		isRefreshing = false;
	}

	/// <summary>
	/// The enable argument decides whether the bar stays visible. isRefreshing is cleared because a
	/// stopped coroutine never reaches its own reset.
	/// </summary>
	void StopBarAnim (bool enable = false) {
		if (barCoroutine != null) {
			StopCoroutine(barCoroutine);
			barCoroutine = null;
		}
		barImage.enabled = enable;
		isRefreshing = false;
	}

	/// <summary>
	/// Deactivating the GameObject also stops any bar coroutine, so isRefreshing is reset here by
	/// hand.
	/// </summary>
	public void SetDisabled() {
		StopActiveAnimation();
		isRefreshing = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops only the four pulses; the bar coroutine is handled by each animation case.
	/// </summary>
	void StopActiveAnimation () {
		StopBadgeAnim();
		StopIconAnim();
		StopEffectAnim();
		StopArrowAnim();
	}

	/// <summary>
	/// The object is activated before any StartCoroutine call, since Unity cannot start coroutines
	/// on an inactive object. The delays stagger the pulses: badge 0, icon 0.1, arrow 0.2, label
	/// 0.3 seconds. Any other name only stops the pulses and shows the badge.
	/// </summary>
	void StartAnimation(string animation) {
		StopActiveAnimation();
		gameObject.SetActive(true);
		if (animation == "NewTemporaryBonus") {
			badgeCoroutine = StartCoroutine(StartBadgeAnim(0.25f, 1.2f, 0.25f, 0f));
			iconCoroutine = StartCoroutine(StartIconAnim(0.2f, 1.4f, 0.2f, 0.1f));
			arrowCoroutine = StartCoroutine(StartArrowAnim(0.2f, 1.6f, 0.6f, 0.2f, true, 0.2f));
			effectCoroutine = StartCoroutine(StartEffectAnim(0.2f, 1.4f, 0.2f, 0.3f));
			StopBarAnim();
			barImage.color = Color.white;
			barCoroutine = StartCoroutine(StartBarAnim(0.2f));
		} else if (animation == "ExistingTemporaryBonus") {
			badgeCoroutine = StartCoroutine(StartBadgeAnim(0.25f, 1.2f, 0.25f, 0f));
			iconCoroutine = StartCoroutine(StartIconAnim(0.2f, 1.4f, 0.2f, 0.1f));
			arrowCoroutine = StartCoroutine(StartArrowAnim(0.25f, 1.6f, 0.6f, 0.25f, true, 0.2f));
			effectCoroutine = StartCoroutine(StartEffectAnim(0.2f, 1.4f, 0.2f, 0.3f));
			StopBarAnim();
			barImage.color = Color.white;
			barCoroutine = StartCoroutine(StartBarAnim(0.2f));
		} else if (animation == "OnlySuperstar") {
			badgeCoroutine = StartCoroutine(StartBadgeAnim(0.25f, 1.2f, 0.25f, 0f));
			iconCoroutine = StartCoroutine(StartIconAnim(0.2f, 1.4f, 0.2f, 0.1f));
			arrowCoroutine = StartCoroutine(StartArrowAnim(0.2f, 1.6f, 0.6f, 0.2f, true, 0.2f));
			effectCoroutine = StartCoroutine(StartEffectAnim(0.2f, 1.4f, 0.2f, 0.3f));
			// Shows a full red bar with no refill and no countdown.
			StopBarAnim(true);
			barImage.fillAmount = 1f;
			barImage.color = Color.red;
		} else if (animation == "UpdateEffect") {
			// Pulses only the arrow and label; the bar and countdown are left as they are.
			arrowCoroutine = StartCoroutine(StartArrowAnim(0.2f, 1.6f, 0.6f, 0.2f, true));
			effectCoroutine = StartCoroutine(StartEffectAnim(0.2f, 1.4f, 0.2f, 0f));
		}
	}

	void UpdateEffectText(double effect) {
		this.effect = effect;
		effectText.text = DBonusMaster.GetBonusStringFormat(instanceName, effect);
	}

	public void UpdateOnlySuperstarBonus(double effect) {
		// Setting both to -1 makes tick/duration equal 1, a full bar, and onlySuperstar blocks
		// DecreaseTick.
		tick = duration = -1f;
		UpdateEffectText(effect);
		onlySuperstar = true;
		StartAnimation("OnlySuperstar");
	}

	public void UpdateEffectOnly(double effect) {
		UpdateEffectText(effect);
		onlySuperstar = false;
		StartAnimation("UpdateEffect");
	}

	public void UpdateNewTemporaryBonus(float tick, double effect) {
		// The animation starts first, and its bar refill sets isRefreshing before the new tick is
		// stored. duration equals tick so the fill starts at 1 and reaches 0 when tick does.
		StartAnimation("NewTemporaryBonus");
		this.tick = tick;
		duration = tick;
		UpdateEffectText(effect);
		onlySuperstar = false;
	}

	public void UpdateExistingTemporaryBonus(float tick, double effect) {
		StartAnimation("ExistingTemporaryBonus");
		this.tick = tick;
		duration = tick;
		UpdateEffectText(effect);
		onlySuperstar = false;
	}

	/// <summary>
	/// Returns whether the countdown moved this call. tick is not clamped and can go below zero.
	/// </summary>
	public bool DecreaseTick() {
		if (gameObject.activeInHierarchy && !onlySuperstar && !isRefreshing) {
			tick -= Time.deltaTime;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Example: tick 3 of duration 12 gives a fill of 0.25. Skipped during a refill so the rising
	/// bar is not overwritten.
	/// </summary>
	public void UpdateDisplay() {
		if (barImage.enabled && !isRefreshing) {
			barImage.fillAmount = tick / duration;
		}
	}

	/// <summary>
	/// Plays the highlight particles for half a second, then stops them.
	/// </summary>
	public void PlayParticelEffect() {
		StartCoroutine(PlayParticleEffectFunction());
	}

	IEnumerator PlayParticleEffectFunction () {
		highlightParticleSystem.Play();
		yield return new WaitForSeconds(0.5f);
		highlightParticleSystem.Stop();
	}
}

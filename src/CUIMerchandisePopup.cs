/*
 * A popup that reveals a random merchandise item by "crafting" it. ShowMerchandisePopup resets
 * state only when merchandiseId is empty, and HideMerchandisePopup clears it again. The player
 * taps the craft button, and each tap grows a pulsing light and an impact flash. Once
 * desiredImpactCount taps have been made, the release deducts the reveal price, adds a random item
 * and animates the crafted group in. Recraft takes two taps within three seconds. The second tap
 * discards the current item, charges gems, raises the next cost and randomizes again.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class CUIMerchandisePopup : MonoBehaviour
{
	private string merchandiseId = "";
	
	public GameObject merchandisePopup;
	
	public Animator merchandiseAnimator;
	
	public Text merchandiseTitle;
	public Image merchandiseImage;
	
	public Image closeImage;
	/// <summary>
	/// Gates both close handlers; the tutorial turns it off so the popup cannot be dismissed.
	/// </summary>
	private bool closeButtonEnable = true;
	public Text merchandiseDescription;
	
	public RectTransform uncraftedGroups;
	
	public RectTransform lightEffectRectTransform;
	
	public RectTransform impactEffectRectTransform;
	public Image impactEffectImage;
	
	public RectTransform hammerRectTransform;
	
	public Image craftButtomImage;
	
	public Text craftText;
	
	/// <summary>
	/// Taps needed before a release reveals the item; loaded in Awake with a fallback of 5.
	/// </summary>
	private int desiredImpactCount;

	/// <summary>
	/// Set once the reveal has happened, so later taps on the hidden craft button cannot deduct the
	/// price again.
	/// </summary>
	private bool hasCrafted = false;

	public RectTransform craftedGroups;
	
	public Image recraftButtonImage;
	public Text recraftText;
	
	/// <summary>
	/// Captured when the popup is shown and subtracted in GoToCraftLayout.
	/// </summary>
	private double revealMerchandisePrice = 0;
	
	private int recraftGemCost;
	private int recraftGemCostAddition;
	/// <summary>
	/// Grows by recraftGemCostAddition per recraft and resets on each show; with the defaults the
	/// costs run 20, 30, 40.
	/// </summary>
	private int currentRecraftGemCostAddition = 0;

	public CShakeRotate recraftShakeRotateScript;

	private Coroutine lightEffectCoroutine;
	private float lightEffectScaleAddition = 0.6f;
	private float lightEffectDeltaScaleAnim = 0.1f;
	private float lightEffectDeltaScaleSpeed = 0.3f;
	private Vector3 currentLightEffectScale = Vector3.one;

	private Coroutine impactEffectCoroutine;
	private float impactEffectScaleAddition = 1.0f;
	private Vector3 currentImpactEffectScale = Vector3.one;
	private float impactEffectShowDuration = 0.1f;
	private float impactEffectHideDuration = 0.1f;

	private Coroutine craftGroupCoroutine;
	private int currentImpactCount;
	private float craftGroupShowBigDuration = 0.3f;
	private Vector3 craftGroupShowBigScale = Vector3.one*1.25f;
	private float craftGroupShowNormalDuration = 0.1f;
	
	/// <summary>
	/// Stays false until ShowCraftGroupAnim finishes, and the confirmed recraft is ignored while it
	/// is false.
	/// </summary>
	private bool merchandiseCrafted = false;
	
	/// <summary>
	/// 0 means recraft is idle, 1 means the first tap armed it and a second tap within the window
	/// will execute it.
	/// </summary>
	private int confirmToComplete = 0;
	private Coroutine checkConfirmCoroutine;
	
	void Awake()
	{
		LoadConst();
	}
	
	void LoadConst()
	{
		// Each constant keeps its fallback when the lookup fails.
		if(!DConstant.GetIntValueOf ("DESIRED_CRAFT_IMPACT_COUNT", out desiredImpactCount))
		{
			desiredImpactCount = 5;
		}
		
		if(!DConstant.GetIntValueOf ("RECRAFT_GEM_COST", out recraftGemCost))
		{
			recraftGemCost = 20;
		}
		
		if(!DConstant.GetIntValueOf ("RECRAFT_GEM_COST_ADDITION", out recraftGemCostAddition))
		{
			recraftGemCostAddition = 10;
		}
	}
	
	public void ShowMerchandisePopup()
	{
		merchandisePopup.SetActive(true);
		
		craftText.text = CLocalization.instance.GetStringWithID(EStringID.MERCHANDISE_CRAFT_BUTTON_TEXT, "Incraft");
		
		// A non-empty id leaves the existing state untouched and only reactivates the popup.
		if(merchandiseId.Equals(""))
		{
			hasCrafted = false;
			merchandiseCrafted = false;
			closeButtonEnable = true;
			merchandiseId = "";
			
			revealMerchandisePrice = CMerchandise.instance.GetMerchandiseRevealPrice();
			
			currentRecraftGemCostAddition = 0;
			
			CConst.instance.popupBlackbox.SetActive(true);
			// Pending bonuses are paused while the popup is open.
			CBonus.instance.StopProcessingPendingBonus();
			
			InitializeUncraftingLayout();
			
			merchandiseAnimator.Play("Merchandise-Show");
		}
	}
	
	public void SetMerchandise(string id)
	{
		merchandiseId = id;
	}
	
	public void InitalizeMerchandiseInfo()
	{
		merchandiseTitle.text = merchandiseId.ToUpper ();

		DMerchandiseMaster.GetMerchandiseIcon (merchandiseId).ApplySpriteRepository(ref merchandiseImage);

		CMerchandiseMasterValue tempMerchandiseMasterValue = DMerchandiseMaster.merchandiseMasterTable [new CMerchandiseMasterKey(merchandiseId)];

		CMerchandiseValue tempMerchandiseValue = DMerchandise.merchandiseTable [new CMerchandiseKey (merchandiseId, 1)];

		tempMerchandiseMasterValue.ApplyMerchandiseValue(ref merchandiseDescription, tempMerchandiseValue.currValue);
	}

	public void SetCloseButtonEnabilityForTutorial(bool value)
	{
		closeButtonEnable = value;

		if(!value) 
		{
			closeImage.color = CConst.instance.whiteDisabled;
		}

		else
		{
			closeImage.color = CConst.instance.whiteEnabled;
		}
	}
	
	public void CloseMerchandisePointerDown()
	{
		if(!closeButtonEnable)
		{
			return;
		}

		closeImage.color = CConst.instance.whiteDisabled;
	}
	
	public void CloseMerchandiseClicked()
	{
		if(!closeButtonEnable)
		{
			return;
		}

		closeImage.color = CConst.instance.whiteEnabled;

		CSound.instance.PlaySfx("Button-Click");
		
		CUIMenu.instance.PopMenu ();
	}

	public void PlayHideAnim()
	{
		merchandiseAnimator.Play("Merchandise-Hide");
	}
	
	public void HideMerchandisePopup ()
	{
		CUIMenu.instance.ProcessingStackMenu();
		
		merchandisePopup.SetActive(false);
		
		CUIBonusBaloon.instance.UpdateBonusBaloonWithType(merchandiseId);
		
		merchandiseId = "";
	}
	
	public bool GetHasCrafted()
	{
		return hasCrafted;
	}
	
	public bool GetMerchandiseCrafted()
	{
		return merchandiseCrafted;
	}
	
	public void InitializeUncraftingLayout()
	{
		craftedGroups.localScale = Vector3.zero;
		
		uncraftedGroups.localScale = Vector3.one;
		
		craftButtomImage.gameObject.transform.localScale = Vector3.one;
		
		currentImpactCount = 0;

		StopLightEffectCoroutine();
		ResetLightEffectAnim();
		lightEffectCoroutine = StartCoroutine(LightEffectAnim());

		StopImpactEffectCoroutine();
		ResetImpactEffectAnim();
	}

	void StopLightEffectCoroutine()
	{
		if(lightEffectCoroutine != null)
		{
			StopCoroutine(lightEffectCoroutine);
			lightEffectCoroutine = null;
		}
	}

	void ResetLightEffectAnim()
	{
		currentLightEffectScale = Vector3.one;
		lightEffectRectTransform.localScale = currentLightEffectScale;
	}

	IEnumerator LightEffectAnim ()
	{
		float currentDeltaScale = 0;
		float currentDeltaScaleMultiplier = 1;
		// Loops until stopped. The offset swings between about -0.1 and +0.1 at 0.3 per second,
		// about 0.67 s per half swing, and is added to currentLightEffectScale, which is read
		// every frame so each tap takes effect immediately.
		while (true)
		{
			currentDeltaScale += (currentDeltaScaleMultiplier * Time.deltaTime) * lightEffectDeltaScaleSpeed;
			
			if(currentDeltaScale >= lightEffectDeltaScaleAnim || currentDeltaScale <= -lightEffectDeltaScaleAnim)
			{
				currentDeltaScaleMultiplier *= -1;
			}
			
			lightEffectRectTransform.localScale = currentLightEffectScale + Vector3.one * currentDeltaScale;
			yield return CConst.instance.waitForEndofFrame;
		}
	}

	void StopImpactEffectCoroutine()
	{
		if(impactEffectCoroutine != null)
		{
			StopCoroutine(impactEffectCoroutine);
			impactEffectCoroutine = null;
		}
	}
	
	void ResetImpactEffectAnim()
	{
		currentImpactEffectScale = Vector3.one;
		
		// Starting at zero scale and full opacity lets each new tap replay the flash from the
		// beginning.
		impactEffectRectTransform.localScale = Vector3.zero;		
		impactEffectImage.color = Color.white;
	}

	/// <summary>
	/// Grows from zero to currentImpactEffectScale over 0.1 s, then fades alpha from 1 to 0 over
	/// 0.1 s and ends fully transparent.
	/// </summary>
	IEnumerator ImpactEffectAnim()
	{
		float currentTick = 0;
		while (currentTick < impactEffectShowDuration)
		{
			impactEffectRectTransform.localScale = currentImpactEffectScale * currentTick / impactEffectShowDuration;
			
			currentTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		currentTick = 0;
		
		Color alphaColor = Color.white;

		while (currentTick < impactEffectHideDuration)
		{
			alphaColor.a = 1 - currentTick / impactEffectHideDuration;
			
			impactEffectImage.color = alphaColor;
			
			currentTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		alphaColor.a = 0;
		
		impactEffectImage.color = alphaColor;
	}
	
	public void CraftButtonPointerDown()
	{
		CSound.instance.PlaySfx("Craft-Impact", 0, true);
		
		craftButtomImage.color = CConst.instance.whiteDisabled;
		
		currentImpactCount++;
		
		hammerRectTransform.localRotation = Quaternion.Euler(0, 0, 0);
		
		// With 5 desired taps, the third tap gives a light base scale of 1 + 0.6*3/5 = 1.36 and an
		// impact scale of 1 + 1.0*2/5 = 1.4. The first tap's impact stays at 1.
		currentLightEffectScale = Vector3.one * (1 + lightEffectScaleAddition * currentImpactCount / desiredImpactCount);
		currentImpactEffectScale = Vector3.one * (1 + impactEffectScaleAddition * (currentImpactCount-1) / desiredImpactCount);

		StopImpactEffectCoroutine();
		ResetImpactEffectAnim();
		impactEffectCoroutine = StartCoroutine (ImpactEffectAnim ());
	}
	
	public void CraftButtonPointerUp()
	{
		craftButtomImage.color = CConst.instance.whiteEnabled;

		hammerRectTransform.localRotation = Quaternion.Euler(0, 0, -30);
		
		// The reveal fires on the release, not the press, and only the first time the count is
		// reached.
		if(currentImpactCount >= desiredImpactCount && !hasCrafted)
		{
			GoToCraftLayout();

			hasCrafted = true;
		}
	}
	
	void GoToCraftLayout()
	{
		StopLightEffectCoroutine();
		uncraftedGroups.localScale = Vector3.zero;

		if(CMerchandise.instance.analyticDict.ContainsKey("revealMerchandise"))
		{
			// The stored count is read back through ToString before being incremented.
			int tempRevealMerchandiseCount = System.Convert.ToInt32(CMerchandise.instance.analyticDict["revealMerchandise"].ToString());

			CMerchandise.instance.analyticDict.UpdateParam("revealMerchandise", tempRevealMerchandiseCount+1);
		}
		
		else
		{
			CMerchandise.instance.analyticDict.UpdateParam("revealMerchandise", 1);
		}
		
		CAchievement.instance.UpdateAchievement("Ach14", 1);
		
		// The merchandise points are reduced without a check here.
		CMerchandise.instance.merchandisePoint -= revealMerchandisePrice;
		
		RandomizeMerchandise();
	}
	
	private void RandomizeMerchandise()
	{
		recraftShakeRotateScript.enabled = false;

		confirmToComplete = 0;
		
		recraftText.text = string.Format("{0} {1}", CLocalization.instance.GetStringWithID(EStringID.MERCHANDISE_RECRAFT_BUTTON_TEXT, "Re-Incraft"), (recraftGemCost + currentRecraftGemCostAddition));
		
		merchandiseCrafted = false;
		
		// An empty id is passed to AddNewMerchandise, and the id it returns becomes the shown
		// item.
		SetMerchandise(CMerchandise.instance.AddNewMerchandise(""));
		InitalizeMerchandiseInfo();
		
		// Recraft is hidden when the master table count minus GetMerchandiseCount is below 2, e.g.
		// 10 - 9 = 1.
		if((DMerchandiseMaster.merchandiseMasterTable.Count - CMerchandise.instance.GetMerchandiseCount()) < 2)
		{
			recraftButtonImage.gameObject.transform.localScale = Vector3.zero;
		}
		
		else
		{
			recraftButtonImage.gameObject.transform.localScale = Vector3.one;
		}
		
		StopCraftGroupCoroutine();
		
		CSound.instance.PlaySfx("Craft-Success", 0, true);

		craftGroupCoroutine = StartCoroutine (ShowCraftGroupAnim ());
	}

	void StopCraftGroupCoroutine()
	{
		if(craftGroupCoroutine != null)
		{
			StopCoroutine(craftGroupCoroutine);
			craftGroupCoroutine = null;
		}
	}

	/// <summary>
	/// Scales from 0 to 1.25 over 0.3 s, eases back toward 1 over 0.1 s, then snaps to exactly one
	/// before allowing recraft.
	/// </summary>
	IEnumerator ShowCraftGroupAnim ()
	{
		craftedGroups.localScale = Vector3.zero;

		float currentTick = 0;
		while (currentTick < craftGroupShowBigDuration)
		{
			craftedGroups.localScale = craftGroupShowBigScale * currentTick / craftGroupShowBigDuration;
			
			currentTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		currentTick = 0;

		Vector3 currentScale = craftedGroups.localScale;

		Vector3 diffScale = craftedGroups.localScale - Vector3.one;

		while (currentTick < craftGroupShowNormalDuration)
		{
			craftedGroups.localScale = currentScale - diffScale * currentTick / craftGroupShowNormalDuration;
			
			currentTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		craftedGroups.localScale = Vector3.one;

		merchandiseCrafted = true;

		merchandiseAnimator.Play ("Merchandise-Highlight", -1, 0);
	}
	
	public void RecraftButtonPointerDown()
	{
		recraftButtonImage.color = CConst.instance.whiteDisabled;
	}
	
	public void RecraftButtonPointerUp()
	{
		recraftButtonImage.color = CConst.instance.whiteEnabled;

		CSound.instance.PlaySfx("Button-Click");
		
		int tempRecraftGemCost = recraftGemCost + currentRecraftGemCostAddition;
		
		// The gem check runs before both taps, so lacking gems opens the buy-gem menu instead of
		// arming.
		if(CGame.instance.gem >= tempRecraftGemCost)
		{
			if(confirmToComplete == 0)
			{
				// Also resets the confirm state and label, so any earlier window is cleared before
				// a new one is armed.
				StopCheckConfirmCoroutine();
				
				recraftShakeRotateScript.enabled = true;
				recraftText.text = CLocalization.instance.GetStringWithID(EStringID.GEM_CONFIRM_BUTTON_TEXT, "Confirm");
				
				confirmToComplete = 1;
				
				checkConfirmCoroutine = StartCoroutine(CheckConfirmCoroutine());
			}
			
			else
			{
				if(!merchandiseCrafted)
				{
					// If the reveal animation is still running, the armed state is kept and
					// nothing is charged.
					return;
				}
				
				CAnalytics.instance.SendCustomEvent("Recraft Merchandise", 
				                                    new Dictionary<string, object>
				                                    {
					{"merchandiseSkip", merchandiseId},
					{"price", tempRecraftGemCost}
				});
				
				CMerchandise.instance.AddExcludeMerchandise(merchandiseId);
				CMerchandise.instance.RemoveMerchandise(merchandiseId);
				// The cost is raised before RandomizeMerchandise so the new label shows the next
				// price. The gems deducted afterward use tempRecraftGemCost, captured before the
				// increase.
				currentRecraftGemCostAddition += recraftGemCostAddition;
				RandomizeMerchandise();
				
				CGame.instance.UpdateGemValue(-tempRecraftGemCost);
			}
		}
		
		else
		{
			CUIMenu.instance.uiBuyGemPopupScript.InitializeBuyGemPopup(true);
			CUIMenu.instance.AddStack("BuyGem");
			CUIMenu.instance.ProcessingStackMenu();
		}
	}
	
	void StopCheckConfirmCoroutine()
	{
		if(checkConfirmCoroutine != null)
		{
			StopCoroutine(checkConfirmCoroutine);
			checkConfirmCoroutine = null;
		}
		
		confirmToComplete = 0;

		recraftText.text = string.Format("{0} {1}", CLocalization.instance.GetStringWithID(EStringID.MERCHANDISE_RECRAFT_BUTTON_TEXT, "Re-Incraft"), (recraftGemCost + currentRecraftGemCostAddition));
		recraftShakeRotateScript.enabled = false;
	}
	
	/// <summary>
	/// After about three seconds without a second tap, recraft returns to idle and the label shows
	/// the cost again.
	/// </summary>
	IEnumerator CheckConfirmCoroutine()
	{
		float time = 0;
		while(time < 3.0f)
		{
			time += Time.deltaTime;
			
			yield return CConst.instance.waitForEndofFrame;
		}
		
		confirmToComplete = 0;

		recraftText.text = string.Format("{0} {1}", CLocalization.instance.GetStringWithID(EStringID.MERCHANDISE_RECRAFT_BUTTON_TEXT, "Re-Incraft"), (recraftGemCost + currentRecraftGemCostAddition));
		recraftShakeRotateScript.enabled = false;
		
		checkConfirmCoroutine = null;
	}
}

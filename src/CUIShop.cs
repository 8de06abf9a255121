/*
 * Runs the shop screen as a single scene-wide instance. It lays out overlapping tabs, fills a
 * fixed pool of element slots with the master entries of the active tab's type, and refreshes the
 * promo banner about once a second and the element button states every half second. A tab click
 * runs ShopTabClicked, then ChangeShopTab, then RefreshPropContent, which records promoIndex, then
 * ScrollToPromoItem or ScrollToTopmostItem, which start the LerpScrollContent coroutine. Elements
 * call back through the static instance to buy items (ButtonPointerUp) and to drag the content
 * (MoveContentManually).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class CUIShop : MonoBehaviour
{ 
    #region constant
    #endregion

    #region singleton
    /// <summary>
    /// Set by the first Awake to run; elements and other callers reach the shop through it.
    /// </summary>
    public static CUIShop instance = null;
    private void Awake()
    {
        // Any later copy destroys its own game object, so only the first instance loads constants
        // and survives.
        if (instance == null)
        {
            instance = this;
            LoadConst();
        }

        else
            Destroy(gameObject);

    }
    #endregion

    #region variable
    public Camera uiBotShopCamera;
    public CUIBot uiBotScript;

    /// <summary>
    /// Index into shopTabs; its tab's type decides which master entries RefreshPropContent places
    /// in the slots.
    /// </summary>
    public int activeTab = 0;
    public RectTransform tabParent;
    public CUITab[] shopTabs;

    public CUIShopElement[] shopElements;
    public Text specialPromoText;

    #region content related vars
    public float scrollMult = 1f;
    public RectTransform shopContentRectTransform;
    /// <summary>
    /// Counts automatic scrolls to the promo item; ScrollToPromoItem only scrolls there while this
    /// is below 1, unless tutorial group 170 is current.
    /// </summary>
    private int scrollToPromoCount = 0;
    /// <summary>
    /// Slot index of the promo item in the current tab while the promo can be bought, otherwise -1;
    /// RefreshPropContent sets it.
    /// </summary>
    private int promoIndex = -1;
    #endregion

    private int promoActiveTextId;
    private int promoCountdownTextId;
    private int promoInactiveTextId;

    /// <summary>
    /// Accumulates frame time until it reaches 1 second, then Update refreshes the promo text and
    /// resets it to 0.
    /// </summary>
    private float updatePromoTimerTick = 0f;

    private bool isUpdatePromoTimer = false;

    private bool isScrollingToPromoItem = false;
    private float fromY;
    private float toY;

    private float currentTick;

    private const float scrollAnimDuration = 0.250f;
    private Coroutine scrollAnimCoroutine;
    #endregion

    #region function
    private void InitializeUIShopTab()
    {
        float totalWidth = tabParent.rect.width - 1f;
        float overlap = 15.5f;
        float desiredTotalBtnCount = 3; // altho visible only 2, but when dragged exactly haltway, will be 3

        // Three tabs overlapping by 15.5 must span the parent, so for a parent 301 wide:
        // totalWidth 300, tabWidth (300 + 2 * 15.5) / 3 ≈ 110.33.
        float tabWidth = ((totalWidth + ((desiredTotalBtnCount - 1) * overlap)) / desiredTotalBtnCount);


        float baseX = 0.0f;
        for (int i = 0; i < shopTabs.Length; ++i)
        {
            shopTabs[i].InitializeTab(tabWidth, baseX);
            // Each tab starts tabWidth - overlap (≈ 94.83) after the previous one, so three tabs
            // cover 110.33 + 2 * 94.83 ≈ 300.
            baseX += tabWidth - overlap;
        }
    }

    private void LoadConst()
    {
        // Each text id falls back to a built-in value when the constant table has no entry for its
        // key.
        if (!DConstant.GetIntValueOf("SHOP_PROMO_ACTIVE", out promoActiveTextId))
            promoActiveTextId = 306000001;

        if(!DConstant.GetIntValueOf("SHOP_PROMO_COUNTDOWN", out promoCountdownTextId))
            promoCountdownTextId = 306000002;

        if (!DConstant.GetIntValueOf("SHOP_PROMO_INACTIVE", out promoInactiveTextId))
            promoInactiveTextId = 306000003;
    }
    #endregion

    #region monobehaviour
    private void Start()
    {
        InitializeUIShopTab();

        // Element states refresh every 0.5 seconds, starting at once; the method is found by its
        // name string, so renaming it stops the refresh.
        InvokeRepeating ("ExecuteUpdateDisplayElement", 0, 0.5f);
    }
        
    private void Update()
    {
        // The tick is reset to 0, not reduced by 1, so leftover time is dropped and updates come
        // slightly more than a second apart.
        if (updatePromoTimerTick >= 1f)
        {
            UpdatePromoText();

            updatePromoTimerTick = 0f;
        }
        else
            updatePromoTimerTick += Time.deltaTime;
    }
    #endregion

    #region public
    public void UpdateAllDisplay()
    {
        UpdatePromoText();

        RefreshPropContent();
        ExecuteUpdateDisplayElement();
    }

    /// <summary>
    /// Chooses one of three banners: the discount and item name while the promo can be bought, the
    /// inactive text when CheckShopCheating is true, and otherwise the countdown text followed by
    /// the time until the next promo.
    /// </summary>
    public void UpdatePromoText()
    {
        if (CShop.instance.CanBuyPromo())
        {
            isUpdatePromoTimer = false;

            CShopMasterValue shopValue = DShopMaster.shopTable[new CShopMasterKey(CShop.instance.promoItemId)];
            
            string toText = CLocalization.instance.GetStringWithID(promoActiveTextId, string.Empty);
            // promoDiscount is a fraction, so 0.25 becomes 25 before formatting with 3 as the
            // format argument.
            toText = toText.Replace("[Discount]", CConverter.ToFormatString(CShop.instance.promoDiscount * 100, 3));

            toText = toText.Replace("[Item]", CLocalization.instance.GetStringWithID(shopValue.title, ""));

            specialPromoText.text = toText;
        }
        else if(CShop.instance.CheckShopCheating())
        {
            isUpdatePromoTimer = false;

            specialPromoText.text = CLocalization.instance.GetStringWithID(promoInactiveTextId, string.Empty);
        }
        else
        {
            isUpdatePromoTimer = true;

            specialPromoText.text = CLocalization.instance.GetStringWithID(promoCountdownTextId, string.Empty) + " " + CShop.instance.GetTimeFormatUntilNextPromo();
        }
    }

    private void ExecuteUpdateDisplayElement()
    {
        // Nothing is refreshed while the shop camera is inactive or the bot UI is not Visible.
        if (!uiBotShopCamera.isActiveAndEnabled)
            return;

        if (uiBotScript.GetVisibleState() != CGameVisibilityType.Visible)
            return;

        for (int i = 0; i < shopElements.Length; ++i)
        {
            // RefreshPropContent activates slots 0 to keys.Count - 1 and deactivates the rest, so
            // the first inactive slot ends the active ones.
            if (!shopElements[i].gameObject.activeInHierarchy)
                break;

            UpdateDisplayElement(i);
        }
    }

    private void UpdateDisplayElement(int index)
    {
        shopElements[index].UpdateDisplayElement();
    }

    /// <summary>
    /// An index of -1 stands for the currently active tab.
    /// </summary>
    private void SetActiveShopTab(bool value, int index = -1)
    {
        if (index == -1)
            index = activeTab;
        
        shopTabs[index].SetActive(value);
    }

    /// <summary>
    /// Re-selecting the current tab only re-activates it and refreshes the content, without
    /// scrolling; switching tabs also scrolls to the promo for a "prk" tab or to the top otherwise.
    /// </summary>
    public void ChangeShopTab(int tabIndex)
    {
		bool match = false;
        if (activeTab == tabIndex)
        {
			SetActiveShopTab(true);
        }
        else
        {
			match = true;

            SetActiveShopTab(false);

            activeTab = tabIndex;
            SetActiveShopTab(true);
        }

        // Must run before the scroll, because it sets the promoIndex that ScrollToPromoItem reads.
        RefreshPropContent();
            
		if (match)
		{
			if (shopTabs [tabIndex].type.Equals("prk"))
			{
				ScrollToPromoItem ();
			} 
			else
			{
				ScrollToTopmostItem ();
			}
		}
    }
        
    public void ShopTabPointerDown(int tabIndex)
    {
        shopTabs[tabIndex].TabPointerDown();
    }

    public void ShopTabClicked(int tabIndex)
    {
        shopTabs[tabIndex].TabPointerUp();

        CSound.instance.PlaySfx("Button-Click", 0f, false);
        ChangeShopTab(tabIndex);
    }
    #endregion

    #region private
    private void RefreshPropContent()
    {
        // Marks localization group 306000 as localized if it is not already.
        if (!CLocalization.instance.CheckHasLocalized(306000))
            CLocalization.instance.SetHasLocalized(306000);

        string type = shopTabs[activeTab].type;
        promoIndex = -1;

        List<CShopMasterKey> keys = DShopMaster.GetKeyByType(type);

        // Slots are filled in the order of the keys, and each one is bound, built and refreshed in
        // turn.
        for (int i = 0; i < keys.Count; ++i)
        {
            shopElements[i].SetActiveELement(true);
            shopElements[i].SetShopId(keys[i].id);
            shopElements[i].SetDisplayElement();
            shopElements[i].UpdateDisplayElement();

            // The promo slot is recorded only while the promo can be bought.
            if (keys[i].id == CShop.instance.promoItemId && CShop.instance.CanBuyPromo())
                promoIndex = i;
        }

        for (int i = keys.Count; i < shopElements.Length; ++i)
        {
            shopElements[i].SetActiveELement(false);
        }
    }

    /// <summary>
    /// Returns the first slot whose shopKey matches, or -1 when none does.
    /// </summary>
    private int FindIndexByKey(string shopKey)
    {
        for (int i = 0; i < shopElements.Length; ++i)
        {
            if (shopElements[i].shopKey == shopKey)
                return i;
        }

        return -1;
    }

    #region content related
    /// <summary>
    /// Reports the scroll flag as 1 or 0.
    /// </summary>
    public int IsScrollingToPromoItem()
    {
        return (isScrollingToPromoItem) ? 1 : 0;
    }

    public void ScrollToPromoItem()
    {
        // In tutorial group 170 with no promo slot, promoIndex is -1, so the flag becomes false
        // and the coroutine ends without moving.
        if ((promoIndex != -1 && scrollToPromoCount < 1) || CTutorial.instance.GetCurrentGroup() == 170)
        {
            isScrollingToPromoItem = promoIndex != -1;

            // Stops any running scroll first, so that two coroutines never write the content
            // position at once.
            if (scrollAnimCoroutine != null)
                StopCoroutine(scrollAnimCoroutine);
            scrollAnimCoroutine = StartCoroutine(LerpScrollContent(promoIndex));

            scrollToPromoCount += 1;
        }
        else
        {
            ScrollToTopmostItem();
        }
    }

    public void ScrollToTopmostItem()
    {
        if (scrollAnimCoroutine != null)
            StopCoroutine(scrollAnimCoroutine);
        scrollAnimCoroutine = StartCoroutine(LerpScrollContent(0));
    }
        
    /// <summary>
    /// Slots are 150 units apart, so index 3 gives toY 450; the content moves linearly there over
    /// 0.25 seconds and then snaps to the target.
    /// </summary>
    private IEnumerator LerpScrollContent(int toIndex, float delay = 0f) // INVERSE (new content is filled from bottom to top)
    {
        if (toIndex < 0)
            yield break;
        
        yield return new WaitForSeconds(delay);


        fromY = shopContentRectTransform.anchoredPosition.y;
        toY = 150 * toIndex;

        currentTick = 0;

            float gapY = toY - fromY;
            Vector2 vec = new Vector2( 0, fromY);
            while (currentTick < scrollAnimDuration)
            {
                // Halfway through a scroll from 0 to 450 (tick 0.125), y is 225.
                vec.y = (fromY + ((currentTick / scrollAnimDuration) * gapY));
                shopContentRectTransform.anchoredPosition = vec;

                currentTick += Time.deltaTime;
                yield return CConst.instance.waitForEndofFrame;
            }
            
        // The last frame can stop short of the target, so the final position is set exactly.
        vec.y = toY;
        shopContentRectTransform.anchoredPosition = vec;
        isScrollingToPromoItem = false;
    }

    #endregion
    /// <summary>
    /// Dispatches on buyType: "consumable" is bought at once, "non-consumable" only if
    /// CheckCanBuyShopElement passes, "gem-" opens the confirmation popup through the menu stack,
    /// and "gem+" runs the entry's action, with the video-ad action handled separately.
    /// </summary>
    public void ButtonPointerUp(string shopKey)
    {
        int index = FindIndexByKey(shopKey);

        CShopMasterValue shopValue = DShopMaster.shopTable[new CShopMasterKey(shopKey)];

        CSound.instance.PlaySfx("Button-Click", 0f, false);

        if (shopValue.buyType == "consumable")
        {
            CPurchaser.instance.BuyProduct(shopValue.shopLink);
        }

        else if (shopValue.buyType == "non-consumable")
        {
            if (CShop.instance.CheckCanBuyShopElement(shopKey))
                CPurchaser.instance.BuyProduct(shopValue.shopLink);
        }

        else if (shopValue.buyType == "gem-")
        {
            CUIMenu.instance.uiShopConfirmScript.InitializePopup(shopKey);
            CUIMenu.instance.AddStack("ShopConfirm");
            CUIMenu.instance.ProcessingStackMenu();
        }

        else if (shopValue.buyType == "gem+")
        {
            if (shopValue.action.Equals("VideoAdsGem"))
            {
                if (CShop.instance.CheckCanBuyShopElement(shopKey))
                {
                    CCustomAction.instance.DoAction(shopValue.action);
                }
            }
            else
            {
                if (CShop.instance.CheckCanBuyShopElement(shopKey))
                {
                    // Apart from InviteFb and FBLogin, an action with reward left grants bonusJSON
                    // and uses up one reward before the action runs.
                    if (shopValue.action != "InviteFb" && shopValue.action != "FBLogin")
                    {
                        if (CCustomAction.instance.HasRemainingReward(shopValue.action))
                        {
                            CBonus.instance.AddBonusFromJsON(shopValue.bonusJSON);
                            CCustomAction.instance.UpdateActionReward(shopValue.action, 1);
                        }
                    }

                    // Counts presses per shop key in the analytics dictionary, starting at 1.
                    if (CShop.instance.analyticDict.ContainsKey(shopKey))
                    {
                        int currCount = Convert.ToInt32(CShop.instance.analyticDict[shopKey].ToString());
                        CShop.instance.analyticDict.UpdateParam(shopKey, currCount + 1);
                    }
                    else
                    {
                        CShop.instance.analyticDict.UpdateParam(shopKey, 1);
                    }

                    CCustomAction.instance.DoAction(shopValue.action);
                }
            }
        }

        // example flow: set inactive & change text, after some event if we need to set active again, do updatedisplay
        shopElements[index].UpdateDisplayElement();
    }

    public CUIShopElement GetShopElementByKey(string key)
    {
        int index = FindIndexByKey(key);
        return shopElements[index];
    }

    /// <summary>
    /// The drag delta is scaled by screenHeightFactor; elements set its x to zero, so only the
    /// vertical position changes.
    /// </summary>
    public void MoveContentManually(Vector2 value)
    {
        shopContentRectTransform.anchoredPosition += value * CConst.instance.screenHeightFactor;
    }
    #endregion
}

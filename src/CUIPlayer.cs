/*
 * Drives the player panel: the level-upgrade button, the per-tap income text, a row of prop tabs
 * and a horizontally scrolled strip of prop elements. The next level's key, its price and whether
 * it is affordable are cached in fields. SetActiveUpgradeButton refreshes them every half second,
 * and the pointer handlers read them. UpgradePlayer spends love points, raises the level and then
 * re-runs the text and button updates in a fixed order. The strip is rebuilt by RefreshPropContent
 * from the active tab's type and the current location, then tweened so its x is a multiple of
 * -elementWidth, after which SnapComplete enlarges the element under the snapped position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CUIPlayer : MonoBehaviour
{
    /* UI Bot */
    public CUIBot uiBotScript;
    public Camera uiBotPlayerCamera;

    /* Upgrade Button */
    public Text currLevelText;
    public Image upgButtonImage;
    public Image upgHeartImage;
    public Text upgPriceText;
    public Text upgMaxText;
    public Text upgIncomeText;
    /// <summary>
    /// Key of the level the button would buy; UpdateUpgradeButtonInfo rebuilds it as current level
    /// + 1 on every refresh.
    /// </summary>
    private CPlayerKey currUpgKey;
    /// <summary>
    /// Price looked up for currUpgKey, compared against love points to decide whether the button is
    /// drawn active.
    /// </summary>
    private double currUpgPrice;
    /// <summary>
    /// Set by the refresh code and read by UpgradePlayerButtonPointerDown, so the press tint only
    /// appears on an affordable button.
    /// </summary>
    private bool upgradeButtonEnabled;

    /* Per tap info */
    public Text currTapLabel;
    /// <summary>
    /// Localized suffix placed after "/" in both tap texts; it is filled in UpdateAllDisplay, which
    /// must run before those texts are formatted.
    /// </summary>
    private string perTapString;
    public Text currTapText;

    /* Prop Tab */
    private int activeTab;
    public RectTransform tabParent;
    public CUITab[] propTabs;
    public List<CUIPropElement> propElementScript;
    public ScrollRect propContentScrollRect;
    public float scrollMult = 1f;
    public float elementWidth;
    public RectTransform propContentRectTransform;
    /// <summary>
    /// Number of props listed by the last RefreshPropContent; MoveContentManually uses it to bound
    /// element indices.
    /// </summary>
    private int propCount;

    /* Prop description */
    public Text descriptionText;
    public Text nextUnlockText;
    /// <summary>
    /// Holds the [PropName] and [Level] placeholders that UpdateNextUnlockText replaces;
    /// UpdateAllDisplay swaps in the localized format.
    /// </summary>
    private string nextUnlockFormat = "Next Unlock: [PropName] at level [Level]";

    /* Graph Interaction */
    public CLightEffect _lightEffect;
    public CSquareEffectGenerator[] _squareEffectGenerator;
    /// <summary>
    /// Cached in Awake so UpgradePlayer can loop over the generators without reading Length each
    /// time.
    /// </summary>
    private int _squareEffectGeneratorCount;

    /* Anim values */
    private Vector3 _txtBigScale = Vector3.one * 1.25f;
    private float _txtDuration = 0.25f;
    /// <summary>
    /// Handle of the running scale animation, kept so StopTextAnim can cancel it before a new one
    /// starts.
    /// </summary>
    private Coroutine _txtCoroutine;
    private WaitForEndOfFrame _weof = new WaitForEndOfFrame();

    /* Static intance */
    public static CUIPlayer instance = null;

    /// <summary>
    /// Keeps the first instance as the static singleton and destroys any later copy's GameObject;
    /// only the kept instance caches the generator count.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            _squareEffectGeneratorCount = _squareEffectGenerator.Length;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void InitializeUIPlayerTab()
    {
        /* Set tab position and size */
        float totalMargin = (tabParent.rect.width - 1f);
        float margin = 15.5f;
        float numTab = 7f;
        // Tabs overlap by margin, and the width is chosen so that seven overlapping tabs exactly
        // span the parent less one unit. With a parent width of 701: tabWidth = (700 + 6 × 15.5) /
        // 7 ≈ 113.29, and each step is 113.29 − 15.5 ≈ 97.79. The last tab then ends at 6 × 97.79
        // + 113.29 ≈ 700.
        float tabWidth = (totalMargin + (numTab - 1f) * margin) / numTab;
        float xPos = 0f;
        for (int i = 0; i < propTabs.Length; ++i)
        {
            propTabs[i].InitializeTab(tabWidth, xPos);
            xPos += tabWidth - margin;
        }
    }

    /// <summary>
    /// Tab layout comes first, then the polling timer starts; the button setup below repeats
    /// SetActiveUpgradeButton's logic without its camera and visibility checks, so the button is
    /// drawn once at startup even while the panel is hidden.
    /// </summary>
    private void Start()
    {
        InitializeUIPlayerTab();

        /* Update */
        InvokeRepeating("SetActiveUpgradeButton", 0f, 0.5f);

        int playerLevel = CPlayer.instance.level + 1;
        if (playerLevel > DPlayer.maxPlayerLevel)
        {
            upgButtonImage.sprite = CConst.instance.buttonYellowInactive;

            upgHeartImage.enabled = false;
            upgIncomeText.enabled = false;
            upgPriceText.enabled = false;
            upgMaxText.enabled = true;

            upgradeButtonEnabled = false;
        }
        else
        {
            if (currUpgKey != null && currUpgKey.level == CPlayer.instance.level)
            {
                upgradeButtonEnabled = CGame.instance.lovePoint >= currUpgPrice;
            }
            else
            {
                // Builds the key for the next level and caches its price, so the periodic refresh
                // can compare love points without another table lookup.
                currUpgKey = new CPlayerKey(playerLevel);
                CPlayerValue playerValue = DPlayer.playerTable[currUpgKey];

                currUpgPrice = playerValue.price;
                upgradeButtonEnabled = CGame.instance.lovePoint >= currUpgPrice;
            }

            if (upgradeButtonEnabled)
            {
                upgButtonImage.sprite = CConst.instance.buttonYellowActive;

                upgHeartImage.sprite = CConst.instance.redHeart;
                upgIncomeText.color = CConst.instance.yellowButtonBrownDark;
                upgPriceText.color = CConst.instance.yellowButtonBrownLight;
            }
            else
            {
                upgButtonImage.sprite = CConst.instance.buttonYellowInactive;

                upgHeartImage.sprite = CConst.instance.yellowHeart;
                upgIncomeText.color = CConst.instance.yellowButtonDisabledDark;
                upgPriceText.color = CConst.instance.yellowButtonDisabledLight;
            }
        }

        UpdateNextUnlockText();
        SnapContentToActiveProp();
    }

    /// <summary>
    /// Localized labels are fetched only the first time, guarded by the localization flag. The
    /// order matters: perTapString must be set before UpdateCurrTapText and UpdateUpgradeButtonInfo
    /// format with it. The button refresh must also follow UpdateUpgradeButtonInfo, which
    /// recomputes the cached key and price.
    /// </summary>
    public void UpdateAllDisplay()
    {
        if (!CLocalization.instance.CheckHasLocalized(302000))
        {
            perTapString = CLocalization.instance.GetStringWithID(900000002);
            currTapLabel.text = string.Format("{0}:",
                CConverter.ToFirstLetterUpper(CLocalization.instance.GetStringWithID(900000004)));

            nextUnlockFormat = CLocalization.instance.GetStringWithID(302000001);
            upgMaxText.text = CLocalization.instance.GetStringWithID(900000045).ToUpper();

            CLocalization.instance.SetHasLocalized(302000);
        }

        UpdateCurrTapText();
        UpdateUpgradeButtonInfo();

        SetActiveUpgradeButton();
        SetActivePropTab(activeTab, true);
        RefreshPropContent();

        UpdateNextUnlockText();
    }

    /// <summary>
    /// Shows the current tap value with two-place formatting, followed by "/" and the localized
    /// per-tap suffix.
    /// </summary>
    public void UpdateCurrTapText()
    {
        currTapText.text = string.Format("{0}/{1}",
            CConverter.ToFormatString(CGame.instance.GetTap(), 2), perTapString);
    }

    /// <summary>
    /// When the next level exceeds the maximum, only the MAX label is shown. Otherwise the cached
    /// key and price move to the next level, and the button shows that price. It also shows the
    /// income one tap would give at that level.
    /// </summary>
    void UpdateUpgradeButtonInfo()
    {
        /* Update */
        int playerLevel = CPlayer.instance.level + 1;
        currLevelText.text = string.Format("Lv.{0}", CPlayer.instance.level);
        if (playerLevel > DPlayer.maxPlayerLevel)
        {
            upgHeartImage.enabled = false;
            upgPriceText.enabled = false;
            upgIncomeText.enabled = false;
            upgMaxText.enabled = true;
        }
        else
        {
            currUpgKey = new CPlayerKey(playerLevel);
            CPlayerValue playerValue = DPlayer.playerTable[currUpgKey];
            currUpgPrice = playerValue.price;

            upgHeartImage.enabled = true;
            upgPriceText.enabled = true;
            upgPriceText.text = CConverter.ToFormatString(playerValue.price, 2);
            upgIncomeText.enabled = true;
            // Previews the next level's per-tap value after the game's bonus and decrease rates.
            // For example, tapValue 10 × bonus 1.5 × decrease 0.8 shows 12.
            double perTap = playerValue.tapValue *
                            CGame.instance.GetTapBonusRate() *
                            CGame.instance.GetTapDecreaseRate();
            upgIncomeText.text = string.Format("{0}/{1}",
                CConverter.ToFormatString(perTap, 2), perTapString);
            upgMaxText.enabled = false;
        }

        /* Update Text */
        CPlayerValue currPlayerValue = DPlayer.playerTable[new CPlayerKey(CPlayer.instance.level)];
        UpdateCurrTapText();
    }

    /// <summary>
    /// Polled every 0.5 s from Start; it returns early while the panel's camera is off or the
    /// bottom UI isn't visible, so sprites and colors are only changed while they can be seen.
    /// </summary>
    void SetActiveUpgradeButton()
    {
        /* 다른 버튼으로 이동시키면 안 됨 */
        if (!uiBotPlayerCamera.isActiveAndEnabled)
        {
            return;
        }

        if (uiBotScript.GetVisibleState() != CGameVisibilityType.Visible)
        {
            return;
        }

        int playerLevel = CPlayer.instance.level + 1;
        if (playerLevel > DPlayer.maxPlayerLevel)
        {
            upgButtonImage.sprite = CConst.instance.buttonYellowInactive;

            upgHeartImage.enabled = false;
            upgIncomeText.enabled = false;
            upgPriceText.enabled = false;
            upgMaxText.enabled = true;

            upgradeButtonEnabled = false;
        }
        else
        {
            if (currUpgKey != null && currUpgKey.level == CPlayer.instance.level)
            {
                upgradeButtonEnabled = CGame.instance.lovePoint >= currUpgPrice;
            }
            else
            {
                currUpgKey = new CPlayerKey(playerLevel);
                CPlayerValue playerValue = DPlayer.playerTable[currUpgKey];

                currUpgPrice = playerValue.price;
                upgradeButtonEnabled = CGame.instance.lovePoint >= currUpgPrice;
            }

            if (upgradeButtonEnabled)
            {
                upgButtonImage.sprite = CConst.instance.buttonYellowActive;

                upgHeartImage.sprite = CConst.instance.redHeart;
                upgIncomeText.color = CConst.instance.yellowButtonBrownDark;
                upgPriceText.color = CConst.instance.yellowButtonBrownLight;
            }
            else
            {
                upgButtonImage.sprite = CConst.instance.buttonYellowInactive;

                upgHeartImage.sprite = CConst.instance.yellowHeart;
                upgIncomeText.color = CConst.instance.yellowButtonDisabledDark;
                upgPriceText.color = CConst.instance.yellowButtonDisabledLight;
            }
        }
    }

    void UpdateNextUnlockText()
    {
        // A null result means no prop unlocks at a later level, so a localized completion word
        // with "!" is shown instead of the format.
        CPlayerPropValue nextProp = DPlayerProp.GetNextPropIdWithLevel(CPlayer.instance.level);
        if (nextProp == null)
        {
            nextUnlockText.text = string.Format("{0}!",
                CConverter.ToFirstLetterUpper(CLocalization.instance.GetStringWithID(900000007)));
        }
        else
        {
            CPropValue nextPropValue = DPropMaster.propTable[new CPropKey(nextProp.GetFinalPropId())];

            string unlockText = nextUnlockFormat;
            // Replace leaves the text unchanged when a localized format lacks a placeholder.
            unlockText = unlockText.Replace("[PropName]",
                CLocalization.instance.GetStringWithID(nextPropValue.desc));
            unlockText = unlockText.Replace("[Level]", nextProp.level.ToString());

            nextUnlockText.text = unlockText;
        }
    }

    /// <summary>
    /// Darkens the button only when it is affordable; UpgradePlayer restores the color first thing,
    /// even when the purchase then fails.
    /// </summary>
    public void UpgradePlayerButtonPointerDown()
    {
        if (upgradeButtonEnabled)
        {
            upgButtonImage.color = CConst.instance.whiteDisabled;
        }
    }

    /* Update Player Level by one */
    public void UpgradePlayer()
    {
        upgButtonImage.color = CConst.instance.whiteEnabled;

        // Price is re-read from the table rather than trusting upgradeButtonEnabled, which may be
        // up to half a second stale.
        int playerLevel = CPlayer.instance.level + 1;
        if (playerLevel > DPlayer.maxPlayerLevel)
        {
            return;
        }

        CPlayerKey key = new CPlayerKey(playerLevel);
        CPlayerValue playerValue = DPlayer.playerTable[key];
        if (CGame.instance.lovePoint >= playerValue.price)
        {
            /* Play sound effect */
            CSound.instance.PlaySfx("Button-Click");
            // Feedback plays before any state changes: light, scale animation on the level and tap
            // texts, and three squares from each generator.
            _lightEffect.StartEffect();
            StartTextAnim();
            for (int i = 0; i < _squareEffectGeneratorCount; ++i)
            {
                _squareEffectGenerator[i].MakeSquareEffect(3);
            }

            /* Update love-point */
            CGame.instance.lovePoint -= playerValue.price;
            // Starts the top bar's love-point display update after the deduction above.
            CUITop.instance.StartUpdateLovePoint();

            /* Update Level */
            CPlayer.instance.UpdatePlayerLevel(1);

            /* Check new props for this level */
            CPlayerPropValue anyPropForThis =
                DPlayerProp.AnyPropWithLevel(CPlayer.instance.level);
            // A prop unlocked at the new level is pushed onto the menu stack as a "Prop" popup.
            // The strip is only rebuilt when that prop belongs to the tab currently shown.
            if (anyPropForThis != null)
            {
                string id = anyPropForThis.GetFinalPropId();
                CPropValue propValue = DPropMaster.propTable[new CPropKey(id)];

                CUIMenu.instance.uiPropScript.SetProp(id, propValue.type);
                CUIMenu.instance.AddStack("Prop");
                CUIMenu.instance.ProcessingStackMenu();

                if (propValue.type == propTabs[activeTab].type)
                {
                    RefreshPropContent();
                    SnapContentToActiveProp();
                }
            }

            /* Update UI */
            UpdateNextUnlockText();
            // Recomputes the key and price for the new next level before SetActiveUpgradeButton
            // checks affordability against them.
            UpdateUpgradeButtonInfo();
            SetActiveUpgradeButton();
            UpdateCurrTapText();
        }
    }

    /* Prop type related methods: used in UI Menu */
    void SetActivePropTab(int index, bool value)
    {
        propTabs[index].SetActive(value);
    }

    public string GetActiveTabType()
    {
        return propTabs[activeTab].type;
    }

    /* Tab index related methods */
    public void PropTabPointerDown(int tabIndex)
    {
        propTabs[tabIndex].TabPointerDown();
    }

    /// <summary>
    /// Uses the first tab whose type matches; an unknown type leaves the active tab and the strip
    /// untouched.
    /// </summary>
    public void SetActivePropTabByType(string type)
    {
        int tabIndex = -1;
        for (int i = 0; i < propTabs.Length; ++i)
        {
            if (propTabs[i].type == type)
            {
                tabIndex = i;
                break;
            }
        }

        if (tabIndex > -1)
        {
            SetActivePropTab(activeTab, false);
            activeTab = tabIndex;
            SetActivePropTab(activeTab, true);

            RefreshPropContent();
            SnapContentToActiveProp();
        }
    }

    /// <summary>
    /// Clicking the active tab again just re-activates it; either way the strip is rebuilt and
    /// re-centred on the equipped prop.
    /// </summary>
    public void PropTabClicked(int tabIndex)
    {
        propTabs[tabIndex].TabPointerUp();
        CSound.instance.PlaySfx("Button-Click");

        if (activeTab == tabIndex)
        {
            SetActivePropTab(activeTab, true);
        }
        else
        {
            SetActivePropTab(activeTab, false);
            activeTab = tabIndex;
            SetActivePropTab(activeTab, true);
        }

        RefreshPropContent();
        SnapContentToActiveProp();
    }

    /* Game prop element methods */
    private void RefreshPropContent()
    {
        /* Get all possible props */
        string type = propTabs[activeTab].type;
        // Only props of this tab's type that exist at the current location are eligible.
        string[] ids = DPropMaster.GetPropIdsByTypeByLocation(type, CGame.instance.currentLocation);

        /* Get all props of this type, ordered by unlock level */
        var acquirable = DPlayerProp.playerPropTable
            .Where(p => ids.Contains(p.GetFinalPropId())).OrderBy(p => p.level).ToList();

        /* Update prop count */
        propCount = acquirable.Count;

        /* Update scroll rect */
        for (int i = 0; i < propElementScript.Count; ++i)
        {
            /* Deactivate */
            if (i >= acquirable.Count)
            {
                // Slots beyond the prop count are hidden, which also clears their isEnabled flag.
                // Props beyond the slot count are not shown.
                propElementScript[i].SetActiveGameObject(false);
                continue;
            }

            /* Update state */
            if (acquirable[i].level > CPlayer.instance.level)
            {
                // A prop whose unlock level is above the player's level is shown locked and cannot
                // be selected.
                propElementScript[i].SetData(acquirable[i].GetFinalPropId(), false);
            }
            else
            {
                propElementScript[i].SetData(acquirable[i].GetFinalPropId(), true);
            }
        }
    }

    /// <summary>
    /// Rounds a content position to a multiple of elementWidth; exact multiples come back
    /// unchanged. For negative positions it picks the nearest multiple; negative is the usual case,
    /// since snap targets are clamped to zero or below. With width 100: −70 → −100, −30 → 0, and a
    /// tie of −50 → −100.
    /// </summary>
    private float SnapElementPosX(float posX)
    {
        float m = posX % elementWidth;
        if (m < 0)
        {
            float posX1 = posX - (elementWidth + m);
            float posX2 = posX - m;
            if (posX - posX1 > posX2 - posX)
            {
                return posX2;
            }
            return posX1;
        }

        if (m > 0)
        {
            float posX1 = posX - m;
            float posX2 = posX + (elementWidth - m);
            if (posX - posX1 > posX2 - posX)
            {
                return posX1;
            }
            return posX2;
        }

        return posX;
    }

    /* Manipulate Scroll Snapping */
    public void SnapContentToItem(int index)
    {
        // Element i sits at x = −i × elementWidth, clamped between 0 and the last element. With
        // width 100 and 3 props, index 4 gives −400, clamped to −200.
        float targetPosX = index * -elementWidth;
        int count = DPropMaster.GetPropIdsByTypeByLocation(propTabs[activeTab].type, CGame.instance.currentLocation).Count();
        if (targetPosX > 0)
        {
            targetPosX = 0;
        }

        if (targetPosX < (count - 1) * -elementWidth)
        {
            targetPosX = (count - 1) * -elementWidth;
        }

        // Halts the ScrollRect's inertia so it doesn't fight the tween; SnapComplete then marks
        // the element that ends up centred.
        propContentScrollRect.StopMovement();
        LeanTween.move(propContentRectTransform,
            new Vector2(targetPosX, 0f), 0.25f)
            .setOnComplete(SnapComplete);
    }

    public void SnapContentToActiveProp()
    {
        /* Get active element */
        int activeIndex = -1;
        string type = propTabs[activeTab].type;
        string propId = string.Empty;

        // Maps the tab's type code to the prop currently equipped for that type; an unrecognized
        // type leaves propId empty and the strip snaps to the first slot.
        if (type == "bg")
        {
            propId = CProps.instance.activeBgId;
        }
        else if (type == "spk")
        {
            propId = CProps.instance.activeSpeakerId;
        }
        else if (type == "spt")
        {
            propId = CProps.instance.activeSpotlightId;
        }
        else if (type == "plr")
        {
            propId = CProps.instance.activePillarId;
        }
        else if (type == "rf")
        {
            propId = CProps.instance.activeRoofId;
        }
        else if (type == "stg")
        {
            propId = CProps.instance.activeStageId;
        }
        else if (type == "cst")
        {
            propId = CProps.instance.activeCostumeId;
        }

        if (propId != string.Empty)
        {
            for (int i = 0; i < propElementScript.Count; ++i)
            {
                if (!propElementScript[i].gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Only visible slots are checked. An exact id match wins and stops the loop; until
                // then, each unlocked slot passed becomes the fallback. So when the equipped id
                // isn't listed, the last unlocked slot is chosen.
                if (propId == propElementScript[i].iconId)
                {
                    activeIndex = i;
                    break;
                }

                if (propElementScript[i].isEnabled)
                {
                    activeIndex = i;
                }
            }
        }

        if (activeIndex == -1)
        {
            SnapContentToItem(0);
            UpdateDisplayMark(-1);
        }
        else
        {
            SnapContentToItem(activeIndex);
            // isClick is false, so the chosen prop is equipped and marked without an analytics
            // update.
            SelectProp(activeIndex, false);
        }
    }

    /// <summary>
    /// Called when a drag ends; it snaps the current position to the nearest element, clamps it
    /// like SnapContentToItem, and eases out over 0.25 s.
    /// </summary>
    public void SnapContent()
    {
        float posX = propContentRectTransform.anchoredPosition.x;
        float targetPosX = SnapElementPosX(posX);
        int count = DPropMaster.GetPropIdsByTypeByLocation(propTabs[activeTab].type, CGame.instance.currentLocation).Count();

        if (targetPosX > 0)
        {
            targetPosX = 0;
        }

        if (targetPosX < (count - 1) * -elementWidth)
        {
            targetPosX = (count - 1) * -elementWidth;
        }

        propContentScrollRect.StopMovement();
        LeanTween.move(propContentRectTransform, new Vector2(targetPosX, 0f), 0.25f)
            .setEase(LeanTweenType.easeOutQuint)
            .setOnComplete(SnapComplete);
    }

    void SnapComplete()
    {
        float posX = SnapElementPosX(propContentRectTransform.anchoredPosition.x);
        // Converts the snapped x back to a slot index; for example, −200 with width 100 gives slot
        // 2. UpdateDisplayProp clamps out-of-range results.
        int displayPropIndex = (int)(posX / -elementWidth);
        UpdateDisplayProp(displayPropIndex);
    }

    void UpdateDisplayProp(int index)
    {
        int count = DPropMaster.GetPropIdsByTypeByLocation(propTabs[activeTab].type, CGame.instance.currentLocation).Count();

        // The index is clamped to [0, count − 1]; count comes from the location's prop list, not
        // from propCount.
        if (index < 0)
        {
            index = 0;
        }

        if (index >= count)
        {
            index = count - 1;
        }

        for (int i = 0; i < count; ++i)
        {
            // Exactly one slot is enlarged and given the active circle; its prop's description is
            // then shown.
            propElementScript[i].SetDisplayProp(index == i);
        }

        /* Update description */
        descriptionText.text = CLocalization.instance.GetStringWithID(
            DPropMaster.propTable[new CPropKey(propElementScript[index].iconId)].desc);
    }

    void UpdateDisplayMark(int index)
    {
        int count = DPropMaster.GetPropIdsByTypeByLocation(propTabs[activeTab].type, CGame.instance.currentLocation).Count();
        // An index of −1 clears every mark; any other index marks one slot, clamped to the last.
        if (index < 0)
        {
            for (int i = 0; i < count; ++i)
            {
                propElementScript[i].SetDisplayMark(false);
            }
        }
        else
        {
            if (index >= count)
            {
                index = count - 1;
            }

            for (int i = 0; i < count; ++i)
            {
                propElementScript[i].SetDisplayMark(index == i);
            }
        }
    }

    public void SelectProp(int index, bool isClick = false)
    {
        string type = propTabs[activeTab].type;
        string propId = propElementScript[index].iconId;
        // Locked slots are ignored. Analytics are recorded only for user clicks, while the equip
        // and mark happen for both clicks and automatic selection.
        if (propElementScript[index].isEnabled)
        {
            if (isClick)
            {
                CPlayer.instance.analyticDict.UpdateParam(type, propId);
            }
            CProps.instance.ChangeProp(type, propId);
            UpdateDisplayMark(index);
        }
    }

    public void MoveContentManually(Vector2 value)
    {
        /* 화면 해상도에 따른 차이 보정 */
        propContentRectTransform.anchoredPosition += value * CConst.instance.screenWidthFactor;

        /* Update content position on drag */
        int xPos = (int)(-propContentRectTransform.anchoredPosition.x) % 185;
        if (value.x < 0f && xPos > 95)
        {
            int idx = (int)(propContentRectTransform.anchoredPosition.x / -elementWidth) + 1;
            if (idx >= 0 && idx < propCount)
            {
                descriptionText.text = CLocalization.instance.GetStringWithID(
                    DPropMaster.propTable[new CPropKey(propElementScript[idx].iconId)].desc);
            }
        }
        else if (value.x > 0f && xPos < 90)
        {
            int idx = (int)(propContentRectTransform.anchoredPosition.x / -elementWidth);
            if (idx >= 0 && idx < propCount)
            {
                descriptionText.text = CLocalization.instance.GetStringWithID(
                    DPropMaster.propTable[new CPropKey(propElementScript[idx].iconId)].desc);
            }
        }
    }

    private void StopTextAnim()
    {
        if (_txtCoroutine != null)
        {
            // Stops any running scale animation and resets both texts to normal scale, so a new
            // upgrade restarts from a scale of 1.
            StopCoroutine(_txtCoroutine);
        }

        currLevelText.transform.localScale = currTapText.transform.localScale = Vector3.one;
        _txtCoroutine = null;
    }

    private void StartTextAnim()
    {
        StopTextAnim();

        _txtCoroutine = StartCoroutine(TextScaleAnim());
    }

    /// <summary>
    /// Over 0.25 s the level text grows to 1.25×, then over another 0.25 s it shrinks back; the tap
    /// text copies its scale every frame. The cached WaitForEndOfFrame is reused instead of
    /// allocated per frame.
    /// </summary>
    private IEnumerator TextScaleAnim()
    {
        float currentTick = 0f;
        Vector3 currentScale = currLevelText.transform.localScale;

        while (currentTick < _txtDuration)
        {
            currLevelText.transform.localScale = Vector3.Lerp(currentScale, _txtBigScale, currentTick / _txtDuration);
            currTapText.transform.localScale = currLevelText.transform.localScale;
            currentTick += Time.deltaTime;
            yield return _weof;
        }

        /* Return to normal scale */
        currentTick = 0f;
        // The shrink starts from whatever scale the first loop reached, since its last step stops
        // just short of t = 1.
        currentScale = currLevelText.transform.localScale;
        Vector3 targetScale = Vector3.one;

        while (currentTick < _txtDuration)
        {
            currLevelText.transform.localScale = Vector3.Lerp(currentScale, targetScale, currentTick / _txtDuration);
            currTapText.transform.localScale = currLevelText.transform.localScale;
            currentTick += Time.deltaTime;
            yield return _weof;
        }

        yield break;
    }
}

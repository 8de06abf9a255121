/*
 * Drives one souvenir row in a scrolling list: a single-buy button, an x10 buy button that slides
 * in and out, a toggle between the description and the bonus icons, and bonus balloons. Pointer
 * handlers call CUISouvenir.instance to buy and to scroll the list by the vertical part of drag
 * deltas. Each control keeps its own drag flag, so a drag cancels the tap on release. The x10
 * button appears after a hold on button 1 or after enough quick taps, and Update hides it again
 * after a quiet spell or once max level is reached. A successful buy plays a light effect and a
 * text pulse, which ends by calling CUISouvenir.instance.StartTextAnim.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class CUISouvenirElement : MonoBehaviour
{
    #region Variables Public

    public CUILightEffect _lightEffect;
    /// <summary>
    /// Souvenir id passed to Button1Press and Button10Press and matched against souvenirId in
    /// DSouvenirBonus.souvenirBonusTable. It hides the inherited Object.name, so these lookups use
    /// this field, not the GameObject's name.
    /// </summary>
    public string name;

    // button 1
    public Image icon;
    public Image iconBackground;
    public Text nameText;
    public Text levelText;
    public Text incomeText;
    public GameObject desc;
    public Text descText;
    private bool iconIsDrag = false;

    public Text button1IncomeText;
    public Text button1PriceText;
    public Text button1MaxText;
    public Image button1Image;
    public Image button1HeartImage;
    private bool button1IsDrag = false;
    /// <summary>
    /// Number of successful short taps in the current run, each within quickTapGap seconds of the
    /// one before; it is reset when the gap is too long and when the x10 button finishes hiding.
    /// </summary>
    private int quickTapCount = 0;

    /// <summary>
    /// Set by SetButton1Display. It only decides whether the pressed tint is applied; whether a buy
    /// happens is decided by the return value of Button1Press.
    /// </summary>
    private bool button1Enabled = false;

    // button x10
    public GameObject button10;
    public RectTransform button10RectTransform;
    public Image button10Image;
    public Image button10HeartImage;
    public Text button10IncomeText;
    public Text button10PriceText;
    public Text button10MaxText;
    private bool button10IsDrag = false;

    private bool button10Enabled = false;

    // toggle
    public Image toggleButton;
    public Image toggleIcon;
    public Text toggleText;
    private bool toggleIsDrag = false;

    // bonus group
    private bool iconBonusIsDrag = false;
    public GameObject bonusIconGroup;
    /// <summary>
    /// ToggleBonusFunction and OnPointerBonusUp loop over five entries, so baloons needs at least
    /// five elements; all four arrays are indexed by the same bonus index.
    /// </summary>
    public GameObject[] baloons;
    public RectTransform[] bonusIconRectTransforms;
    public Image[] bonusIcons;
    public Text[] bonusTexts;
    #endregion

    #region Variables Private

    /// <summary>
    /// Seconds button 1 has been held, accumulated in Update while the pointer is down.
    /// </summary>
    private float currentHoldTick = 0;
    /// <summary>
    /// Countdown in seconds before the x10 button hides. Each interaction with either button
    /// refills it to button10ShowDuration.
    /// </summary>
    private float currentButton10ShowTick = 0;
    private float currentBonusShowTick = 0;
    private int showIndex;

    /// <summary>
    /// Time of the last successful quick tap; DateTime.MinValue means no tap run is in progress.
    /// </summary>
    private DateTime quickTapTime = DateTime.MinValue;

    private bool isPointerDown = false;
    private readonly float holdDuration = 0.5f;
    private readonly float button10ShowDuration = 2.0f;

    /// <summary>
    /// Set together with button10Active in Button10Animation. It marks the x10 button as shown from
    /// the moment the slide starts.
    /// </summary>
    private bool showButton10 = false;

    /// <summary>
    /// A balloon starts at y = 3 and eases down to y = -3 over baloonAnimTime (0.5 s).
    /// </summary>
    private readonly Vector2 baloonTopPos = new Vector2(-40.0f, 3.0f);
    private readonly Vector2 baloonBotPos = new Vector2(-40.0f, -3.0f);
    private readonly float baloonAnimTime = .5f;

    private readonly float bonusShowDuration = 3.0f;
    private bool showBonus = false;

    private bool button10Active = false;
    /// <summary>
    /// The x10 button slides between x = -19 (hidden) and x = -142 (shown) over button10AnimTime
    /// (0.5 s).
    /// </summary>
    private readonly Vector2 button10HidePos = new Vector2(-19.0f, 2.0f);
    private readonly Vector2 button10ShowPos = new Vector2(-142.0f, 2.0f);
    private readonly float button10AnimTime = .5f;

    /// <summary>
    /// Handle to the running text pulse, kept so a new pulse can stop the old one first.
    /// </summary>
    private Coroutine _txtCoroutine;
    private readonly Vector3 _txtBigScale = Vector3.one * 1.25f;
    private readonly float _txtDuration = 0.25f;
    private readonly WaitForEndOfFrame _weof = new WaitForEndOfFrame();

    /// <summary>
    /// Set by either display method at max level. Update then stops the hold from opening the x10
    /// button and hides it if it is shown.
    /// </summary>
    private bool isMaxLevel = false;
    #endregion

    #region Methods Button 1
    public void OnPointer1Down()
    {
        currentHoldTick = 0;
        // Refilling the countdown here restarts the hide timer, and isPointerDown pauses it in
        // Update for as long as the finger stays down.
        currentButton10ShowTick = this.button10ShowDuration;
        isPointerDown = true;
        button1IsDrag = false;

        if (button1Enabled)
        {
            button1Image.color = CConst.instance.whiteDisabled;
            button1HeartImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void OnPointer1Up()
    {
        // short press
        if ((currentHoldTick < holdDuration) && !button1IsDrag)
        {
            // buy only count if upgrade success
            if (CUISouvenir.instance.Button1Press(name))
            {
                _lightEffect.StartEffect();
                StartTextAnim();

                // The first successful tap starts a run at a count of 1.
                if (quickTapTime == DateTime.MinValue)
                {
                    quickTapCount = 1;
                    quickTapTime = DateTime.Now;
                }
                else
                {
                    // Example with quickTapGap 0.5 and quickTapCountToShow 3: successful taps at
                    // 0, 0.3 and 0.6 s count 1, 2 and 3, and the third tap shows x10. A longer
                    // gap, or a tap while x10 is already shown, restarts the count at 1.
                    if ((!showButton10) && (DateTime.Now - quickTapTime).TotalSeconds <= CConst.instance.quickTapGap)
                    {
                        quickTapCount++;
                        if (quickTapCount >= CConst.instance.quickTapCountToShow)
                        {
                            currentButton10ShowTick = this.button10ShowDuration;
                            Button10Animation(true);
                        }
                    }
                    else
                        quickTapCount = 1;
                    quickTapTime = DateTime.Now;
                }
            }
        }

        // Hold time and tint are reset on every release, whether or not a buy happened.
        currentHoldTick = 0;
        isPointerDown = false;
        button1Image.color = CConst.instance.whiteEnabled;
        button1HeartImage.color = CConst.instance.whiteEnabled;
    }

    public void On1Drag(BaseEventData data)
    {
        // Drags are ignored while tutorial mask 4118 is set.
        if(CTutorial.instance.GetMaskValueDictionary(4118)) return;

        PointerEventData tempData = (PointerEventData)data;
        Vector2 tempVec2 = tempData.delta;

        // Only vertical movement above minDragThreshold counts as a drag. Smaller deltas neither
        // cancel the tap nor scroll the list, unlike the other drag handlers, which act on any
        // delta.
        if (Math.Abs(tempVec2.y) > CConst.instance.minDragThreshold)
        {
            button1IsDrag = true;

            // The horizontal part is zeroed so the list only scrolls vertically.
            tempVec2.x = 0;

            CUISouvenir.instance.MoveContentManually(tempVec2);
        }
    }
    #endregion

    #region Methods Button 1 Display

    /// <summary>
    /// bonusStatus selects the yellow style over the purple one, and status selects the active or
    /// inactive look. The level cap is checked only in the purple branch, so the yellow branch
    /// never shows the max text.
    /// </summary>
    public void SetButton1Display(bool status, int currLevel)
    {
        bool bonusStatus = DSouvenirBonus.GetAnySouvenirWithLevelAddition(name, currLevel, 1);

        if (bonusStatus)
        {
            if (status)
            {
                button1Image.sprite = CConst.instance.buttonYellowActive;
                button1HeartImage.enabled = true;
                button1HeartImage.sprite = CConst.instance.redHeart;
                button1IncomeText.enabled = true;
                button1IncomeText.color = CConst.instance.yellowButtonBrownDark;
                button1PriceText.enabled = true;
                button1PriceText.color = CConst.instance.yellowButtonBrownLight;
                button1MaxText.enabled = false;

                button1Enabled = true;
            }
            else
            {
                button1Image.sprite = CConst.instance.buttonYellowInactive;
                button1HeartImage.enabled = true;
                button1HeartImage.sprite = CConst.instance.yellowHeart;
                button1IncomeText.enabled = true;
                button1IncomeText.color = CConst.instance.yellowButtonDisabledDark;
                button1PriceText.enabled = true;
                button1PriceText.color = CConst.instance.yellowButtonDisabledLight;
                button1MaxText.enabled = false;

                button1Enabled = false;
            }
        }
        else
        {
            // With status true at max level, this test fails and the next branch shows the max
            // label with the button disabled.
            if (status && (currLevel < DSouvenir.maxSouvenirLevel))
            {
                button1Image.sprite = CConst.instance.buttonPurpleActive;
                button1HeartImage.enabled = true;
                button1HeartImage.sprite = CConst.instance.redHeart;
                button1IncomeText.enabled = true;
                button1IncomeText.color = CConst.instance.whiteEnabled;
                button1PriceText.enabled = true;
                button1PriceText.color = CConst.instance.purpleButtonYellow;
                button1MaxText.enabled = false;

                button1Enabled = true;
            }
            else if (currLevel >= DSouvenir.maxSouvenirLevel)
            {
                button1Image.sprite = CConst.instance.buttonPurpleInactive;
                button1HeartImage.enabled = false;
                button1IncomeText.enabled = false;
                button1PriceText.enabled = false;
                button1MaxText.enabled = true;
                button1MaxText.text = CLocalization.instance.GetStringWithID(900000045, string.Empty).ToUpper();

                // Makes Update stop the hold from opening the x10 button and hide it if shown.
                this.isMaxLevel = true;

                button1Enabled = false;
            }
            else
            {
                button1Image.sprite = CConst.instance.buttonPurpleInactive;
                button1HeartImage.enabled = true;
                button1HeartImage.sprite = CConst.instance.purpleHeart;
                button1IncomeText.enabled = true;
                button1IncomeText.color = CConst.instance.purpleButtonDisabledDark;
                button1PriceText.enabled = true;
                button1PriceText.color = CConst.instance.purpleButtonDisabledLight;
                button1MaxText.enabled = false;

                button1Enabled = false;
            }
        }
    }
    #endregion

    #region Methods Button x10

    /// <summary>
    /// The x10 button has no hold tracking; only the drag flag and the tint are reset.
    /// </summary>
    public void OnPointer10Down()
    {
        button10IsDrag = false;

        if (button10Enabled)
        {
            button10Image.color = CConst.instance.whiteDisabled;
            button10HeartImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void OnPointer10Up()
    {
        // reset show button 10 tick
        currentButton10ShowTick = button10ShowDuration;

        if (!button10IsDrag)
        {
            // buy only count if upgrade success
            if (CUISouvenir.instance.Button10Press(name))
            {
                _lightEffect.StartEffect();
                StartTextAnim();
            }
        }

        button10Image.color = CConst.instance.whiteEnabled;
        button10HeartImage.color = CConst.instance.whiteEnabled;
    }

    public void On10Drag(BaseEventData data)
    {
        // Any delta marks a drag here; there is no threshold and no tutorial check, unlike
        // On1Drag.
        button10IsDrag = true;
        currentButton10ShowTick = button10ShowDuration;

        PointerEventData tempData = (PointerEventData)data;
        Vector2 tempVec2 = tempData.delta;
        tempVec2.x = 0;

        CUISouvenir.instance.MoveContentManually(tempVec2);
    }

    /// <summary>
    /// Same style rules as SetButton1Display, but checked with an addition of 10 levels and x10
    /// sprites; its max-level branch also sets isMaxLevel.
    /// </summary>
    public void SetButton10Display(bool status, int currLevel)
    {
        bool bonusStatus = DSouvenirBonus.GetAnySouvenirWithLevelAddition(name, currLevel, 10);

        if (bonusStatus)
        {
            if (status)
            {
                button10Image.sprite = CConst.instance.buttonx10YellowActive;
                button10HeartImage.enabled = true;
                button10HeartImage.sprite = CConst.instance.redHeart;
                button10IncomeText.enabled = true;
                button10IncomeText.color = CConst.instance.yellowButtonBrownDark;
                button10PriceText.enabled = true;
                button10PriceText.color = CConst.instance.yellowButtonBrownLight;
                button10MaxText.enabled = false;

                button10Enabled = true;
            }
            else
            {
                button10Image.sprite = CConst.instance.buttonx10YellowInactive;
                button10HeartImage.enabled = true;
                button10HeartImage.sprite = CConst.instance.yellowHeart;
                button10IncomeText.enabled = true;
                button10IncomeText.color = CConst.instance.yellowButtonDisabledDark;
                button10PriceText.enabled = true;
                button10PriceText.color = CConst.instance.yellowButtonDisabledLight;
                button10MaxText.enabled = false;

                button10Enabled = false;
            }
        }
        else
        {
            if (status && (currLevel < DSouvenir.maxSouvenirLevel))
            {
                button10Image.sprite = CConst.instance.buttonx10PurpleActive;
                button10HeartImage.enabled = true;
                button10HeartImage.sprite = CConst.instance.redHeart;
                button10IncomeText.enabled = true;
                button10IncomeText.color = CConst.instance.whiteEnabled;
                button10PriceText.enabled = true;
                button10PriceText.color = CConst.instance.purpleButtonYellow;
                button10MaxText.enabled = false;

                button10Enabled = true;
            }
            else if (currLevel >= DSouvenir.maxSouvenirLevel)
            {
                button10Image.sprite = CConst.instance.buttonx10PurpleInactive;
                button10HeartImage.enabled = false;
                button10IncomeText.enabled = false;
                button10PriceText.enabled = false;
                button10MaxText.enabled = true;
                button10MaxText.text = CLocalization.instance.GetStringWithID(900000045, string.Empty).ToUpper();

                this.isMaxLevel = true;

                button10Enabled = false;
            }
            else
            {
                button10Image.sprite = CConst.instance.buttonx10PurpleInactive;
                button10HeartImage.enabled = true;
                button10HeartImage.sprite = CConst.instance.purpleHeart;
                button10IncomeText.enabled = true;
                button10IncomeText.color = CConst.instance.purpleButtonDisabledDark;
                button10PriceText.enabled = true;
                button10PriceText.color = CConst.instance.purpleButtonDisabledLight;
                button10MaxText.enabled = false;

                button10Enabled = false;
            }
        }
    }

    public void Button10Animation(bool status)
    {
        this.button10Active = status;
        showButton10 = status;
        // Example: showing snaps the button to x = -19 and eases it to x = -142 in 0.5 s; hiding
        // runs the reverse.
        Vector2 fromPos = this.button10Active ? button10HidePos : button10ShowPos;
        Vector2 toPos = this.button10Active ? button10ShowPos : button10HidePos;
        // When showing, the object is activated before the tween so it is visible as it slides in.
        // When hiding, it stays active until Button10CompleteFunction turns it off.
        if (this.button10Active)
        {
            this.button10.SetActive(this.button10Active);
        }
        // Snapping to the start position means a repeated call restarts the slide from its edge
        // rather than from wherever the button is.
        button10RectTransform.anchoredPosition = fromPos;

        LeanTween.move(button10RectTransform, toPos, button10AnimTime)
            .setEase(LeanTweenType.easeOutQuint)
            .setOnComplete(this.Button10CompleteFunction);
    }

    void Button10CompleteFunction()
    {
        // After a hide, the quick-tap run is cleared so the next taps start a fresh count.
        if (!this.button10Active)
        {
            quickTapTime = DateTime.MinValue;
            quickTapCount = 0;
        }

        // Uses the latest button10Active value, so a show that starts during a hide tween keeps
        // the button active.
        this.button10.SetActive(button10Active);
    }
    #endregion

    #region Methods Icon
    public void OnIconPointerDown()
    {
        iconIsDrag = false;
        icon.color = CConst.instance.whiteDisabled;
        iconBackground.color = CConst.instance.whiteDisabled;
    }

    public void OnIconPointerUp()
    {
        if (!iconIsDrag)
        {
            CSound.instance.PlaySfx("Button-Click");
            // A tap on the icon toggles the bonus view, the same as the toggle button.
            ToggleBonusFunction();
        }

        icon.color = CConst.instance.whiteEnabled;
        iconBackground.color = CConst.instance.whiteEnabled;
    }

    public void OnIconPointerDrag(BaseEventData data)
    {
        iconIsDrag = true;
        PointerEventData tempData = (PointerEventData)data;
        Vector2 tempVec2 = tempData.delta;
        tempVec2.x = 0;

        CUISouvenir.instance.MoveContentManually(tempVec2);
    }
    #endregion

    #region Methods Toggle
    public void OnPointerToggleDown()
    {
        toggleIsDrag = false;
        toggleButton.color = CConst.instance.whiteDisabled;
        toggleIcon.color = CConst.instance.whiteDisabled;
    }

    public void OnPointerToggleUp()
    {
        if (!toggleIsDrag)
        {
            CSound.instance.PlaySfx("Button-Click");
            ToggleBonusFunction();
        }

        // The bonus timer is refilled on every release, even after a drag.
        currentBonusShowTick = bonusShowDuration;
        
        toggleButton.color = CConst.instance.whiteEnabled;
        toggleIcon.color = CConst.instance.whiteEnabled;
    }

    private void ToggleBonusFunction()
    {
        showBonus = !showBonus;
        // The description and the bonus icons are shown one at a time; showBonus decides which.
        desc.SetActive(!showBonus);
        bonusIconGroup.SetActive(showBonus);

        toggleButton.color = CConst.instance.whiteEnabled;
        toggleText.color = CConst.instance.whiteEnabled;
        if (showBonus)
            toggleIcon.sprite = CConst.instance.thunderInactive;
        else
            toggleIcon.sprite = CConst.instance.thunderActive;

        // When the bonus group opens, all five balloons are closed so none stays open from
        // earlier.
        if (showBonus)
        {
            for (int i = 0; i < 5; i++)
            {
                baloons[i].SetActive(false);
            }
        }
    }

    public void OnToggleDrag(BaseEventData data)
    {
        if(CTutorial.instance.GetMaskValueDictionary(4118)) return;

        toggleIsDrag = true;
        PointerEventData tempData = (PointerEventData)data;
        Vector2 tempVec2 = tempData.delta;
        tempVec2.x = 0;

        CUISouvenir.instance.MoveContentManually(tempVec2);
    }
    #endregion

    #region Methods Bonus
    public void OnPointerBonusDown(int index)
    {
        iconBonusIsDrag = false;

        bonusIcons[index].color = CConst.instance.whiteDisabled;
    }

    public void OnPointerBonusUp(int index)
    {
        if (!iconBonusIsDrag)
        {
            CSound.instance.PlaySfx("Button-Click");

            showIndex = index;
            // Tapping the icon whose balloon is open closes it. Otherwise every balloon is closed,
            // this one opens at the top position and eases down, so at most one is open.
            if (baloons[index].activeInHierarchy)
                baloons[index].SetActive(false);
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    baloons[i].SetActive(false);
                }
                baloons[index].SetActive(true);
                baloons[index].GetComponent<RectTransform>().anchoredPosition = this.baloonTopPos;

                // showIndex was just set to index, so this tweens the balloon that was opened.
                LeanTween.move(baloons[this.showIndex].GetComponent<RectTransform>(), this.baloonBotPos, this.baloonAnimTime)
            .setEase(LeanTweenType.easeOutQuint);
            }

            currentBonusShowTick = bonusShowDuration;
        }

        bonusIcons[index].color = CConst.instance.whiteEnabled;
    }

    public void OnPointerBonusDrag(BaseEventData data)
    {
        if(CTutorial.instance.GetMaskValueDictionary(4118)) return;

        iconBonusIsDrag = true;
        PointerEventData tempData = (PointerEventData)data;
        Vector2 tempVec2 = tempData.delta;
        tempVec2.x = 0;

        CUISouvenir.instance.MoveContentManually(tempVec2);
    }

    /// <summary>
    /// With the default -1, only the group is shown. A valid index also sets the unlocked sprite,
    /// opens its balloon in place without the drop tween, and plays one icon pulse; other open
    /// balloons are left as they are.
    /// </summary>
    public void ShowBonusGroup(int showBonusIndex = -1)
    {
        showBonus = true;
        desc.SetActive(false);
        bonusIconGroup.SetActive(true);
        currentBonusShowTick = this.bonusShowDuration;
        toggleIcon.sprite = CConst.instance.thunderInactive;

        if (showBonusIndex != -1)
        {
            this.SetBonusIconDisplay(showBonusIndex, true);

            baloons[showBonusIndex].SetActive(true);
            StartCoroutine(this.BonusIconAnimation(showBonusIndex));
        }
    }

    /// <summary>
    /// The outer loop runs once because of the yield break. At 2 units per second the icon grows
    /// from 1 to 1.2 in about 0.1 s, so about six frames at 60 fps, then shrinks back the same way.
    /// Both ends are clamped so the pulse finishes at exactly 1.
    /// </summary>
    IEnumerator BonusIconAnimation(int index)
    {
        while (true)
        {
            this.bonusIconRectTransforms[index].localScale = Vector3.one;

            yield return CConst.instance.waitForEndofFrame;

            while (this.bonusIconRectTransforms[index].localScale.x < 1.2f)
            {
                this.bonusIconRectTransforms[index].localScale +=
                    Vector3.one * 2.0f * Time.deltaTime;

                yield return CConst.instance.waitForEndofFrame;
            }

            this.bonusIconRectTransforms[index].localScale = Vector3.one * 1.2f;

            yield return CConst.instance.waitForEndofFrame;

            while (this.bonusIconRectTransforms[index].localScale.x > 1.0f)
            {
                this.bonusIconRectTransforms[index].localScale -=
                    Vector3.one * 2.0f * Time.deltaTime;

                yield return CConst.instance.waitForEndofFrame;
            }

            this.bonusIconRectTransforms[index].localScale = Vector3.one;

            yield return CConst.instance.waitForEndofFrame;

            yield break;
        }
    }

    /// <summary>
    /// Closes the group without touching the balloons or the bonus timer.
    /// </summary>
    public void HideBonusGroup()
    {
        showBonus = false;
        desc.SetActive(true);
        bonusIconGroup.SetActive(false);
        toggleIcon.sprite = CConst.instance.thunderActive;
    }

    public void HideBonusIcon(int index)
    {
        baloons[index].SetActive(false);
    }

    public void SetBonusIconDisplay(int index, bool status)
    {
        // First() throws InvalidOperationException if no row matches this souvenir and index.
        CSouvenirBonusValue bonusRow = DSouvenirBonus.souvenirBonusTable.Where(s => s.souvenirId == this.name && s.bonusIndex == index).First();

        if (status)
        {
            // An unlocked icon uses the bonusId sprite, and a locked icon uses the bonusId with
            // "-locked" appended.
            DSouvenirBonusMaster.GetSouvenirBonusIcon(bonusRow.bonusId).ApplySpriteRepository(ref bonusIcons[index]);
        }
        else
        {
            DSouvenirBonusMaster.GetSouvenirBonusIcon(bonusRow.bonusId + "-locked").ApplySpriteRepository(ref bonusIcons[index]);
        }
    }


    #endregion

    #region MonoBehaviour
    void Update()
    {
        // While tutorial mask 4118 is set, the whole update is skipped, so neither the hold time
        // nor the x10 countdown advances.
        if(CTutorial.instance.GetMaskValueDictionary(4118)) return;

        if (isPointerDown && !button1IsDrag && !this.isMaxLevel)
        {
            currentHoldTick += Time.deltaTime;
            if (currentHoldTick >= holdDuration)
            {
                // The showButton10 guard makes a long hold open the button, and play the click,
                // only once.
                if (!showButton10)
                {
                    CSound.instance.PlaySfx("Button-Click");
                    currentButton10ShowTick = button10ShowDuration;
                    Button10Animation(true);
                }
            }
        }

        // The countdown runs only while button 1 is released. Example: two seconds after the last
        // x10 release or refill, the button slides away. Button10Animation(false) clears
        // showButton10, so the hide starts only once.
        if (showButton10  && !isPointerDown)
        {
            currentButton10ShowTick -= Time.deltaTime;
            if ((currentButton10ShowTick <= 0) || this.isMaxLevel)
            {
                Button10Animation(false);
            }
        }
    }
    #endregion

    private void StopTextAnim()
    {
        if (_txtCoroutine != null)
            StopCoroutine(_txtCoroutine);

        // Resets both texts to scale 1 so an interrupted pulse does not leave them enlarged.
        incomeText.transform.localScale = levelText.transform.localScale = Vector3.one;
        _txtCoroutine = null;
    }

    private void StartTextAnim()
    {
        // Stopping first keeps a rapid buy from running two pulses on the same texts.
        StopTextAnim();
        _txtCoroutine = StartCoroutine(TextScaleAnim());
    }

    IEnumerator TextScaleAnim()
    {
        float currentTick = 0;
        Vector3 currentScale = incomeText.transform.localScale;

        // Grows from the current scale to 1.25 over 0.25 s, then shrinks to 1 over another 0.25 s;
        // levelText copies incomeText's scale each frame.
        while (currentTick < _txtDuration)
        {
            incomeText.transform.localScale = Vector3.Lerp(currentScale, _txtBigScale, currentTick / _txtDuration);
            levelText.transform.localScale = incomeText.transform.localScale;
            currentTick += Time.deltaTime;
            yield return _weof;
        }

        currentTick = 0;
        currentScale = incomeText.transform.localScale;
        Vector3 targetScale = Vector3.one;

        while (currentTick < _txtDuration)
        {
            incomeText.transform.localScale = Vector3.Lerp(currentScale, targetScale, currentTick / _txtDuration);
            levelText.transform.localScale = incomeText.transform.localScale;
            currentTick += Time.deltaTime;
            yield return _weof;
        }

        // Runs only when the pulse finishes; a pulse cut short by StopTextAnim never reaches this
        // call.
        CUISouvenir.instance.StartTextAnim();
    }
}

/*
 * Drives one row of a scrolling viewer list, which has a single-purchase button and a x10 button
 * that slides in beside it. Purchases go through CUIViewer.instance with this row's name. When a
 * purchase succeeds, the row plays a light effect and pulses its quantity and income texts. Quick
 * repeated taps, or holding the first button, slide the x10 button in. Update then hides it again
 * once the pointer has been released for showButton10Duration, or once the row reaches max level.
 * Vertical drags on either button scroll the list through CUIViewer.MoveContentManually, and
 * tutorial mask 4121 turns off the drag and hold handling for the first button.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class CUIViewerElement : MonoBehaviour
{
    public string name;

    // On UI in scroll rect.
    public Image icon;
    public Text nameText;
    public Text qtyText;
    public Text descText;
    public Text incomeText;

    public Text button1IncomeText;
    public Text button1PriceText;
    public Text button1MaxText;
    public Image button1Image;
    public Image button1HeartImage;

    // Way out of scroll rect.
    public GameObject button10;
    public RectTransform button10RectTransform;
    public Image button10Image;
    public Image button10HeartImage;
    public Text button10IncomeText;
    public Text button10PriceText;
    public Text button10MaxText;

    // Private.
    private bool button1IsDrag;
    private bool button10IsDrag;

    /// <summary>
    /// DateTime.MinValue means no tap run is in progress. Button10CompleteFunction puts it back to
    /// this value after the x10 button has finished hiding.
    /// </summary>
    private DateTime quickTapTime = DateTime.MinValue;
    private int quickTapCount;

    private bool button1Enabled;
    private bool button10Enabled;

    /// <summary>
    /// Seconds the first button must stay pressed, without dragging, before Update shows the x10
    /// button.
    /// </summary>
    private float holdDuration = 0.5f;
    private float currentHoldTick = 0f;

    /// <summary>
    /// Presses, drags and reveals refill currentButton10ShowTick to this value. Update counts it
    /// down only while the pointer is up.
    /// </summary>
    private float showButton10Duration = 2f;
    private float currentButton10ShowTick;

    private bool isPointerDown = false;
    private bool showButton10 = false;

    /// <summary>
    /// Only x differs, so the x10 button slides horizontally between x = -19 (hidden) and x = -142
    /// (shown).
    /// </summary>
    private Vector2 button10HidePos = new Vector2(-19.0f, 2.0f);
    private Vector2 button10ShowPos = new Vector2(-142.0f, 2.0f);
    private float button10AnimTime = 0.5f;
    private bool button10Active = false;

    /// <summary>
    /// Set by either display method when the quantity reaches DViewer.maxViewerLevel. Once set, it
    /// blocks hold-to-show and makes Update hide the x10 button.
    /// </summary>
    private bool isMaxLevel = false;

    /// <summary>
    /// The text pulse grows to 1.25x over _txtDuration seconds, then shrinks back over the same
    /// time.
    /// </summary>
    private Vector3 _txtBigScale = Vector3.one * 1.25f;
    private float _txtDuration = 0.25f;
    private WaitForEndOfFrame _weof = new WaitForEndOfFrame();
    public Image _hypeBarImage;
    public CUILightEffect _lightEffect;
    private Coroutine _txtCoroutine;


    // Event handler.
    public void OnPointer1Down()
    {
        // Reset.
        currentHoldTick = 0f;
        // Refilling the timer here means a visible x10 button gets its full show time again after
        // this press ends.
        currentButton10ShowTick = showButton10Duration;

        isPointerDown = true;
        button1IsDrag = false;

        // The button is dimmed only when enabled, so a disabled button keeps its inactive look
        // while pressed.
        if (button1Enabled)
        {
            button1Image.color = CConst.instance.whiteDisabled;
            button1HeartImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void OnPointer1Up()
    {
        // A release counts as a tap only if it came before the hold threshold and no vertical drag
        // happened. A hold that revealed the x10 button does not also purchase.
        if (currentHoldTick < holdDuration && !button1IsDrag)
        {
            if (CUIViewer.instance.Button1Press(name))
            {
                _lightEffect.StartEffect();
                StartTextAnim();
                // MinValue here means this is the first successful tap of a new run.
                if (quickTapTime == DateTime.MinValue)
                {
                    quickTapTime = DateTime.Now;
                    quickTapCount = 1;
                }
                else
                {
                    if (!showButton10)
                    {
                        // Taps spaced no more than quickTapGap seconds apart raise the count: 1,
                        // then 2, then 3. When it reaches quickTapCountToShow, the x10 button
                        // slides in. A slower tap starts a new run at 1.
                        if ((DateTime.Now - quickTapTime).TotalSeconds <= CConst.instance.quickTapGap)
                        {
                            quickTapCount++;

                            if (quickTapCount >= CConst.instance.quickTapCountToShow)
                            {
                                // Show Button10.
                                currentButton10ShowTick = showButton10Duration;
                                Button10Animation(true);
                            }
                        }
                        else
                        {
                            quickTapCount = 1;
                        }
                    }
                    else
                    {
                        // While the x10 button is already showing, the run restarts at 1 instead
                        // of growing.
                        quickTapCount = 1;
                    }

                    // The gap is measured from the previous successful tap, not from the first tap
                    // of the run.
                    quickTapTime = DateTime.Now;
                }
            }
        }

        // Reset.
        currentHoldTick = 0f;
        isPointerDown = false;
        // Colors are restored whether or not the button was dimmed on press.
        button1Image.color = CConst.instance.whiteEnabled;
        button1HeartImage.color = CConst.instance.whiteEnabled;
    }

    public void On1Drag(BaseEventData data)
    {
        // During this tutorial step drags are ignored, so button1IsDrag stays false and the
        // release still counts as a tap.
        if (CTutorial.instance.GetMaskValueDictionary(4121))
        {
            return;
        }

        PointerEventData d = (PointerEventData)data;

        Vector2 vec = d.delta;

        // Only vertical movement beyond minDragThreshold counts as a drag. Once flagged, the
        // release will not purchase, and x is zeroed so the list scrolls vertically only.
        if (Math.Abs(vec.y) > CConst.instance.minDragThreshold)
        {
            button1IsDrag = true;
            vec.x = 0f;
            CUIViewer.instance.MoveContentManually(vec);
        }
    }

    public void SetButton1Display(bool status, int currQty)
    {
        // Three looks: purchasable and below max gives active; at or above max shows the max label
        // whatever status is; anything else gives the inactive look with purple tints.
        if (status && currQty < DViewer.maxViewerLevel)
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
        else if (currQty >= DViewer.maxViewerLevel)
        {
            button1Image.sprite = CConst.instance.buttonPurpleInactive;

            button1HeartImage.enabled = false;
            button1IncomeText.enabled = false;
            button1PriceText.enabled = false;

            button1MaxText.enabled = true;
            // The max label comes from a localization lookup and is upper-cased.
            button1MaxText.text = CLocalization.instance.GetStringWithID(900000045, string.Empty).ToUpper();

            isMaxLevel = true;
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

    public void OnPointer10Down()
    {
        button10IsDrag = false;
        if (button10Enabled)
        {
            button10Image.color = CConst.instance.whiteDisabled;
            button10HeartImage.color = CConst.instance.whiteDisabled;
        }
    }

    /// <summary>
    /// Each release keeps the x10 button visible for a fresh showButton10Duration.
    /// </summary>
    public void OnPointer10Up()
    {
        currentButton10ShowTick = showButton10Duration;
        if (!button10IsDrag)
        {
            if (CUIViewer.instance.Button10Press(name))
            {
                _lightEffect.StartEffect();
                StartTextAnim();
            }
        }
        button10Image.color = CConst.instance.whiteEnabled;
        button10HeartImage.color = CConst.instance.whiteEnabled;
    }

    /// <summary>
    /// Any drag on the x10 button counts, with no threshold and no tutorial check, and it also
    /// refills the show timer.
    /// </summary>
    public void On10Drag(BaseEventData data)
    {
        button10IsDrag = true;
        currentButton10ShowTick = showButton10Duration;

        PointerEventData d = (PointerEventData)data;

        Vector2 vec = d.delta;
        vec.x = 0f;

        CUIViewer.instance.MoveContentManually(vec);
    }

    /// <summary>
    /// Mirrors SetButton1Display, but uses the x10 sprites and texts and sets button10Enabled.
    /// </summary>
    public void SetButton10Display(bool status, int currQty)
    {
        if (status && currQty < DViewer.maxViewerLevel)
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
        else if (currQty >= DViewer.maxViewerLevel)
        {
            button10Image.sprite = CConst.instance.buttonx10PurpleInactive;

            button10HeartImage.enabled = false;
            button10IncomeText.enabled = false;
            button10PriceText.enabled = false;

            button10MaxText.enabled = true;
            button10MaxText.text = CLocalization.instance.GetStringWithID(900000045, string.Empty).ToUpper();

            isMaxLevel = true;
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

    public void Button10Animation(bool status)
    {
        button10Active = status;
        showButton10 = status;

        // Both directions start from a fixed position, so a call made mid-tween snaps the button
        // to its start before tweening.
        Vector2 startPos = button10Active ? button10HidePos : button10ShowPos;
        Vector2 endPos = button10Active ? button10ShowPos : button10HidePos;

        // Enable the button10 before moving it to its starting position.
        if (button10Active)
        {
            // When hiding, deactivation waits for Button10CompleteFunction so the slide-out stays
            // visible.
            button10.SetActive(button10Active);
        }

        button10RectTransform.anchoredPosition = startPos;
        LeanTween.move(button10RectTransform, endPos, button10AnimTime).
        setEase(LeanTweenType.easeOutQuint).setOnComplete(Button10CompleteFunction);
    }

    void Button10CompleteFunction()
    {
        // If making button10 inactive, reset quick-tap.
        if (!button10Active)
        {
            // Clearing the run here means the next tap after hiding starts counting from scratch.
            quickTapTime = DateTime.MinValue;
            quickTapCount = 0;
        }

        button10.SetActive(button10Active);
    }

    void Update()
    {
        // Disable holding-button10 if doing a tutorial involving multiple taps.
        if (CTutorial.instance.GetMaskValueDictionary(4121))
        {
            return;
        }

        // The hold timer only advances while the first button is pressed, not dragged and below
        // max. At about 60 fps it reaches 0.5 s after roughly 30 frames.
        if (isPointerDown && !button1IsDrag && !isMaxLevel)
        {
            currentHoldTick += Time.deltaTime;
            // The !showButton10 guard stops the click sound and animation from repeating every
            // frame once the button is shown.
            if (currentHoldTick >= holdDuration && !showButton10)
            {
                CSound.instance.PlaySfx("Button-Click", 0f, false);
                currentButton10ShowTick = showButton10Duration;
                Button10Animation(true);
            }
        }

        // isPointerDown is set only by the first button's handlers. With the default 2 s, the x10
        // button hides about 2 s after release, or at once when isMaxLevel is set.
        if (showButton10 && !isPointerDown)
        {
            currentButton10ShowTick -= Time.deltaTime;
            if (currentButton10ShowTick <= 0f || isMaxLevel)
            {
                Button10Animation(false);
            }
        }
    }

    public void UpdateHypeMeterBar(double value)
    {
        // The value is read as a percentage, so 50 fills half the bar.
        _hypeBarImage.fillAmount = (float)value / 100;
    }

    /// <summary>
    /// Stops any running pulse and snaps both texts back to normal scale, so a restart begins from
    /// 1x.
    /// </summary>
    private void StopTextAnim()
    {
        if (_txtCoroutine != null) StopCoroutine(_txtCoroutine);

        qtyText.transform.localScale = Vector3.one;
        incomeText.transform.localScale = Vector3.one;

        _txtCoroutine = null;
    }
    /// <summary>
    /// Rapid successful taps restart the pulse from the beginning instead of stacking coroutines.
    /// </summary>
    private void StartTextAnim()
    {
        StopTextAnim();

        _txtCoroutine = StartCoroutine(TextScaleAnim());
    }
    /// <summary>
    /// Grows the income text toward _txtBigScale, then shrinks it back to 1 on each frame's end.
    /// The quantity text copies the income text's scale each step, so the two pulse together.
    /// </summary>
    private IEnumerator TextScaleAnim()
    {

        float currentTick = 0f;
        Vector3 currentScale = incomeText.transform.localScale;
        while (currentTick < _txtDuration)
        {
            incomeText.transform.localScale = Vector3.Lerp(currentScale, _txtBigScale, currentTick / _txtDuration);
            qtyText.transform.localScale = incomeText.transform.localScale;
            currentTick += Time.deltaTime;
            yield return _weof;
        }
        currentTick = 0f;
        currentScale = incomeText.transform.localScale;
        Vector3 targetScale = Vector3.one;


        while (currentTick < _txtDuration)
        {
            incomeText.transform.localScale = Vector3.Lerp(currentScale, targetScale, currentTick / _txtDuration);
            qtyText.transform.localScale = incomeText.transform.localScale;
            currentTick += Time.deltaTime;
            yield return _weof;
        }
        // After the shrink phase, the list-level text animation on CUIViewer is started.
        CUIViewer.instance.StartTextAnim();
        yield break;
    }
}

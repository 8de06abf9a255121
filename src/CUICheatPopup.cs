/*
 * Shows a popup with two localized descriptions and a countdown to a given UTC time.
 * InitializePopup sets the target time and the "for" prefix and writes the first countdown text.
 * Update then redraws that text about once a second. Yes and Cancel both pop the menu stack.
 * Hiding is split between PlayHideAnim, which starts the hide animation, and
 * HideCheatPopup/ProcessingStackMenu, which deactivate the popup and hand control back to CUIMenu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUICheatPopup : MonoBehaviour
{
    public GameObject popup;
    public Animator animator;
    public Text desc1Text;
    public Text desc2Text;
    public Text timeLeftText;
    public Image buttonCancelImage;
    public Image buttonYesImage;
    public Text buttonYesText;

    private int desc1Const = 0;
    private int desc2Const = 0;
    /// <summary>
    /// Set by LoadConst, so the constant table is read only on the first InitializePopup of this
    /// component.
    /// </summary>
    private bool descInitialized = false;

    /// <summary>
    /// Compared against DateTime.UtcNow, so it should be a UTC value; a time already passed gives a
    /// negative span to CConverter.ToTimeFormat.
    /// </summary>
    private DateTime cheatLastDate;
    /// <summary>
    /// Seconds of frame time built up since the last countdown redraw.
    /// </summary>
    private float updateTimerTick = 0f;
    private string forText = "for";

    /// <summary>
    /// Reads both description string IDs from the constant table and falls back to fixed IDs when a
    /// key is missing.
    /// </summary>
    private void LoadConst()
    {
        // Load from CONSTANT
        if(!DConstant.GetIntValueOf("CHEAT_DESC1", out desc1Const))
            desc1Const = 324000001;

        if(!DConstant.GetIntValueOf("CHEAT_DESC2", out desc2Const))
            desc2Const = 324000002;

         descInitialized = true;
    }

    public void ShowCheatPopup()
    {
        popup.SetActive(true);
        animator.Play("Cheat-Popup");
    }

    public void InitializePopup(DateTime lastDate)
    {
        // The first call loads the IDs, and later calls reuse them even if the constant table
        // changes.
        if(!this.descInitialized)
            LoadConst();

        CAnalytics.instance.SendCustomEvent("Cheat Popup Shown", new Dictionary<string, object>());

        desc1Text.text = CLocalization.instance.GetStringWithID(desc1Const);
        desc2Text.text = CLocalization.instance.GetStringWithID(desc2Const);
        buttonYesText.text = CLocalization.instance.GetStringWithID(324000003);

        cheatLastDate = lastDate;
        forText = CLocalization.instance.GetStringWithID(900000037);
        timeLeftText.text = string.Format("{0}: {1}", forText, CConverter.ToTimeFormat(cheatLastDate - DateTime.UtcNow));
    }

    void Update()
    {
        // A redraw waits until at least one second of frame time has built up. The frame that
        // redraws resets the tick and discards its own delta, so each interval runs slightly over
        // a second.
        if(updateTimerTick >= 1f)
        {
            timeLeftText.text = string.Format("{0}: {1}", forText, CConverter.ToTimeFormat(cheatLastDate - DateTime.UtcNow));
            updateTimerTick = 0f;
        }
        else
        {
            updateTimerTick += Time.deltaTime;
        }
    }

    public void PlayHideAnim()
    {
        animator.Play("Cheat-Hide");
    }

    public void HideCheatPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        this.HideCheatPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void ButtonYesPointerDown()
    {
        // Pointer down only dims the button as press feedback, and pointer up restores the color
        // before acting.
        this.buttonYesImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonYesPointerUp()
    {
        this.buttonYesImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        // Yes and Cancel behave the same here: each restores its color, plays the click and pops
        // the menu.
        CUIMenu.instance.PopMenu();
    }

    public void ButtonCancelPointerDown()
    {
        this.buttonCancelImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonCancelPointerUp()
    {
        this.buttonCancelImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }
}

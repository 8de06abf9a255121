/*
 * Shows a tutorial line either as a text box typed out a few characters per frame (showType 0) or
 * as a talking-character popup (showType 1). ShowTutorialDialog loads the dialog row, resolves the
 * localized text and keyword, and then starts the typing coroutine or passes the text to
 * CTalkingCharacter. AnimDialogText advances a fractional index each frame and renders through
 * GetDialogText, which wraps the keyword and the untyped remainder in rich-text color tags.
 * SetEndMethod runs a completion callback immediately unless a typed dialog is still animating, in
 * which case the coroutine runs it at the end. HideTutorialDialog clears the callback and tears
 * down whichever display was used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CTutorialDialog : MonoBehaviour
{
    public Text textObject;
    public RectTransform rectTransform;
    public GameObject dialogGameobject;

    private int _lastDialogId;
    private CTutorialDialogValue _currentTutorialDialogValue;
    public TutorialDialogEndMethod endMethod;
    private bool isShowing = false;
    private int dialogLength;
    private string dialogText = string.Empty;
    private string keyword;
    private int keywordStartIndex;
    private int keywordEndIndex;
    private bool hasKeyword;
    private Coroutine dialogTextCoroutine = null;
    private bool autoComplete;
    private bool hasCompleted;
    /// <summary>
    /// Kept as a float so the 1.5-character step accumulates; casting it to int gives typed counts
    /// of 0, 1, 3, 4 for indices 0, 1.5, 3, 4.5.
    /// </summary>
    private float dialogIndex;
    private string colorPrefix = "<color=#FFFFFF>";
    /// <summary>
    /// colorKeywordPrefix is 15 characters long, and GetDialogText relies on that length when
    /// placing the closing tag.
    /// </summary>
    private string colorKeywordPrefix = "<color=#FF0000>";
    private string colorPostfix = "</color>";

    private float textShowCharacter = 1.5f;

    private float _talkingCharacterDuration = 0f;
    private float _talkingCharacterRepeatInterval = 0f;

    public bool IsShowing()
    {
        return this.isShowing;
    }

    void Awake()
    {
        // Falls back to a 10 second duration and a 5 second repeat interval when the constants are
        // not found.
        if (!DConstant.GetFloatValueOf("TUTORIAL_TALKINGCHARA_DURATION", out _talkingCharacterDuration))
        {  //using default
            _talkingCharacterDuration = 10f;
        }
        if (!DConstant.GetFloatValueOf("TUTORIAL_TALKINGCHARA_REPEATINTERVAL", out _talkingCharacterRepeatInterval))
        {
            _talkingCharacterRepeatInterval = 5f;
        }
    }

    public bool HasCompleted()
    {
        return this.hasCompleted;
    }

    /// <summary>
    /// Takes effect only once at least 5 characters have been typed; an earlier request is ignored.
    /// </summary>
    public void SetAutoComplete()
    {
        if (this.dialogIndex >= 5f)
        {
            this.autoComplete = true;
        }
    }

    /// <summary>
    /// For a typed dialog that has not finished, the callback is stored and run by AnimDialogText.
    /// In every other case, including when no dialog has ever been shown, it runs immediately.
    /// </summary>
    public void SetEndMethod(TutorialDialogEndMethod method)
    {
        if (this._currentTutorialDialogValue != null)
        {
            if (_currentTutorialDialogValue.showType == 0)
            {
                if (this.hasCompleted)
                {
                    method();
                }
                else
                {
                    this.endMethod = method;
                }
            }
            else
            {
                method();
            }
        }
        else
        {
            method();
        }
    }
    public void ShowTutorialDialog(int dialogId)
    {
        // Showing the id that is already visible does nothing, so its typing is not restarted.
        if (this.isShowing && this._lastDialogId == dialogId)
        {
            return;
        }

        CTutorialDialogValue dialogueValue = DTutorialDialog.GetTutorialDialogById(dialogId);
        _currentTutorialDialogValue = dialogueValue;
        this.dialogText = CLocalization.instance.GetStringWithID(dialogueValue.dialog, string.Empty);
        this.keyword = CLocalization.instance.GetStringWithID(dialogueValue.keyword, string.Empty);
        // A keyword of "-" means no keyword.
        this.hasKeyword = !this.keyword.Equals("-");
        this.dialogLength = this.dialogText.Length;
        if (dialogueValue.showType == 0)
        {
            dialogGameobject.SetActive(true);
            if (this.hasKeyword)
            {
                // Case-insensitive search that finds only the first occurrence; if the keyword is
                // not found, highlighting is turned off.
                this.keywordStartIndex = this.dialogText.ToLower().IndexOf(this.keyword.ToLower());
                if (this.keywordStartIndex < 0)
                {
                    this.hasKeyword = false;
                }
                else
                {
                    // End index is exclusive: the keyword occupies [start, end).
                    this.keywordEndIndex = this.keywordStartIndex + keyword.Length;
                }
            }
            this.StartDialogTextCoroutine();
            this.rectTransform.anchoredPosition = new Vector2(0f, dialogueValue.posY);
        }
        else if (dialogueValue.showType == 1)
        {
            if (hasKeyword)
            {
                // In popup mode the replace is case-sensitive and colors every occurrence.
                dialogText = dialogText.Replace(this.keyword, colorKeywordPrefix + this.keyword + colorPostfix);
            }
            CTalkingCharacter.instance.ShowTakUIWithCustomValue(dialogText, this._talkingCharacterDuration, this._talkingCharacterRepeatInterval);
        }
        
        // Clears any earlier callback after typing has started, so SetEndMethod must be called
        // after showing.
        this.endMethod = null;
        this.isShowing = true;
        _lastDialogId = dialogId;
    }

    public void HideTutorialDialog()
    {
        this.endMethod = null;
        // Reads the last shown dialog's row, so a dialog must have been shown first.
        if (_currentTutorialDialogValue.showType == 0)
        {
            this.dialogGameobject.SetActive(false);
            this.ResetDialogTextCoroutine();
        }
        else if (_currentTutorialDialogValue.showType == 1)
        {
            CTalkingCharacter.instance.InstantHideTalkUI();
        }
        this.isShowing = false;
    }

    private void OnApplicationPause(bool pause)
    {
        // If the app pauses mid-typing, typing restarts from the first character because
        // StartDialogTextCoroutine resets the index.
        if (pause && this.dialogTextCoroutine != null && !this.hasCompleted)
        {
            StartDialogTextCoroutine();
        }
    }

    /// <summary>
    /// When a coroutine exists, stops it, resets the index to 0 and renders the text with nothing
    /// typed; both flags are cleared in every case.
    /// </summary>
    private void ResetDialogTextCoroutine()
    {
        if (dialogTextCoroutine != null)
        {
            StopCoroutine(this.dialogTextCoroutine);
            this.dialogIndex = 0;
            this.textObject.text = this.GetDialogText();
        }

        this.autoComplete = false;
        this.hasCompleted = false;
        this.dialogTextCoroutine = null;
    }

    private void StartDialogTextCoroutine()
    {
        if (this.dialogTextCoroutine != null)
        {
            this.ResetDialogTextCoroutine();
        }

        this.autoComplete = false;
        this.hasCompleted = false;
        this.dialogTextCoroutine = this.StartCoroutine(this.AnimDialogText());
    }

    private IEnumerator AnimDialogText()
    {
        // Uses <= so a final frame renders the full text. Example with length 4: indices 0, 1.5
        // and 3 render; 4.5 is clamped to 4 because the overshoot of 0.5 is below 1.5; 4 renders
        // the full text; 5.5 then ends the loop.
        while (this.dialogIndex <= this.dialogLength)
        {
            if (!this.autoComplete)
            {
                this.textObject.text = this.GetDialogText();
                this.dialogIndex += textShowCharacter;
                if (this.dialogIndex > this.dialogLength && (this.dialogIndex - dialogLength < this.textShowCharacter))
                {
                    this.dialogIndex = this.dialogLength;
                }
            }
            else
            {
                // Auto-complete jumps to the full text and leaves without yielding, so the
                // callback runs in the same frame.
                this.dialogIndex = this.dialogLength;
                this.textObject.text = this.GetDialogText();
                break;
            }
            yield return CConst.instance.waitForEndofFrame;
        }

        // The callback runs before hasCompleted is set.
        if (endMethod != null)
        {
            endMethod();
        }
        this.hasCompleted = true;
        yield break;
    }

    private string GetDialogText()
    {
        // Returns the typed prefix, then the untyped remainder inside colorPrefix tags. Once the
        // index reaches the keyword, the keyword tag is inserted at its start. While typing is
        // still inside the keyword, the closing tag goes at the end of the typed part; once past
        // it, the closing tag goes at keywordEndIndex + 15 to allow for the inserted prefix.
        // Example: "Tap here now" with keyword "here" (4 to 8) at index 10 gives "Tap
        // <color=#FF0000>here</color> n" followed by "ow" in the white wrapper.
        int index = (int)this.dialogIndex;
        string currentDialogText = dialogText.Substring(0, index);
        if (hasKeyword && index >= keywordStartIndex)
        {
            currentDialogText = currentDialogText.Insert(keywordStartIndex, colorKeywordPrefix);

            if (this.dialogIndex <= keywordEndIndex)
            {
                currentDialogText += colorPostfix;
            }
            else
            {
                currentDialogText = currentDialogText.Insert(keywordEndIndex + 15, colorPostfix);
            }
        }
        currentDialogText += string.Format("{0}{1}{2}", colorPrefix, dialogText.Substring(index), colorPostfix);
        return currentDialogText;
    }
}

/*
 * Drives a code-redemption popup. It shows either a connect prompt or a code entry form depending
 * on CRedeem.instance.CheckCanRedeem, sends the typed code to CRedeem, and receives the result
 * through the updateRedeemUI delegate registered in Start. While a request is pending, the input,
 * redeem, close and visit-page controls are locked. A failure unlocks them and shows a localized
 * reason; a success copies the returned reward messages and steps through them one per touch with
 * a pulse animation. After the last reward, or at once when the success list is empty, the popup
 * rebuilds itself through InitializePopup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CUIMenuRedeem : MonoBehaviour
{
    /// <summary>
    /// Used only as the already-localized flag key for this popup with CLocalization, not as a text
    /// ID.
    /// </summary>
    private static int TITLE_KEY = 333000;

    /// <summary>
    /// IDs passed to CLocalization.instance.GetStringWithID for the popup's fixed texts.
    /// </summary>
    private static int VISIT_PAGE1_KEY = 333000001;
    private static int VISIT_PAGE2_KEY = 333000002;

    private static int CONNECT1_KEY = 333000003;
    private static int CONNECT2_KEY = 900000053;
    private static int INPUT_PLACEHOLDER_KEY = 333000004;

    /// <summary>
    /// Failure texts chosen in UpdateRedeemUI: FAILED_KEY for REDEEMED, FAILED2_KEY for
    /// MAX_CLAIM_REACHED, INVALID_KEY and EXPIRED_KEY for their statuses, and FAILED3_KEY for any
    /// other status.
    /// </summary>
    private static int FAILED_KEY = 329010001;
    private static int FAILED2_KEY = 329010002;
    private static int FAILED3_KEY = 329010003;

    private static int INVALID_KEY = 329010004;
    private static int EXPIRED_KEY = 329010005;


    private static int PROCESSING_KEY = 900000054;
    private static int REDEEM_KEY = 900000059;
    private static int YOU_GOT_KEY = 900000055;

    public GameObject popup;
    public Animator animator;

    public Text popupTitle;
    public Image closeButtonImage;
    public Text visitPageDescText;
    public Text visitPageText;
    public Image visitPageLine;
    public RedeemRewardData[] redeemRewardData;

    public RectTransform disconnectedLayout;
    public Image connectButtonImage;
    public Text descConnectText;
    public Text connectText;

    public RectTransform connectedLayout;
    public InputField inputField;
    public Text inputPlaceholderText;
    public Text redeemButtonText;
    public GameObject processingText;
    public CLoadingText processingTextScript;
    public Text failedText;
    public Image redeemButtonImage;

    public Text youGotText;
    public RectTransform rewardLayout;
    public RectTransform redeemRewardRectTransform;
    public Image redeemRewardImage;
    public LayoutElement rewardImageLayoutElement;
    public Text redeemRewardText;

    /// <summary>
    /// Mirrors the close button's raycastTarget; the pointer handlers check it so a disabled button
    /// gives no feedback and no action.
    /// </summary>
    private bool isCloseEnabled = true;

    private bool isVisitPageEnabled = true;
    /// <summary>
    /// The pressed state multiplies this colour by 0.6 in VisitPagePointerDown.
    /// </summary>
    private Color visitPageEnabledColor = new Color(222.0f/255, 59.0f/255, 59.0f/255);
    private Color visitPageDisabledColor = new Color(148.0f/255, 81.0f/255, 0.0f/255);

    private bool redeemButtonEnabled = true;

    /// <summary>
    /// Index into messageList of the reward currently on screen; Update advances it on each new
    /// touch.
    /// </summary>
    private int messageIndex;
    /// <summary>
    /// Copy of the success message list from UpdateRedeemUI; SetRewardIconAndText reads each entry
    /// as a Dictionary&lt;string, object&gt;.
    /// </summary>
    private List<object> messageList = new List<object>();
    /// <summary>
    /// True while rewards are being stepped through; it gates touch handling in Update.
    /// </summary>
    private bool isShowingReward = false;

    /// <summary>
    /// Pulse keyframes for RedeemRewardAnim: grow to 1.2 over 0.2 s, shrink to 0.9 over 0.2 s, then
    /// settle to 1 over 0.1 s, about 0.5 s in all.
    /// </summary>
    private Vector3 bigVecScale = Vector3.one * 1.2f;
    private float bigDuration = 0.2f;

    private Vector3 smallVecScale = Vector3.one * 0.9f;
    private float smallDuration = 0.2f;

    private float normalDuration = 0.1f;

    /// <summary>
    /// Handle of the running pulse, kept so a new reward can stop the previous pulse before
    /// restarting it.
    /// </summary>
    private Coroutine redeemRewardCoroutine;

    void Start()
    {
        // Registers the callback that CRedeem uses to report a redeem result to this popup.
        CRedeem.instance.updateRedeemUI = UpdateRedeemUI;
    }

    /// <summary>
    /// Enables close and visit-page first, so a popup reopened after a locked state starts usable.
    /// It then localizes the texts and chooses the layout before playing the show animation.
    /// </summary>
    public void ShowRedeemPopup()
    {
        SetCloseButtonEnabled(true);
        SetVisitPageEnabled(true);

        popup.SetActive(true);

        LocalizePopup();

        InitializePopup();

        animator.Play("Redeem-Popup");
    }

    public void SetCloseButtonEnabled(bool enabled)
    {
        isCloseEnabled = enabled;
        // With raycastTarget false the image receives no pointer events, so the handlers below do
        // not fire for a disabled button.
        closeButtonImage.raycastTarget = enabled;
        if (isCloseEnabled)
        {
            closeButtonImage.color = CConst.instance.whiteEnabled;
        }
        else
        {
            closeButtonImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void CloseButtonPointerDown()
    {
        if (isCloseEnabled)
            closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseButtonPointerUp()
    {
        if (isCloseEnabled)
        {
            closeButtonImage.color = CConst.instance.whiteEnabled;
            CSound.instance.PlaySfx("Button-Click");
            // Leaves the popup through the menu stack rather than hiding it directly.
            CUIMenu.instance.PopMenu();
        }
    }

    public void SetVisitPageEnabled(bool enabled)
    {
        isVisitPageEnabled = enabled;
        visitPageText.raycastTarget = enabled;
        visitPageLine.enabled = enabled;

        if (enabled)
        {
            visitPageText.color = visitPageEnabledColor;
        }
        else
        {
            visitPageText.color = visitPageDisabledColor;
        }
    }

    public void VisitPagePointerDown()
    {
        if (isVisitPageEnabled)
            visitPageText.color = visitPageEnabledColor * 0.6f;
    }

    public void VisitPagePointerUp()
    {
        if (isVisitPageEnabled)
        {
            visitPageText.color = visitPageEnabledColor;
            CSound.instance.PlaySfx("Button-Click");

            // Grants the bonus from the shop table entry for this action and records one reward,
            // but only while CCustomAction reports a reward remaining. The action itself runs
            // either way.
            if(CCustomAction.instance.HasRemainingReward("BDTFb"))
            {
                CShopMasterValue shopMasterValue = DShopMaster.GetShopMasterValueByAction("BDTFb");
                CBonus.instance.AddBonusFromJsON(shopMasterValue.bonusJSON);
                CCustomAction.instance.UpdateActionReward(shopMasterValue.action, 1);
            }

            CCustomAction.instance.DoAction("BDTFb");
        }
    }

    public void PlayHideAnim()
    {
        animator.Play("Redeem-Hide");
    }

    public void HideRedeemPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideRedeemPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void LocalizePopup()
    {
        // Texts are set only once; the TITLE_KEY flag in CLocalization skips this block on later
        // openings.
        if(!CLocalization.instance.CheckHasLocalized(TITLE_KEY))
        {
            popupTitle.text = CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(900000052));
            visitPageDescText.text = CLocalization.instance.GetStringWithID(VISIT_PAGE1_KEY);
            visitPageText.text = CLocalization.instance.GetStringWithID(VISIT_PAGE2_KEY);
            descConnectText.text = CLocalization.instance.GetStringWithID(CONNECT1_KEY);
            connectText.text = CLocalization.instance.GetStringWithID(CONNECT2_KEY).ToUpper();
            inputPlaceholderText.text = CLocalization.instance.GetStringWithID(INPUT_PLACEHOLDER_KEY);
            processingTextScript.SetInitialWord(CConverter.ToTitleCase(
                CLocalization.instance.GetStringWithID(PROCESSING_KEY)));
            redeemButtonText.text = CLocalization.instance.GetStringWithID(REDEEM_KEY).ToUpper();
            youGotText.text = 
                CLocalization.instance.GetStringWithID(YOU_GOT_KEY).ToUpper() + "!";

            CLocalization.instance.SetHasLocalized(TITLE_KEY);
        }
    }

    /// <summary>
    /// Hides the reward layout and shows exactly one of the two input layouts, chosen by
    /// CheckCanRedeem. It is also reached after the last reward and, through
    /// afterSetProfileCallback, after a connect. Clearing the callback here means it runs at most
    /// once per connect press.
    /// </summary>
    private void InitializePopup()
    {
        SetRewardLayoutEnabled(false);

        bool canRedeem = CRedeem.instance.CheckCanRedeem();
        SetDisconnectLayoutEnabled(!canRedeem);
        SetConnectedLayoutEnabled(canRedeem);

        CCustomAction.instance.afterSetProfileCallback = null;
    }

    private void SetDisconnectLayoutEnabled(bool enable)
    {
        disconnectedLayout.gameObject.SetActive(enable);
    }

    public void ConnectButtonPointerDown()
    {
        connectButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void ConnectButtonPointerUp()
    {
        connectButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");

        CCustomAction.instance.UpdateActionData("FBLogin", 1);
        // Records the login action and starts the login. InitializePopup is then registered so the
        // layouts are rebuilt once a profile is set.
        CCustomAction.instance.FacebookLogin(true);

		CCustomAction.instance.afterSetProfileCallback = InitializePopup;
    }

    private void SetConnectedLayoutEnabled(bool enable)
    {
        connectedLayout.gameObject.SetActive(enable);
        // Only a shown form is reset: the input is emptied and made editable, and the redeem
        // button is enabled. Processing and failure texts are hidden in both cases.
        if(enable)
        {
            inputField.interactable = true;
            inputField.text = "";

            SetRedeemButtonEnabled(true);
        }
        processingText.SetActive(false);
        failedText.enabled = false;
    }

    private void SetRedeemButtonEnabled(bool enable)
    {
        redeemButtonEnabled = enable;

        redeemButtonImage.raycastTarget = enable;

        if (enable)
        {
            redeemButtonImage.color = CConst.instance.whiteEnabled;
        }
        else
        {
            redeemButtonImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void RedeemButtonPointerDown()
    {
        if(redeemButtonEnabled)
            redeemButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void RedeemButtonPointerUp()
    {
        if(redeemButtonEnabled)
        {
            redeemButtonImage.color = CConst.instance.whiteEnabled;
            CSound.instance.PlaySfx("Button-Click");

            // Sends the typed code. The result arrives later through UpdateRedeemUI, which unlocks
            // these controls on failure.
            CRedeem.instance.DoRedeem(inputField.text, false);

            // Locks every control that could change the code or leave the popup while the request
            // is pending.
            inputField.interactable = false;
            SetRedeemButtonEnabled(false);

            SetVisitPageEnabled(false);
            SetCloseButtonEnabled(false);
            failedText.enabled = false;
            processingText.SetActive(true);
        }
    }

    public void EditBoxValueChanged()
    {
        // Forces the typed code to upper case as it is edited.
        inputField.text = inputField.text.ToUpper();
    }

    /// <summary>
    /// Handles a redeem result. SUCCESS copies the message list and switches to the reward layout;
    /// any other status unlocks the form and shows a localized reason.
    /// </summary>
    private void UpdateRedeemUI(string status, List<object> message)
    {
        if(status.Equals("SUCCESS"))
        {
            messageList.Clear();
            for(int i = 0; i < message.Count; i++)
            {
                messageList.Add(message[i]);
            }

            // Hides the form and its processing text before the rewards start. Close and
            // visit-page stay locked until ShowRewards runs past the last entry.
            SetConnectedLayoutEnabled(false);
            SetRewardLayoutEnabled(true);
        }
        else
        {
            processingText.SetActive(false);
            failedText.enabled = true;
            // Default for any status not listed below; for example, an unrecognised status string
            // shows the FAILED3_KEY text.
            int key = FAILED3_KEY;

            if (status.Equals("REDEEMED"))
                key = FAILED_KEY;
            else if (status.Equals("MAX_CLAIM_REACHED"))
                key = FAILED2_KEY;
            else if (status.Equals("INVALID"))
                key = INVALID_KEY;
            else if (status.Equals("EXPIRED"))
                key = EXPIRED_KEY;

            failedText.text = CLocalization.instance.GetStringWithID(key);

            SetCloseButtonEnabled(true);
            SetVisitPageEnabled(true);

            SetRedeemButtonEnabled(true);
            inputField.interactable = true;
        }
    }

    private void SetRewardLayoutEnabled(bool enable)
    {
        rewardLayout.gameObject.SetActive(enable);
        isShowingReward = enable;

        if(enable)
        {
            // Starts at the first reward. With an empty list, ShowRewards ends the sequence at
            // once and restores the form.
            ShowRewards(0);
        }
    }

    private void ResetRedeemRewardAnim()
    {
        redeemRewardRectTransform.localScale = Vector3.one;
    }

    private void StopRedeemRewardAnim()
    {
        if(redeemRewardCoroutine != null)
        {
            StopCoroutine(redeemRewardCoroutine);
            redeemRewardCoroutine = null;
        }
        // Resetting the scale here means a restarted pulse always begins from 1.
        ResetRedeemRewardAnim();
    }

    private void StartRedeemRewardAnim()
    {
        StopRedeemRewardAnim();
        redeemRewardCoroutine = StartCoroutine(RedeemRewardAnim());
    }

    /// <summary>
    /// Each phase lerps by elapsed time over its duration. It starts from the scale actually
    /// reached, since a loop exits before the ratio hits 1, and the final assignment snaps the
    /// scale to exactly 1. For example, 0.1 s into the first phase the scale is 1.1.
    /// </summary>
    private IEnumerator RedeemRewardAnim()
    {
        float currentTick = 0.0f;
        while (currentTick < bigDuration)
        {
            redeemRewardRectTransform.localScale = Vector3.Lerp(Vector3.one, bigVecScale, currentTick / bigDuration);
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        currentTick = 0.0f;
        Vector3 currentBigScale = redeemRewardRectTransform.localScale;
        while (currentTick < smallDuration)
        {
            redeemRewardRectTransform.localScale = Vector3.Lerp(currentBigScale, smallVecScale, currentTick / smallDuration);
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        currentTick = 0.0f;
        Vector3 currentSmallScale = redeemRewardRectTransform.localScale;
        while (currentTick < normalDuration)
        {
            redeemRewardRectTransform.localScale = Vector3.Lerp(currentSmallScale, Vector3.one, currentTick / normalDuration);
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        redeemRewardRectTransform.localScale = Vector3.one;
    }

    private void SetRewardIconAndText(int index)
    {
        // Entries must be dictionaries, and a missing key throws KeyNotFoundException. Non-bonus
        // entries, and key names with no match in redeemRewardData, leave the previous icon and
        // text on screen.
        Dictionary<string, object> msg = (Dictionary<string, object>)messageList[index];

        if(msg["redeemtype"].Equals("bonus"))
        {
            string source = msg["source"].ToString();
            string keyName = msg["id"].ToString();
            string type = msg["type"].ToString();

            int i;
            int total = redeemRewardData.Length;
            for (i = 0; i < total; i++)
            {
                // The first entry whose keyName matches supplies the icon, its size and the text
                // template.
                if(redeemRewardData[i].keyName == keyName)
                {
                    redeemRewardImage.sprite = redeemRewardData[i].spriteIcon;
                    rewardImageLayoutElement.preferredWidth = redeemRewardData[i].spriteSize.x;
                    rewardImageLayoutElement.preferredHeight = redeemRewardData[i].spriteSize.y;

                    string description = 
                        CLocalization.instance.GetStringWithID(redeemRewardData[i].localizationId);

                    if(description.Contains("[Amount]"))
                    {
                        double value = System.Convert.ToDouble(msg["value"]);
                        // Critical chance from a redeem source is shown as a percentage with 2
                        // places; every other case uses CConverter.ToFormatString with 3.
                        if(source.Equals("redeem") && keyName.Equals("crit-chance"))
                        {
                            description = description.Replace("[Amount]", CConverter.ToPercentageString(value, 2));
                        }
                        else
                        {
                            if (type == "lp+")
                            {
                                if(msg.ContainsKey("calType"))
                                {
                                    string t = msg["calType"].ToString();
                                    // With calType mult, an lp+ value is scaled by the game's
                                    // total rate before formatting; for example, 2 at a rate of
                                    // 1.5 is shown as 3.
                                    if (t == "mult")
                                    {
                                        value *= CGame.instance.GetTotalRate();
                                    }

                                    description = description.Replace("[Amount]", CConverter.ToFormatString(value, 3, false));
                                }
	                            else
	                            {
		                            description = description.Replace("[Amount]", CConverter.ToFormatString(value, 3, false));
	                            }
                            }
                            else
                            {
	                            description = description.Replace("[Amount]", CConverter.ToFormatString(value, 3, false));
                            }
                        }
                    }

                    if(description.Contains("[Duration]"))
                    {
                        // The duration is inserted as a whole number.
                        int duration = System.Convert.ToInt32(msg["duration"]);
                        description = description.Replace("[Duration]", duration.ToString());
                    }

                    redeemRewardText.text = description;
                   
                    break;
                }
            }
        }
    }

    private void ShowRewards(int index)
    {
        messageIndex = index;
        // Past the end: touch stepping stops, close and visit-page are unlocked, and the layouts
        // are rebuilt, which also hides the reward layout.
        if (messageIndex >= messageList.Count)
        {
            isShowingReward = false;

            SetVisitPageEnabled(true);
            SetCloseButtonEnabled(true);
            InitializePopup();
        }
        else
        {
            // Each reward plays the sound and pulses the icon.
            CSound.instance.PlaySfx("Superstar", 0f, true);

            SetRewardIconAndText(index);
            StartRedeemRewardAnim();
        }
    }

    void Update()
    {
        // Each frame while rewards are shown, the first touch that began this frame advances one
        // reward. Extra touches in the same frame are ignored.
        if(isShowingReward && Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    ShowRewards(messageIndex + 1);
                    break;
                }
            }
        }
    }
}

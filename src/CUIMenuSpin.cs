/*
 * Runs a prize wheel popup. A free or paid spin gives the wheel's Rigidbody2D a random torque
 * impulse. Update then clamps the arrow's swing and damps the wheel once it turns backwards. Near
 * rest it hands over to StopSpin, which maps the wheel angle to a reward key, grants it through
 * the bonus system and shows it in the info panel. Two coroutines count down to the next spin-cost
 * reset and to the next free spin, and they reinitialize the popup when they expire while the
 * wheel is idle. Cost and free-spin state are reread from CWheelSpin on open and after every spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class CUIMenuSpin : MonoBehaviour {

    public GameObject spinPopup;
    public Animator animator;

    public Image closeButtonImage;

    public RectTransform spinArea;
    public Rigidbody2D spinAreaRigidBody;
    public Transform arrowTransform;
    public PolygonCollider2D arrowCollider;

    public RectTransform buttonRectTransform;
    public Image buttonImage;
    public Text buttonText;
    public GameObject buttonGem;
    public Image buttonGemImage;
    /// <summary>
    /// True when a spin may be started and false while one runs; the click handlers and
    /// UpdateSpinButtonUI read it to decide behaviour and sprites.
    /// </summary>
    bool buttonStatus = false;

    /// <summary>
    /// Limits for the arrow's local Z angle in Update: it may swing down to -60 degrees and up to
    /// +12 degrees, and anything past those is clamped.
    /// </summary>
    float arrowMaxRotateZ = 60f;
    float arrowMaxBackRotateZ = 12f;

    public RectTransform timerDescRectTransform;
    public Text timerDescText;

    bool isShowTimer = false;
    /// <summary>
    /// Seconds left until the spin gem cost resets, loaded from CWheelSpin and decremented by
    /// ResetTimerCoroutine.
    /// </summary>
    int resetTimerValue = 0;
    Coroutine resetTimerCoroutine = null;

    public SpinRewardData[] rewardDatas;
    /// <summary>
    /// Reward keys waiting to be granted; ProcessWheelResult enqueues the spin's key and then
    /// drains the whole queue, so it is normally empty after a spin.
    /// </summary>
    Queue<string> spinRewardQueue = new Queue<string>();

    public RectTransform infoRectTransform;
    public ParticleSystem infoParticle;
    public LayoutElement infoImageLayout;
    public Image infoImage;
    public Text infoText;
    public CLoadingText infoTextScript;

    /// <summary>
    /// Seconds until the next free spin, loaded when the free countdown starts and decremented by
    /// NextFreeTimerCoroutine.
    /// </summary>
    int freeTimerValue = 0;
    Coroutine freeTimerCoroutine = null;

    /// <summary>
    /// Cached waits shared by both countdown coroutines: one minute (CConst.cSecondPerMinute
    /// seconds) while an hour or more remains, one second otherwise.
    /// </summary>
    WaitForSeconds wfm = new WaitForSeconds(CConst.cSecondPerMinute);
    WaitForSeconds wfs = new WaitForSeconds(1f);

    /// <summary>
    /// Reward key for each 45 degree wheel sector, indexed by ProcessWheelResult in sector order
    /// from the wheel's zero angle with increasing Z, so reordering it changes which prize each
    /// landing gives.
    /// </summary>
    List<string> wheelRewardKeys = new List<string>() { "Spin05", "Spin02", "Spin03", "Spin06", "Spin04", "Spin07", "RandomPerk", "Spin08" };

    /// <summary>
    /// Running total of gems spent on paid spins; each paid click adds that spin's cost.
    /// </summary>
    public int _totalSpinCost = 0;
    int spinGemCost = 0;
    bool isSpinning = false;
    /// <summary>
    /// Set once the wheel's angular velocity first turns negative; from then on Update damps the
    /// wheel every frame.
    /// </summary>
    bool hasBackSpin = false;
    bool isFree = false;

    /// <summary>
    /// Range of the random torque impulse applied once at the start of each spin.
    /// </summary>
    float randomForceMin = 400f;
    float randomForceMax = 600f;

    /// <summary>
    /// Targets and durations for the InfoRewardAnim pulse: up to 1.2 in 0.2 s, down to 0.9 in 0.2
    /// s, back to 1 in 0.1 s.
    /// </summary>
    Vector3 bigVecScale = Vector3.one * 1.2f;
    float bigDuration = 0.2f;
    Vector3 smallVecScale = Vector3.one * 0.9f;
    float smallDuration = 0.2f;
    float normalDuration = 0.1f;

    Coroutine infoAnimCoroutine = null;
    Coroutine confettiCoroutine = null;

    /// <summary>
    /// Returns the live queue object itself, so callers see and change the same instance.
    /// </summary>
    public Queue<string> GetSpinRewardQueue()
    {
        return spinRewardQueue;
    }

    /// <summary>
    /// Activates the popup before InitializePopup refreshes its state, then plays the show
    /// animation.
    /// </summary>
    public void ShowSpinPopup()
    {
        spinPopup.SetActive(true);
        InitializePopup();
        animator.Play("Spin-Popup");
    }

    /// <summary>
    /// Does work only while a spin is in progress. Each frame it clamps the arrow, slows the wheel
    /// once it has swung back, and ends the spin when the speed falls under 1 degree per second.
    /// </summary>
    void Update()
    {
        if(isSpinning)
        {
            Quaternion currentQuaternion = arrowTransform.localRotation;

            Vector3 euler = currentQuaternion.eulerAngles;
            float eulerZ = euler.z;

            // Normalizes the angle into 0..360 before the quadrant is chosen.
            while(eulerZ < 0f)
            {
                eulerZ += 360f;
            }
            while (eulerZ > 360f)
            {
                eulerZ -= 360f;
            }

            // Quadrant rules: 0..90 is capped at +12, 90..180 snaps to +12 and 180..270 snaps to
            // -60. 270..360 is read as a negative angle: 330 becomes 30, i.e. -30, and is left
            // alone, while 280 becomes 80, which is past 60, so it snaps to -60.
            if(eulerZ <= 90f)
            {
                if (eulerZ > arrowMaxBackRotateZ)
                {
                    euler.z = arrowMaxBackRotateZ;
                }
            }
            else if (eulerZ <= 180f)
            {
                    euler.z = arrowMaxBackRotateZ;
            }
            else if (eulerZ <= 270f)
            {
                euler.z = -arrowMaxRotateZ;
            }
            else
            {
                eulerZ = 360 - eulerZ;

                if (eulerZ > arrowMaxRotateZ)
                {
                    euler.z = -arrowMaxRotateZ;
                }
            }

            currentQuaternion.eulerAngles = euler;
            arrowTransform.localRotation = currentQuaternion;

            // The first frame with negative velocity only sets the flag, and damping starts on the
            // following frame. Each damped frame keeps 90% of the speed; e.g. -20 drops under 1 in
            // magnitude after 29 frames (20 × 0.9^29 ≈ 0.94).
            if (!hasBackSpin && spinAreaRigidBody.angularVelocity < 0f)
            {
                hasBackSpin = true;
            }
            else if(hasBackSpin)
            {
                spinAreaRigidBody.angularVelocity *= 0.9f; 
            }

            // Applies in either direction, so a wheel that never turns backwards also ends its
            // spin here.
            if (Math.Abs(spinAreaRigidBody.angularVelocity) < 1f)
            {
                StopSpin();
            }
        }
    }

    /// <summary>
    /// Reloads cost, free-spin and timer state from CWheelSpin and resets the button, the spin
    /// flags and the info panel. The countdown coroutines also call it when they expire.
    /// </summary>
    void InitializePopup()
    {
        spinGemCost = CWheelSpin.instance.GetSpinGemCost();
        isFree = CWheelSpin.instance.AnyFreeSpin();

        isShowTimer = !isFree && CWheelSpin.instance.GetSpinGemCostAddition() > 0;
        resetTimerValue = CWheelSpin.instance.GetSecondDurationUntilNextCostReset();

        // Stops any running countdown first so at most one ResetTimerCoroutine is tracked.
        StopResetTimerCoroutine();

        if (isShowTimer)
        {
            timerDescRectTransform.localScale = Vector3.one;
            resetTimerCoroutine = StartCoroutine(ResetTimerCoroutine());
        }
        else
        {
            // Hidden by scaling to zero rather than deactivating the object.
            timerDescRectTransform.localScale = Vector3.zero;
        }

        UpdateTimerDescText();

        SetButtonStatus(true);

        hasBackSpin = false;
        isSpinning = false;

        UpdateInfoUI();
    }

    void StopResetTimerCoroutine()
    {
        if (resetTimerCoroutine != null)
        {
            StopCoroutine(resetTimerCoroutine);
            resetTimerCoroutine = null;
        }
    }

    /// <summary>
    /// Counts resetTimerValue down, once per minute while an hour or more remains and once per
    /// second below that; e.g. 3700 goes 3640, 3580, 3579 and so on. At zero or below it waits one
    /// more second and reinitializes the popup if the wheel is idle. During a spin it keeps looping
    /// and retries about every two seconds.
    /// </summary>
    IEnumerator ResetTimerCoroutine()
    {
        while (true)
        {
            if (resetTimerValue >= CConst.cSecondPerHour)
            {
                yield return wfm;
                resetTimerValue -= CConst.cSecondPerMinute;
            }
            else
            {
                yield return wfs;
                resetTimerValue -= 1;
            }

            if (resetTimerValue <= 0)
            {
                yield return wfs;
                if (!isSpinning)
                {
                    InitializePopup();
                }
            }
            else
            {
                UpdateTimerDescText();
            }
        }
    }

    void UpdateTimerDescText()
    {
        timerDescText.text = string.Format("{0}: {1}", CLocalization.instance.GetStringWithID(313000003), CConverter.ToTimeFormat(resetTimerValue));
    }

    /// <summary>
    /// Called from StopSpin after the wheel has stopped. It consumes one free spin or records the
    /// paid spin's cost addition; the gems were already taken on click. It then turns the wheel
    /// angle into a reward key, grants the reward and shows it.
    /// </summary>
    void ProcessWheelResult()
    {
        int wheelIndex;

        if (isFree)
        {
            CWheelSpin.instance.UseFreeSpinQuota(1);
        }
        else
        {
            CWheelSpin.instance.UpdateSpinCostAddition();
        }

        Vector3 rotations = spinArea.localEulerAngles;

        // Adding half a sector (22.5) centres each 45 degree sector on a multiple of 45. E.g. z =
        // 100 gives 122.5, index 2, "Spin03"; z = 350 gives 372.5 % 360 = 12.5, index 0, "Spin05".
        // Negative results are wrapped back into 0..360.
        double degrees = (rotations.z + 22.5) % 360d;

        if (degrees < 0)
        {
            degrees += 360d;
        }

        wheelIndex = (int)(degrees / 45d);
        if (wheelIndex >= 9)
        {
            wheelIndex = 0;
        }

        string rewardKey = wheelRewardKeys[wheelIndex];

        // RandomPerk is replaced by a random shop item of type "prk" with buy type "gem-", and
        // that item's id is granted and shown instead. If no such item exists, nothing is queued
        // and the info panel looks up "RandomPerk" itself.
        if (rewardKey.Equals("RandomPerk"))
        {
            List<CShopMasterKey> keysWithTypePrkAndBuyGem = DShopMaster.GetKeyByTypeAndBuyType("prk", "gem-");

            if (keysWithTypePrkAndBuyGem.Count > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, keysWithTypePrkAndBuyGem.Count);
                rewardKey = keysWithTypePrkAndBuyGem[randomIndex].id;
                spinRewardQueue.Enqueue(keysWithTypePrkAndBuyGem[randomIndex].id);
            }
        }
        else
        {
            spinRewardQueue.Enqueue(rewardKey);
        }

        // Drains every queued key, so anything already in the queue is granted along with this
        // spin's reward; each key goes through DSpinRewardMaster.GetRewardJSON into the bonus
        // system.
        while (spinRewardQueue.Count > 0)
            CBonus.instance.AddBonusFromJsON(DSpinRewardMaster.GetRewardJSON(spinRewardQueue.Dequeue()));

        UpdateInfoUI(rewardKey);
    }

    /// <summary>
    /// The only place buttonStatus changes, which keeps the button's look in step with it.
    /// </summary>
    void SetButtonStatus(bool status)
    {
        buttonStatus = status;

        UpdateSpinButtonUI();
    }

    /// <summary>
    /// Dims the button art on press unless the button is disabled and the spin is not free.
    /// </summary>
    public void SpinButtonPointerDown()
    {
        if (isFree || buttonStatus)
        {
            buttonImage.color = CConst.instance.whiteDisabled;
            buttonGemImage.color = CConst.instance.whiteDisabled;
        }
    }

    /// <summary>
    /// Restores the button colours. If the button is enabled, a free spin starts at once. A paid
    /// spin first deducts spinGemCost and adds it to _totalSpinCost. With too few gems, the buy-gem
    /// popup opens through the menu stack and no spin happens.
    /// </summary>
    public void SpinButtonClicked()
    {
        buttonImage.color = CConst.instance.whiteEnabled;
        buttonGemImage.color = CConst.instance.whiteEnabled;

        if (buttonStatus)
        {
            if (isFree)
            {
                CSound.instance.PlaySfx("Button-Click", 0f, false);
                isSpinning = true;
                StartSpin();
                SetButtonStatus(false);
                // With isSpinning set and no key given, the info panel switches to its animated
                // spinning text.
                UpdateInfoUI();
            }
            else
            {
                if (CGame.instance.gem >= spinGemCost)
                {
                    _totalSpinCost += spinGemCost;
                    CGame.instance.UpdateGemValue(-spinGemCost);
                    CSound.instance.PlaySfx("Button-Click", 0f, false);
                    isSpinning = true;
                    StartSpin();
                    SetButtonStatus(false);
                    UpdateInfoUI();
                }
                else
                {
                    CUIMenu.instance.uiBuyGemPopupScript.InitializeBuyGemPopup(true);
                    CUIMenu.instance.AddStack("BuyGem");
                    CUIMenu.instance.ProcessingStackMenu();
                }
            }
        }
    }

    /// <summary>
    /// Enables the arrow collider so CUISpinArrow plays tick sounds only while the wheel turns,
    /// then applies a single random impulse between 400 and 600.
    /// </summary>
    void StartSpin()
    {
        arrowCollider.enabled = true;
        hasBackSpin = false;
        isSpinning = true;

        spinAreaRigidBody.AddTorque(UnityEngine.Random.Range(randomForceMin, randomForceMax), ForceMode2D.Impulse);
    }

    /// <summary>
    /// Zeroes the wheel's velocity, resolves the prize and refreshes cost and timer state as
    /// InitializePopup does. It does not call UpdateInfoUI, so the prize stays in the info panel.
    /// </summary>
    void StopSpin()
    {
        isSpinning = false;

        arrowCollider.enabled = false;
        spinAreaRigidBody.angularVelocity = 0f;

        // Must run before the cost is reread below, because it consumes the free spin or raises
        // the cost addition that those reads reflect.
        ProcessWheelResult();

        spinGemCost = CWheelSpin.instance.GetSpinGemCost();
        isFree = CWheelSpin.instance.AnyFreeSpin();

        isShowTimer = !isFree && CWheelSpin.instance.GetSpinGemCostAddition() > 0;
        resetTimerValue = CWheelSpin.instance.GetSecondDurationUntilNextCostReset();

        StopResetTimerCoroutine();

        if (isShowTimer)
        {
            timerDescRectTransform.localScale = Vector3.one;
            resetTimerCoroutine = StartCoroutine(ResetTimerCoroutine());
        }
        else
        {
            timerDescRectTransform.localScale = Vector3.zero;
        }

        UpdateTimerDescText();

        SetButtonStatus(true);
    }

    /// <summary>
    /// Disabled: inactive sprites and greyed text, with the current label kept. Enabled and free:
    /// gem icon hidden and the free label shown. Enabled and paid: a label with the current gem
    /// cost and the gem icon shown.
    /// </summary>
    void UpdateSpinButtonUI()
    {
        if(!buttonStatus)
        {
            buttonImage.sprite = CConst.instance.buttonGreenv2Inactive;
            buttonGemImage.sprite = CConst.instance.gemInactiveGreen;
            buttonText.color = CConst.instance.greenDisabled;
        }
        else
        {
            if (isFree)
            {
                buttonGem.SetActive(false);
                buttonImage.sprite = CConst.instance.buttonGreenv2Active;
                buttonText.color = CConst.instance.whiteEnabled;
                buttonText.text = CLocalization.instance.GetStringWithID(313000001);
            }
            else
            {
                buttonImage.sprite = CConst.instance.buttonGreenv2Active;
                buttonText.color = CConst.instance.whiteEnabled;
                buttonText.text = string.Format("{0} {1}", CLocalization.instance.GetStringWithID(313000002), spinGemCost.ToString());
                buttonGemImage.sprite = CConst.instance.gemActive;
                buttonGem.SetActive(true);                
            }
        }
    }

    void StopFreeTimerCoroutine()
    {
        if (freeTimerCoroutine != null)
        {
            StopCoroutine(freeTimerCoroutine);
            freeTimerCoroutine = null;
        }
    }

    /// <summary>
    /// Ticks like ResetTimerCoroutine but on freeTimerValue. It refreshes the info panel's
    /// free-spin countdown each tick and reinitializes the popup at zero when the wheel is idle.
    /// </summary>
    IEnumerator NextFreeTimerCoroutine()
    {
        while (true)
        {
            if (freeTimerValue >= CConst.cSecondPerHour)
            {
                yield return wfm;
                freeTimerValue -= CConst.cSecondPerMinute;
            }
            else
            {
                yield return wfs;
                freeTimerValue -= 1;
            }

            if (freeTimerValue <= 0)
            {
                yield return wfs;
                if (!isSpinning)
                {
                    InitializePopup();
                }
            }
            else
            {
                UpdateInfoUI();
            }
        }
    }

    /// <summary>
    /// Stops a running pulse and resets the scale so a new pulse starts from 1.
    /// </summary>
    void StopInfoRewardAnim()
    {
        if(infoAnimCoroutine != null)
        {
            StopCoroutine(infoAnimCoroutine);
        }
        infoRectTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Three-stage pulse driven by Time.deltaTime. Each stage starts from the scale the previous
    /// one reached, since its last frame can stop short of the target, and the scale is forced to
    /// exactly 1 at the end.
    /// </summary>
    IEnumerator InfoRewardAnim()
    {
        float currentTick = 0f;

        while (currentTick < bigDuration)
        {
            infoRectTransform.localScale = Vector3.Lerp(Vector3.one, bigVecScale, (currentTick / bigDuration));
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        currentTick = 0f;

        Vector3 currentBigScale = infoRectTransform.localScale;

        while (currentTick < smallDuration)
        {
            infoRectTransform.localScale = Vector3.Lerp(currentBigScale, smallVecScale, (currentTick / smallDuration));
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        currentTick = 0f;

        Vector3 currentSmallScale = infoRectTransform.localScale;

        while (currentTick < normalDuration)
        {
            infoRectTransform.localScale = Vector3.Lerp(currentSmallScale, Vector3.one, (currentTick / normalDuration));
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }
        infoRectTransform.localScale = Vector3.one;
        yield break;
    }
    
    /// <summary>
    /// Hides the confetti at once even if its 3-second run has not finished.
    /// </summary>
    void StopConfettiCoroutine()
    {
        if(confettiCoroutine != null)
        {
            StopCoroutine(confettiCoroutine);
        }
        CGlobalParticles.HideParticle("Confetti");
        confettiCoroutine = null;
    }

    void ShowConfettiAnim()
    {
        StopConfettiCoroutine();
        confettiCoroutine = StartCoroutine(ConfettiAnim());
    }

    /// <summary>
    /// Shows confetti, then hides it after 3 seconds unless StopConfettiCoroutine ends it earlier.
    /// </summary>
    IEnumerator ConfettiAnim()
    {
        CGlobalParticles.ShowParticle("Confetti", 3);
        yield return new WaitForSeconds(3f);
        CGlobalParticles.HideParticle("Confetti");
    }

    /// <summary>
    /// A non-empty rewardKey shows the prize: a pulse, the particle, an icon sized from the
    /// matching rewardDatas entry, and text from the spin reward table for "Spin" keys or the shop
    /// title with confetti for "perks" keys. With no key the panel shows the spinning text, the
    /// free-spin text or a countdown to the next free spin.
    /// </summary>
    void UpdateInfoUI(string rewardKey = "")
    {
        StopInfoRewardAnim();

        if (!rewardKey.Equals(string.Empty))
        {
            infoParticle.gameObject.SetActive(true);
            infoAnimCoroutine = StartCoroutine(InfoRewardAnim());

            infoTextScript.enabled = false;

            StopFreeTimerCoroutine();

            infoImage.gameObject.SetActive(true);
            SpinRewardData rewardData = null;

            for (int i = 0; i < rewardDatas.Length; i++)
            {
                if (rewardDatas[i].keyName == rewardKey)
                {
                    rewardData = rewardDatas[i];
                    break;
                }
            }

            // A key with no matching rewardDatas entry leaves the previous icon and text in place.
            if(rewardData != null)
            {
                infoImageLayout.preferredWidth = rewardData.spriteSize.x;
                infoImageLayout.preferredHeight = rewardData.spriteSize.y;
                infoImage.sprite = rewardData.spriteIcon;

                if (rewardKey.StartsWith("Spin"))
                {
                    CSound.instance.PlaySfx("Superstar", 0f, false);

                    CSpinRewardValue spinValue = DSpinRewardMaster.spinRewardTable[new CSpinRewardKey(rewardKey)];
                    infoText.text = spinValue.GetFinalText();
                }
                else if (rewardKey.StartsWith("perks"))
                {
                    CSound.instance.PlaySfx("Crowd-Cheer", 0f, false);

                    ShowConfettiAnim();

                    CShopMasterValue spinValue = DShopMaster.shopTable[new CShopMasterKey(rewardKey)];
                    infoText.text = CLocalization.instance.GetStringWithID(spinValue.title);
                }
            }
        }
        else
        {
            infoParticle.gameObject.SetActive(false);
            infoImage.gameObject.SetActive(false);

            if (isSpinning)
            {
                infoTextScript.SetInitialWord(CLocalization.instance.GetStringWithID(313000004));
                infoTextScript.enabled = true;

                StopFreeTimerCoroutine();
            }
            else if(isFree)
            {
                infoTextScript.enabled = false;

                StopFreeTimerCoroutine();
                infoText.text = string.Format("{0}", CLocalization.instance.GetStringWithID(313000005));
            }
            else
            {
                infoTextScript.enabled = false;

                // Starts the free countdown only if none is running, so the coroutine's own
                // per-tick refreshes don't restart it.
                if (freeTimerCoroutine == null)
                {
                    freeTimerValue = CWheelSpin.instance.GetNextFreeSpinInterval();
                    freeTimerCoroutine = StartCoroutine(NextFreeTimerCoroutine());
                }

                string freeTimerDesc = CLocalization.instance.GetStringWithID(313000006);
                // The localized template holds a "[Duration]" placeholder that receives the
                // formatted remaining time.
                freeTimerDesc = freeTimerDesc.Replace("[Duration]", CConverter.ToTimeFormat(freeTimerValue));

                infoText.text = freeTimerDesc;
            }
        }
    }

    public void CloseSpinPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    /// <summary>
    /// Closing goes through the menu stack rather than hiding the popup directly.
    /// </summary>
    public void CloseSpinClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        StopConfettiCoroutine();
        animator.Play("Spin-Hide");
    }

    public void HideSpinPopup()
    {
        if (freeTimerCoroutine != null)
        {
            StopCoroutine(freeTimerCoroutine);
        }
        freeTimerCoroutine = null;

        spinPopup.SetActive(false);
    }

    /// <summary>
    /// Hides this popup, then lets CUIMenu continue processing its menu stack.
    /// </summary>
    public void ProcessingStackMenu()
    {
        HideSpinPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
}

/*
 * A dance-matching mini-game: a randomly chosen dancer shows a sequence of arrow poses, and the
 * player repeats them with arrow buttons before a timer runs out. Control moves through
 * ChangePhase. The tutorial popup or the countdown leads to DANCER_TURN, and the ShowDancerPoses
 * coroutine then switches to PLAYER_TURN. Finishing the sequence or timing out goes through
 * PreScoringDelay to SCORING. There the animated point counter in Update ends in PostScoringDelay,
 * which starts the next level or END_MINIGAME. Poses are one-character strings ("2", "4", "6",
 * "8"), and _dancerPoses, _dancerPoseVariants and _playerPoses are compared index by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CMTBGame : CBaseMiniGame {
    #region Timer

    [Header("Timer Components")]
    [SerializeField]
    private GameObject _timerGameobject;
    [SerializeField]
    private Slider _timerSlider;
    /// <summary>
    /// Fetched in Awake from the slider's own GameObject; its color is blended between the empty
    /// and full colors as time drains.
    /// </summary>
    private Image _timerImage;
    [SerializeField]
    private Color _timerEmptyColor;
    [SerializeField]
    private Color _timerFullColor;

    // math
    private float _timerTick;
    /// <summary>
    /// Seconds left in the player turn, counted down in Update. _timerTick keeps the full duration
    /// so the slider can show the remaining fraction. Zero here also blocks further arrow input in
    /// OnArrowButtonClicked.
    /// </summary>
    private float _timerCurrentTick;


    #endregion

    #region Point
    [Header("Point Components")]
    [SerializeField]
    private Text _pointText;
    [SerializeField]
    private CMTBScoreHighlight _scoreHighlightScript;

    // math
    private int _pointFromValue;
    /// <summary>
    /// Start and target of the point counter animation. Update moves the displayed number from
    /// _pointFromValue by _pointFromToDiff while _pointCurrentTick falls from
    /// POINT_INCREMENT_ANIMATION_TIME to zero.
    /// </summary>
    private int _pointToValue;
    private int _pointFromToDiff;
    private float _pointCurrentTick;
    private const float POINT_INCREMENT_ANIMATION_TIME = 1.0f;
    #endregion

    #region Circle Arrow Group

    [Header("Circle Arrow Group Components")]
    [SerializeField]
    private CMTBArrowCircleGroup _arrowCirclrGroupScript;

    #endregion

    #region Arrow Guide Components

    [Header("Arrow Guide Components")]
    [SerializeField]
    private SpriteRenderer _arrowGuideSpriteRenderer;
    [SerializeField]
    private Sprite _arrowGuideUpSprite;
    [SerializeField]
    private Sprite _arrowGuideDownSprite;
    [SerializeField]
    private Sprite _arrowGuideLeftSprite;
    [SerializeField]
    private Sprite _arrowGuideRightSprite;

    // UP->2, DOWN->8, LEFT->4, RIGHT->6
    private Dictionary<string, Sprite> _guideToSpriteMap = new Dictionary<string, Sprite>();
    #endregion

    #region Dancer
    [Header("Dancer Components")]
    [SerializeField]
    private CMTBDancer[] _dancerScripts;
    /// <summary>
    /// Picked at random from _dancerScripts in Start, and only this one is enabled.
    /// </summary>
    private CMTBDancer _chosenDancerScript;
    [SerializeField]
    private CMTBDancer _playerScript;
    #endregion

    #region Arrow Button Component
    [Header("Arrow Button Components")]
    [SerializeField]
    private RectTransform _arrowButtonGroupRectTransform;
    [SerializeField]
    private AnimationCurve _arrowButtonAnimationCurve;
    [SerializeField]
    private Button[] _arrowButtons;
    private int _arrowButtonCount;
    #endregion

    #region Countdown
    [Header("Countdown Components")]
    [SerializeField]
    private CMTBCountdown _countdownScript;
    /// <summary>
    /// Set by either the countdown's "go" event or the CheckStartFunction fallback; the fallback
    /// checks it so it does not start DANCER_TURN a second time after "go".
    /// </summary>
    private bool _isGameStarted;
    #endregion

    #region Tutorial Popup
    [Header("Tutorial Popup")]
    [SerializeField]
    private CMTBTutorialPopup _tutorialPopup;
    /// <summary>
    /// Loaded from PlayerPrefs. The tutorial shows while this is below MAX_SHOWN_TUTORIAL, so with
    /// a limit of 1 it appears only until it has been closed once.
    /// </summary>
    private int _showTutorialCount;
    private const string SHOW_TUTORIAL_PREF_KEY = "SHOWN_TUTORIAL_COUNT";
    private const int MAX_SHOWN_TUTORIAL = 1;
    #endregion

    #region Reward Popup

    [Header("Reward Popup")]
    [SerializeField]
    private CMTBRewardPopup _rewardPopup;

    #endregion

    #region  General
    /// <summary>
    /// Order index into DMTBLevelSequence, starting at 1 and advanced after each scoring; a missing
    /// row for the next index ends the game.
    /// </summary>
    private int _currentLevel = 1;
    /// <summary>
    /// Points for a fully matched sequence; partial matches earn a proportional share in GetScore.
    /// </summary>
    private int _perSequencePoint;
    /// <summary>
    /// Arrows the player has entered this turn, one character per click, cleared in CalculateScore.
    /// </summary>
    private string _playerPoses = string.Empty;

    // related to dancer pose
    private const float HIDE_PER_POSE_DURATION = 0.15f;
    /// <summary>
    /// Row for the chosen sequence; its duration sets the player timer.
    /// </summary>
    private CMTBSequenceValue _sequenceValue;
    private string _dancerPoses;
    /// <summary>
    /// One digit per dancer pose, as returned by DoPose, so that the player's matching pose reuses
    /// the same variant.
    /// </summary>
    private string _dancerPoseVariants;
    /// <summary>
    /// Alphabet used to build "random_N" sequences.
    /// </summary>
    private string[] _arrowRandomVariants = new string[] { "2", "4", "6", "8" };

    // durations
    private const float PER_POSE_DURATION = 0.6f;
    private const float POSE_END_DELAY = 1.0f;
    private const float PRE_SCORING_DELAY = 1.0f;
    private const float POST_SCORING_DELAY = 2.0f;

    // phase
    private MTBPhaseEnum _phase;
    public MTBPhaseEnum Phase {
        get {
            return _phase;
        }
    }

    // coroutine
    private Coroutine _checkStartCoroutine;
    private Coroutine _arrowGroupCoroutine;
    #endregion

    /// <summary>
    /// Loads the sequence tables and builds the pose-to-sprite map before Start needs them. The
    /// countdown callback is hooked here, so it is in place before Start can begin the countdown.
    /// </summary>
    private void Awake() {
        LoadMiniGameData();

        // guide "sprites" mapping.
        _guideToSpriteMap.Add("2", _arrowGuideUpSprite);
        _guideToSpriteMap.Add("4", _arrowGuideLeftSprite);
        _guideToSpriteMap.Add("6", _arrowGuideRightSprite);
        _guideToSpriteMap.Add("8", _arrowGuideDownSprite);

        _arrowButtonCount = _arrowButtons.Length;

        _timerImage = _timerSlider.GetComponent<Image>();
        _countdownScript.CountdownEvent = CountdownEventHandler;
    }

    private void Start() {
        CSound.instance.PlayBgm("BGM-MatchTheMove", true, true);

        // Must be set before the reward lookup below and before the reward popup or claim handler
        // use it.
        _miniGameID = 1001;

        var miniGameRewardValues = DMiniGameReward.GetMiniGameRewardByMiniGameID(_miniGameID);
        int i, n;
        n = miniGameRewardValues.Count;
        for (i = 0; i < n; i++) {
            // A rewardID holding a comma-separated list contributes one ID picked at random. For
            // example, "5,7,9" adds 5, 7 or 9. A plain ID is added as is.
            if (miniGameRewardValues[i].rewardID.Contains(",")) {
                var rewardIDs = miniGameRewardValues[i].rewardID.Split(',');
                _miniGameRewards.Add(System.Convert.ToInt32(rewardIDs[Random.Range(0, rewardIDs.Length)]));
            }
            else {
                _miniGameRewards.Add(System.Convert.ToInt32(miniGameRewardValues[i].rewardID));
            }
        }

        // randomize dancer
        int idx = Random.Range(0, _dancerScripts.Length);
        // Only the chosen dancer is enabled; the others keep their scene state.
        _chosenDancerScript = _dancerScripts[idx];
        _chosenDancerScript.enabled = true;

        // show to track how many times player has experienced this minigame
        if (PlayerPrefs.HasKey(SHOW_TUTORIAL_PREF_KEY)) {
            _showTutorialCount = PlayerPrefs.GetInt(SHOW_TUTORIAL_PREF_KEY);
        }
        _tutorialPopup.OnTutorialPopupClosed += TutorialPopup_OnClosed;

        // reward popup event
        _rewardPopup.OnRewardPopupClaimed += RewardPopup_OnClaimed;

        // Falls back to 1000 points per fully matched sequence when the constant is absent.
        if (!DConstant.GetIntValueOf("MTG_MTB_POINT_PER_SEQUENCE", out _perSequencePoint)) {
            _perSequencePoint = 1000;
        }

        _arrowCirclrGroupScript.SetInactive();
        // A duration of zero skips the animation loop, so the button group is collapsed to zero
        // scale at once.
        SetArrowButtonGroupScale(Vector3.zero, 0.0f, AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f));

        // First play shows the tutorial, whose close event starts the countdown; later plays start
        // the countdown directly.
        if (_showTutorialCount < MAX_SHOWN_TUTORIAL) {
            _tutorialPopup.ShowPopup();
        }
        else {
            _countdownScript.StartCountdown();
        }


    }

    #region data
    public override void LoadMiniGameData() {
        base.LoadMiniGameData();
        DMTBSequence.LoadData();
        DMTBLevelSequence.LoadData();
    }

    public override void UnloadMiniGameData() {
        base.UnloadMiniGameData();
        DMTBSequence.UnloadData();
        DMTBLevelSequence.UnloadData();
    }
    #endregion

    #region events

    private void TutorialPopup_OnClosed() {
        // increase counter
        _showTutorialCount++;
        // Saved immediately so the tutorial is not shown again on the next play.
        PlayerPrefs.SetInt(SHOW_TUTORIAL_PREF_KEY, _showTutorialCount);
        PlayerPrefs.Save();

        _countdownScript.StartCountdown();
    }

    /// <summary>
    /// Receives countdown steps as strings. "3", "2" and "1" play numbered sounds. "0" plays the go
    /// sound and arms a 3 second fallback start. "go" stops the fallback and starts the game
    /// immediately.
    /// </summary>
    private void CountdownEventHandler(string parameter) {
        switch (parameter) {
            case "3":
            case "2":
            case "1":
                CSound.instance.PlaySfx("Countdown" + parameter);
                break;

            case "0":
                CSound.instance.PlaySfx("CountdownGo");
                _checkStartCoroutine = StartCoroutine(CheckStartFunction(3));
                break;

            case "go":
                StopCoroutine(_checkStartCoroutine);
                _isGameStarted = true;
                ChangePhase(MTBPhaseEnum.DANCER_TURN);
                break;

            default:
                break;
        }
    }

    private IEnumerator CheckStartFunction(float delay) {
        yield return new WaitForSeconds(delay);
        if (!_isGameStarted) {
            _isGameStarted = true;
            ChangePhase(MTBPhaseEnum.DANCER_TURN);
        }
    }
    #endregion

    #region phase control
    /// <summary>
    /// Setup work runs in the first switch, then the phase is recorded, then follow-up work runs in
    /// the second switch. DANCER_TURN stores the sequence before ShowDancerPoses starts, because
    /// that coroutine reads _dancerPoses. PLAYER_TURN fills the timer before _phase changes, which
    /// Update checks.
    /// </summary>
    public void ChangePhase(MTBPhaseEnum newPhase) {
        switch (newPhase) {
            case MTBPhaseEnum.DANCER_TURN:
                _arrowCirclrGroupScript.SetInactive();
                // Clears the guide sprite so no arrow from the previous round stays on screen.
                ShowArrowGuide(null);
                SetArrowGuideVisibility(true);

                // determine sequence
                string sequence = DetermineSequence(_currentLevel);

                StoreSequence(sequence);
                break;

            case MTBPhaseEnum.PLAYER_TURN:
                SetArrowGuideVisibility(false);
                // One arrow circle per pose in the current sequence.
                _arrowCirclrGroupScript.SetActive(_dancerPoses.Length);
                _chosenDancerScript.SetToIdle();
                StartTimer(_sequenceValue.duration);
                SetArrowButtonGroupScale(Vector3.one, 0.5f, _arrowButtonAnimationCurve);
                break;

            case MTBPhaseEnum.SCORING:
                _chosenDancerScript.SetToIdle();
                _playerScript.SetToIdle();
                SetArrowButtonGroupScale(Vector3.zero, 0.25f);
                SetTimerVisibility(false);
                CalculateScore();
                break;

            case MTBPhaseEnum.END_MINIGAME:
                break;

            default:
                break;
        }

        _phase = newPhase;

        switch (newPhase) {
            case MTBPhaseEnum.DANCER_TURN:
                StartCoroutine(ShowDancerPoses(_dancerPoses));
                break;

            case MTBPhaseEnum.PLAYER_TURN:
                break;

            case MTBPhaseEnum.SCORING:
                break;

            case MTBPhaseEnum.END_MINIGAME:
                // Sequence data is unloaded, and the reward popup takes over; its claim event ends
                // the mini-game.
                UnloadMiniGameData();
                _rewardPopup.ShowPopup(_miniGameID, _miniGameRewards, _points);
                break;

            default:
                break;
        }
    }
    #endregion

    #region reward
    /// <summary>
    /// Looks up how many rewards the final points earn and takes that many IDs from the start of
    /// _miniGameRewards, in order. For example, a count of 2 with rewards [10, 12, 15] grants 10
    /// and 12.
    /// </summary>
    private void RewardPopup_OnClaimed() {
        var rewards = new List<int>();
        var count = DMiniGameReward.GetMiniGameRewardCountByMiniGameIDAndPoints(_miniGameID, _points);
        for (int i = 0; i < count; i++) {
            rewards.Add(_miniGameRewards[i]);
        }

        CSound.instance.PauseAllBgm();
        CMiniGame.Instance.EndMiniGame(this, rewards);
    }
    #endregion

    #region arrow guide
    private void SetArrowGuideVisibility(bool value) {
        _arrowGuideSpriteRenderer.enabled = value;
    }

    /// <summary>
    /// A null pose clears the sprite. Otherwise the arrow sprite for the pose is shown with a short
    /// pop animation.
    /// </summary>
    private void ShowArrowGuide(string pose) {
        SetArrowGuideVisibility(true);
        if (pose == null) {
            _arrowGuideSpriteRenderer.sprite = null;
        }
        else {
            _arrowGuideSpriteRenderer.sprite = _guideToSpriteMap[pose];
            StartCoroutine(ShowArrowGuideAnim(HIDE_PER_POSE_DURATION));
        }
    }

    /// <summary>
    /// Grows the guide linearly from scale 1 to 2 over the duration, then sets 2 exactly in case
    /// the last frame stopped short; each new pose restarts from 1.
    /// </summary>
    private IEnumerator ShowArrowGuideAnim(float duration) {
        var weof = new WaitForEndOfFrame();
        float currentTick = 0.0f;

        Vector3 fromScale = Vector3.one * 1.0f;
        Vector3 toScale = Vector3.one * 2.0f;
        while (currentTick < duration) {
            _arrowGuideSpriteRenderer.transform.localScale = Vector3.Lerp(fromScale, toScale, currentTick / duration);
            currentTick += Time.deltaTime;
            yield return weof;
        }
        _arrowGuideSpriteRenderer.transform.localScale = toScale;
        yield break;
    }
    #endregion

    #region sequence
    /// <summary>
    /// Picks one of the sequence IDs listed for this level at random (the upper bound of the
    /// integer Random.Range is exclusive) and keeps its row in _sequenceValue.
    /// </summary>
    private string DetermineSequence(int level) {
        var levelSequenceValue = DMTBLevelSequence.GetLevelSequenceByOrder(level);
        int rand = Random.Range(0, levelSequenceValue.sequenceIDs.Length);
        int sequenceID = levelSequenceValue.sequenceIDs[rand];
        _sequenceValue = DMTBSequence.sequenceTable[sequenceID];
        return _sequenceValue.sequences;
    }

    /// <summary>
    /// "random_N" is expanded into N random arrows; 7 is the length of "random_". For example,
    /// "random_3" may become "284". Any other text is used as the literal pose string.
    /// </summary>
    private void StoreSequence(string sequence) {
        if (sequence.StartsWith("random_")) {
            int count = System.Convert.ToInt32(sequence.Substring(7));
            _dancerPoses = string.Empty;
            int n = _arrowRandomVariants.Length;
            int rand;
            for (int i = 0; i < count; i++) {
                rand = Random.Range(0, n);
                _dancerPoses += _arrowRandomVariants[rand];
            }

        }
        else {
            _dancerPoses = sequence;
        }

        _dancerPoseVariants = string.Empty;
    }
    #endregion

    #region dancer poses
    /// <summary>
    /// Each pose is held for PER_POSE_DURATION. For each pose the guide arrow, a sound and the
    /// dancer pose play, and the variant returned by DoPose is appended so _dancerPoseVariants
    /// lines up with _dancerPoses. With 4 poses the turn lasts 4 × 0.6 + 1.0 = 3.4 seconds before
    /// PLAYER_TURN.
    /// </summary>
    private IEnumerator ShowDancerPoses(string poses) {
        var wfs = new WaitForSeconds(PER_POSE_DURATION);

        _dancerPoseVariants = string.Empty;

        int arrowCount = poses.Length;
        string pose;
        for (int i = 0; i < arrowCount; i++) {
            pose = _dancerPoses.Substring(i, 1);

            ShowArrowGuide(pose);
            CSound.instance.PlaySfx("Transition");
            _dancerPoseVariants += _chosenDancerScript.DoPose(pose);
            yield return wfs;
        }
        yield return new WaitForSeconds(POSE_END_DELAY);
        OnHideDancerPosesCompleted();
    }

    private void OnHideDancerPosesCompleted() {
        ChangePhase(MTBPhaseEnum.PLAYER_TURN);
    }
    #endregion

    #region scoring
    /// <summary>
    /// Counts positions where the player's entry equals the dancer's and scales by the full
    /// sequence length, so poses not entered count as misses. For example, dancer "2468" with
    /// player "24" both correct gives 1000 × 2 / 4 = 500. It is called in PreScoringDelay and again
    /// in CalculateScore before _playerPoses is cleared, so both calls give the same value.
    /// </summary>
    private float GetScore() {
        int score = 0;
        int dancerSeqCount = _dancerPoses.Length;

        int playerSeqCount = _playerPoses.Length;
        string playerPose, dancerPose;
        for (int i = 0; i < playerSeqCount; i++) {
            playerPose = _playerPoses.Substring(i, 1);
            dancerPose = _dancerPoses.Substring(i, 1);

            if (string.Equals(playerPose, dancerPose)) {
                score++;
            }
        }
        return ((float)_perSequencePoint * score / dancerSeqCount);
    }

    private void CalculateScore() {
        float addition = GetScore();
        // Cleared only after GetScore has read it.
        _playerPoses = string.Empty;
        _arrowCirclrGroupScript.HideArrowGroupWithDelay(0.075f);
        UpdatePoint(addition);
    }

    /// <summary>
    /// Adds to the total, enlarges the text to 1.3 scale, and arms the counter animation run by
    /// Update. The point text must hold an integer, because it is parsed as the animation's start
    /// value.
    /// </summary>
    private void UpdatePoint(float addition) {
        _points += addition;

        // init point color scale for animation
        _pointText.transform.localScale = Vector3.one * (1.0f + (0.3f));

        _pointFromValue = System.Convert.ToInt32(_pointText.text);
        _pointToValue = Mathf.RoundToInt(_points);
        _pointFromToDiff = (_pointToValue - _pointFromValue);

        _pointCurrentTick = POINT_INCREMENT_ANIMATION_TIME;
    }

    private void UpdatePointTextDisplay(int point) {
        _pointText.text = point.ToString();
    }

    /// <summary>
    /// Writes the exact target, since the last Update step may stop short of it, and then moves on
    /// to the next level check.
    /// </summary>
    private void OnUpdatePointTextDisplayCompleted() {
        // reset point color scale
        _pointText.transform.localScale = Vector3.one;

        UpdatePointTextDisplay(_pointToValue);
        StartCoroutine(PostScoringDelay());
    }

    /// <summary>
    /// After the pause, the next level index is tried; no row for it means every level is done.
    /// </summary>
    private IEnumerator PostScoringDelay() {
        yield return new WaitForSeconds(POST_SCORING_DELAY);
        // check if there is more level
        _currentLevel++;
        CMTBLevelSequenceValue levelSequenceValue = DMTBLevelSequence.GetLevelSequenceByOrder(_currentLevel);
        if (levelSequenceValue == null) {
            ChangePhase(MTBPhaseEnum.END_MINIGAME);
        }
        else {
            ChangePhase(MTBPhaseEnum.DANCER_TURN);
        }
    }
    #endregion

    #region player timer
    private void SetTimerVisibility(bool visible) {
        _timerGameobject.SetActive(visible);
    }

    /// <summary>
    /// Remaining time starts equal to the total, so the slider starts full; Update then drains it.
    /// </summary>
    private void StartTimer(float duration) {
        SetTimerVisibility(true);
        _timerTick = duration;
        _timerCurrentTick = _timerTick;
        UpdateTimerDisplay(1.0f);
    }

    /// <summary>
    /// A percentage of 1 gives the full color, and 0 gives the empty color.
    /// </summary>
    private void UpdateTimerDisplay(float percentage) {
        _timerSlider.value = percentage;
        _timerImage.color = Color.Lerp(_timerEmptyColor, _timerFullColor, percentage);
    }

    /// <summary>
    /// Only acts in PLAYER_TURN; scoring then uses whatever arrows were entered.
    /// </summary>
    private void OnTimeOut() {
        if (_phase == MTBPhaseEnum.PLAYER_TURN) {
            CSound.instance.PlaySfx("Time-Up");
            StartCoroutine(PreScoringDelay());
        }
    }
    #endregion

    #region arrow button
    private void SetArrowButtonInteractable(bool interactable) {
        for (int i = 0; i < _arrowButtonCount; i++) {
            _arrowButtons[i].interactable = interactable;
        }
    }

    private void StopArrowGroupCoroutine() {
        if (_arrowGroupCoroutine != null) {
            StopCoroutine(_arrowGroupCoroutine);
            _arrowGroupCoroutine = null;
        }
    }

    /// <summary>
    /// Animates from the current scale, so a new call continues from wherever the group is.
    /// </summary>
    private void SetArrowButtonGroupScale(Vector3 scaleTo, float duration = 0.25f, AnimationCurve animationCurve = null) {
        StopArrowGroupCoroutine();
        StartCoroutine(GUIScaleTo(_arrowButtonGroupRectTransform, _arrowButtonGroupRectTransform.localScale, scaleTo, duration, animationCurve));
    }

    /// <summary>
    /// A missing curve becomes a linear 0-to-1 ramp. The scale is from + (to − from) × curve(t).
    /// For example, from 0 to 1 with a curve value of 0.5 gives scale 0.5. The final assignment
    /// sets the target exactly.
    /// </summary>
    private IEnumerator GUIScaleTo(RectTransform rectTransform, Vector3 scaleFrom, Vector3 scaleTo, float duration, AnimationCurve animationCurve = null) {
        if (animationCurve == null) {
            animationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        }
        var weof = new WaitForEndOfFrame();
        rectTransform.localScale = scaleFrom;
        float currentTick = 0.0f;
        float scaleValue;
        while (currentTick < duration) {
            scaleValue = animationCurve.Evaluate(currentTick / duration);
            rectTransform.localScale = scaleFrom + (scaleTo - scaleFrom) * scaleValue;
            currentTick += Time.deltaTime;

            yield return weof;
        }
        rectTransform.localScale = scaleTo;
        yield break;
    }

    /// <summary>
    /// Input counts only while poses remain and time is left. The click is compared with the dancer
    /// pose at the next index, and the variant at that index is reused so the player, and the
    /// dancer on a match, strike the same pose variant. A miss puts the dancer back to idle.
    /// </summary>
    public void OnArrowButtonClicked(string parameter) {
        if (_playerPoses.Length < _dancerPoses.Length && _timerCurrentTick > 0.0f) {
            bool result = parameter.Equals(_dancerPoses.Substring(_playerPoses.Length, 1));
            int variantID = System.Convert.ToInt32(_dancerPoseVariants.Substring(_playerPoses.Length, 1));
            if (result) {
                _chosenDancerScript.DoPose(parameter, variantID);
                CSound.instance.PlaySfx("Correct", 0.0f, true);
            }
            else {
                _chosenDancerScript.SetToIdle();
                CSound.instance.PlaySfx("Wrong", 0.0f, true);
            }
            _arrowCirclrGroupScript.ShowArrowWithResult(parameter, result);
            _playerScript.DoPose(parameter, variantID);

            _playerPoses += parameter;
            if (_playerPoses.Length == _dancerPoses.Length) {
                OnPlayerPosesCompleted();
            }
        }
    }

    private void OnPlayerPosesCompleted() {
        // Zeroing the timer stops Update's countdown, so OnTimeOut cannot start a second
        // PreScoringDelay, and further clicks are ignored.
        _timerCurrentTick = 0.0f;
        StartCoroutine(PreScoringDelay());
    }

    /// <summary>
    /// Shows the clap and the "+points" highlight only when something matched, then waits before
    /// scoring.
    /// </summary>
    private IEnumerator PreScoringDelay() {
        // play scoring sfx
        float score = GetScore();
        if (score > 0.0f) {
            CSound.instance.PlaySfx("Clap");
            _scoreHighlightScript.StartAnimation(score);
        }

        yield return new WaitForSeconds(PRE_SCORING_DELAY);

        ChangePhase(MTBPhaseEnum.SCORING);
    }
    #endregion

    private void Update() {
        // player timer
        if (_phase == MTBPhaseEnum.PLAYER_TURN && _timerCurrentTick > 0.0f) {
            // The fraction is taken before this frame's subtraction, so the first frame shows a
            // full bar.
            UpdateTimerDisplay(_timerCurrentTick / _timerTick);
            _timerCurrentTick -= Time.deltaTime;
            if (_timerCurrentTick <= 0.0f) {
                OnTimeOut();
            }
        }

        // point display
        if (_pointCurrentTick > 0.0f) {
            // For example, going from 0 to 750 with 0.6 seconds left shows 0 + 750 × 0.4 = 300.
            int displayPoint = (int)(_pointFromValue + _pointFromToDiff * (1.0f - _pointCurrentTick) / POINT_INCREMENT_ANIMATION_TIME);
            UpdatePointTextDisplay(displayPoint);
            _pointCurrentTick -= Time.deltaTime;
            if (_pointCurrentTick <= 0.0f) {
                OnUpdatePointTextDisplayCompleted();
            }
        }
    }

}

/*
 * A tappable balloon for one viewer that appears when that viewer's hype meter fills and pays out
 * golden hearts when tapped. CViewerList calls ShowHypeDisplay. Update then checks touches against
 * the balloon's collider and sways the balloon on a fixed tick. CollectHypeReward updates
 * progress, hides the sprites, starts the heart coroutine and has CViewerList zero the meter; that
 * coroutine ends by deactivating the object through HideHypeDisplay. The _isShown and _isCollected
 * flags keep a show from replaying and a reward from paying twice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CViewerHypeDisplay : MonoBehaviour {
    [SerializeField]
    private string _viewerId;

    public GameObject _baloonAnchorGameobject;
    public GameObject _baloonGameobject;
    private SpriteRenderer _baloonSpriteRenderer;
    public GameObject _rewardGameobject;
    private SpriteRenderer _rewardSpriteRenderer;
    public Collider2D _baloonCollider;
    
    /// <summary>
    /// Number of heart spawns one reward is split into; read from constants in Awake, or 3 if that
    /// constant is missing.
    /// </summary>
    private int _viewerHypeDisplay;
    private double _viewerHypeDelay;

    private bool _isShown;
    public bool IsShown {
        get {
            return _isShown;
        }
    }
    private bool _isCollected;

    private CViewerMasterKey _viewerKey;
    private WaitForSeconds _wfs;
    private WaitForEndOfFrame _weof = new WaitForEndOfFrame();

    private float _entranceBigDuration = 0.3f;
    private Vector3 _entranceBigScale = Vector3.one * 1.2f;
    private float _entranceSmallDuration = 0.2f;
    private Vector3 _entranceSmallScale = Vector3.one * 0.9f;
    private float _entranceNormalDuration = 0.2f;
    [SerializeField]
    private float _baseZAngle;
    private float _maxZAngle = 20f;
    private float _zRotSpeed = -1f;
    private float _currentAngle;
    private float _updateTick = 0.05f;
    private float _currentTick;

    void Awake () {
        _zRotSpeed = Random.Range(10, 15);

        _viewerKey = new CViewerMasterKey(_viewerId);
        _baloonSpriteRenderer = _baloonGameobject.GetComponent<SpriteRenderer>();
        _rewardSpriteRenderer = _rewardGameobject.GetComponent<SpriteRenderer>();

        if (!DConstant.GetIntValueOf("HYPE_VIEWER_REWARD_DISPLAY", out _viewerHypeDisplay)) {
            _viewerHypeDisplay = 3;
        }

        if(!DConstant.GetDoubleValueOf("HYPE_VIEWER_REWARD_DELAY", out _viewerHypeDelay)) {
            _viewerHypeDelay = 0.05f;
        }

        _wfs = new WaitForSeconds((float)_viewerHypeDelay);
    }

    public void ShowHypeDisplay(bool forceShow = false) {
        // Once the balloon is shown, only forceShow replays the sound and the entrance; both flags
        // are reset either way, which re-arms collection.
        if (forceShow || !_isShown) {
            CSound.instance.PlaySfx("HypeReward-Show", 0f, true);

            gameObject.SetActive(true);
            _rewardSpriteRenderer.enabled = true;
            _baloonSpriteRenderer.enabled = true;
            StartCoroutine(EntranceBaloonAnim());
        }

        _isCollected = false;
        _isShown = true;
    }

    /// <summary>
    /// Three timed lerps: from zero up to 1.2 over 0.3 s, down to 0.9 over 0.2 s, then to 1 over
    /// 0.2 s. Each loop exits before its ratio reaches 1, and the next stage starts from wherever
    /// the scale stopped.
    /// </summary>
    IEnumerator EntranceBaloonAnim() {
        transform.localScale = Vector3.zero;
        var currentTick = 0f;
        var currentScale = transform.localScale;
        while (currentTick < _entranceBigDuration) {
            transform.localScale = Vector3.Lerp(currentScale, _entranceBigScale, currentTick / _entranceBigDuration);
            currentTick += Time.deltaTime;
            yield return _weof;
        }

        currentTick = 0f;
        currentScale = transform.localScale;
        while (currentTick < _entranceSmallDuration) {
            transform.localScale = Vector3.Lerp(currentScale, _entranceSmallScale, currentTick / _entranceSmallDuration);
            currentTick += Time.deltaTime;
            yield return _weof;
        }

        currentTick = 0f;
        currentScale = transform.localScale;
        while (currentTick < _entranceNormalDuration) {
            transform.localScale = Vector3.Lerp(currentScale, Vector3.one, currentTick / _entranceNormalDuration);
            currentTick += Time.deltaTime;
            yield return _weof;
        }


        yield break;
    }

    void Update() {
        if (_isShown) {
            // Taps are ignored while any menu is stacked, and a touch that began over a UI element
            // is skipped. Any other new touch is mapped to world space and checked against this
            // balloon's collider.
            if (Input.touchCount > 0 && CUIMenu.instance.GetStackCount() == 0) {
                Touch[] fingers = Input.touches;
                int inputCount = Input.touchCount;

                for (int i = 0; i < inputCount; i++) {
                    if (fingers[i].phase == TouchPhase.Began) {
                        if (!EventSystem.current.IsPointerOverGameObject(fingers[i].fingerId)) {
                            var inputRay = Camera.main.ScreenToWorldPoint(fingers[i].position);
                            if (_baloonCollider == Physics2D.OverlapPoint(inputRay)) {
                                CollectHypeReward();
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Sway advances on a 0.05 s step. _currentAngle bounces between 0 and 20 and is shifted by
        // -10, with negative results written as 350..360. Example: _currentAngle 4 gives 360 - 10
        // + 4 = 354, i.e. -6 degrees.
        if (_currentTick >= _updateTick) {
            _currentAngle += _zRotSpeed * _currentTick;
            var ZModAngle = (_currentAngle >= _maxZAngle/2) ? _currentAngle - _maxZAngle/2 : 360f - _maxZAngle/2 + _currentAngle;
            transform.localRotation = Quaternion.Euler(0, 0, _baseZAngle + ZModAngle);


            if (_currentAngle > _maxZAngle){
                _currentAngle = _maxZAngle;
                _zRotSpeed *= -1f;
            }

            if (_currentAngle < 0) {
                _currentAngle = 0;
                _zRotSpeed *= -1f;
            }

            _currentTick = 0f;
        }
        else
            _currentTick += Time.deltaTime;
    }

    public void CollectHypeReward() {
        // The reward pays at most once per show: _isCollected is set even when this block is
        // skipped.
        if (_isShown && !_isCollected) {
            CAchievement.instance.UpdateAchievement("Ach16", 1);
            if(CMission.instance.activeMission.missionId == "Mission7")
                CMission.instance.UpdateMissionTarget(1);
            CSound.instance.PlaySfx("HypeReward-Collect", 0f, true);

            _rewardSpriteRenderer.enabled = false;
            _baloonSpriteRenderer.enabled = false;

            var viewerIndex = CViewerList.instance.FindIndexByName(_viewerId);
            var data = DViewerMaster.viewerMasterTable[_viewerKey];
            StartCoroutine(GenerateGoldenHeart(CViewerList.instance.viewerDisplay[viewerIndex].transform.position, data.hypeGolden, 0.05f));

            CViewerList.instance.ResetHypeViewer(viewerIndex);
        }

        _isCollected = true;
    }


    IEnumerator GenerateGoldenHeart(Vector3 position, int count, float delay = 0.05f) {
        // The total is the tap-critical value times the viewer's hypeGolden, split evenly over the
        // spawns; a total of 300 with 3 spawns gives 100 per heart.
        var incomeTotal = CGame.instance.GetTapCriticalWithoutSuperstar() * count;
        var income = incomeTotal / _viewerHypeDisplay;
        
        for (int i = 0; i < _viewerHypeDisplay; i++) {
            CGame.instance.GetCustomLoveFromPooler(position, income, isGolden: true);
            yield return _wfs;
        }

        CStatistic.instance.AddStatisticData("stat022", incomeTotal);
        HideHypeDisplay(forceHide: true);

        yield break;
    }

    /// <summary>
    /// With forceHide the object is deactivated even when not flagged as shown. Both flags then
    /// read as hidden and collected until the next ShowHypeDisplay.
    /// </summary>
    public void HideHypeDisplay(bool forceHide = false) {
        if (forceHide || _isShown)
            gameObject.SetActive(false);

        _isCollected = true;
        _isShown = false;
    }
}

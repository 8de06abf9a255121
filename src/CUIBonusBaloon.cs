/*
 * Builds a pop-up balloon that lists the player's active bonuses as rows. ShowBonusBaloon finds
 * the balloon layout by type, fills one CUIBonusRect per listed bonus, hides the spare rows and
 * places the balloon. The show and hide animations run as a single scale coroutine, so only one of
 * them moves the balloon at a time. UpdateBonusBaloonWithType refreshes the shown rows after a
 * bonus notification and hides a highlight balloon once no bonus is still counting down. The
 * static instance lets the rows reach the shared icon repositories.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIBonusBaloon : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other scripts reach, including
    /// CUIBonusRect when it looks up icons.
    /// </summary>
    public static CUIBonusBaloon instance = null;

    public RectTransform _rectTransform;
    public CUIBonusBaloonTypeData[] _baloonDatas;
    private CUIBonusBaloonTypeData _currentBaloonData;
    private int _baloonDataCount;

    public CSpriteRespository[] _spriteIconRepos;
    /// <summary>
    /// Lazily filled cache from bonus type to icon repository; only hits are stored.
    /// </summary>
    private Dictionary<string, CSpriteRespository> _spriteIconRepoDict = new Dictionary<string, CSpriteRespository>();

    public Text _baloonTitle;
    public Image _baloonImage;
    public Image _baloonArrowImage;
    public CUIBonusRect[] _bonusRects;
    private int _bonusRectCount;

    public Text _noBonusLabel;

    private bool _isShown = false;
    private CUIBonusBaloonShowTypeEnum _showType;

    private Coroutine baloonCoroutine = null;

    /// <summary>
    /// Maps a notification or item key to the bonus types it affects. ShowBonusBaloonByBonusNotif
    /// uses only the first entry, while UpdateBonusBaloonWithType uses every entry.
    /// </summary>
    private Dictionary<string, List<string>> _bonusNotificationDict = new Dictionary<string, List<string>>()
    {
        { "svnBonus1", new List<string>(){ "tap" } },
        { "svnBonus2", new List<string>(){ "viewer" } },
        { "svnBonus3", new List<string>(){ "crit-chance" } },
        { "svnBonus4", new List<string>(){ "love-bottle" } },
        { "svnBonus5", new List<string>(){ "tap" } },
        { "svnBonus6", new List<string>(){ "viewer" } },
        { "svnBonus7", new List<string>(){ "crit-mult" } },
        { "svnBonus9", new List<string>(){ "tap", "viewer", "souvenir" } },
        { "bn-tap-up", new List<string>(){ "tap" } },
        { "bn-tap-down", new List<string>(){ "tap" } },
        { "bn-tap-auto", new List<string>(){ "tap-auto" } },
        { "bn-viewer-up", new List<string>(){ "viewer" } },
        { "bn-viewer-down", new List<string>(){ "viewer" } },
        { "bn-souvenir-up", new List<string>(){ "souvenir" } },
        { "bn-souvenir-down", new List<string>(){ "souvenir" } },
        { "bn-critmult-up", new List<string>(){ "crit-mult" } },
        { "bn-critchance-up", new List<string>(){ "crit-chance" } },
        { "Bunbu Pin", new List<string>() { "viewer" }},
        { "Bunbu Sticker", new List<string>() { "souvenir" }},
        { "Bunbu T-Shirt", new List<string>() { "tap" }},
        { "Bunbu Pillow", new List<string>() { "crit-chance" }},
        { "Bunbu Tote Bag", new List<string>() { "crit-mult" }},
        { "Bunbu Notebook", new List<string>() { "tap" }},
        { "Bunbu Postcard", new List<string>() { "crit-mult" }},
        { "Bunbu Poster", new List<string>() { "viewer" }},
        { "Superstar", new List<string>() { "tap", "viewer", "crit-mult" } },
    };

    private float _showBigDuration = 0.15f;
    private Vector3 _showBigScale = Vector3.one * 1.2f;
    private float _showNormalDuration = 0.1f;
    private float _hideDuration = 0.15f;
    /// <summary>
    /// Update hides the balloon once the idle timer reaches this value; at float.MaxValue the
    /// accumulated deltaTime effectively never gets there.
    /// </summary>
    private float _defaultIdleDelayHide = float.MaxValue;
    public CUIBonusBaloonTypeData CurrentBalonData
    {
        get { return _currentBaloonData; }
    }

    /// <summary>
    /// Scans the serialized repositories for one whose GameObject name equals the bonus type and
    /// caches it. A type with no match is not cached, so it is scanned again on every call and
    /// returns null.
    /// </summary>
    public CSpriteRespository SpriteIconRepoWithBonusType(string bonusType)
    {
        if (!_spriteIconRepoDict.ContainsKey(bonusType))
        {
            for (int i = 0; i < _spriteIconRepos.Length; ++i)
            {
                if (_spriteIconRepos[i].name.Equals(bonusType))
                {
                    _spriteIconRepoDict.Add(bonusType, _spriteIconRepos[i]);
                    break;
                }
            }
        }

        if (_spriteIconRepoDict.ContainsKey(bonusType))
        {
            return _spriteIconRepoDict[bonusType];
        }

        return null;
    }

    public bool IsShown
    {
        get { return _isShown; }
    }

    /// <summary>
    /// Caches the array lengths that the show and refresh loops use as bounds.
    /// </summary>
    private void Awake()
    {
        _baloonDataCount = _baloonDatas.Length;
        _bonusRectCount = _bonusRects.Length;

        instance = this;
    }

    /// <summary>
    /// An empty highlight type selects ALL mode; any other value selects HIGHLIGHT mode, and the
    /// matching row is highlighted.
    /// </summary>
    public void ShowBonusBaloon(string baloonType, string highlightBonusType = "")
    {
        _showType = highlightBonusType.Equals(string.Empty) ? CUIBonusBaloonShowTypeEnum.ALL : CUIBonusBaloonShowTypeEnum.HIGHLIGHT;

        // The previous layout is kept so that switching to a different balloon type restarts the
        // pop-in animation.
        CUIBonusBaloonTypeData oldBaloonData = _currentBaloonData;
        // Cleared first, so an unknown balloonType leaves it null and the whole display block is
        // skipped.
        _currentBaloonData = null;

        for (int i = 0; i < _baloonDataCount; ++i)
        {
            if (baloonType == _baloonDatas[i]._baloonType)
            {
                _currentBaloonData = _baloonDatas[i];
                break;
            }
        }

        if (_currentBaloonData != null)
        {
            SetBaloonActive(true);

            int visibleBonusCount = 0;
            // Rows are matched to bonus types by index, so a layout must not list more bonus types
            // than there are _bonusRects.
            int activeBonusRectCount = _currentBaloonData._baloonBonusTypes.Length;
            
            // Each row returns 1 if its bonus has text and 0 if it hides itself. For example, with
            // 3 listed types of which only 2 have text, the count is 2 and the no-bonus label
            // stays hidden.
            for (int i = 0; i < activeBonusRectCount; ++i)
            {
                visibleBonusCount += _bonusRects[i].UpdateBonusRect(_currentBaloonData._baloonBonusTypes[i], highlightBonusType == _currentBaloonData._baloonBonusTypes[i]);
            }

            // Rows past the layout's count are hidden. With 3 types and 5 rects, rects 3 and 4 are
            // turned off.
            for (int i = activeBonusRectCount; i < _bonusRectCount; ++i)
            {
                _bonusRects[i].SetActiveBonusRect(false);
            }

            _noBonusLabel.gameObject.SetActive(visibleBonusCount <= 0);

            _rectTransform.anchoredPosition = _currentBaloonData._baloonPosition;

            // Reopening the same type while it is shown only refreshes the rows and leaves the
            // current scale animation running.
            if (!IsShown || (oldBaloonData != null && oldBaloonData._baloonType != baloonType))
            {
                StartBaloonShowAnim();
            }
        }

        // Runs even when no layout matched; it returns early when the layout is null.
        LocalizeBaloonText();
    }
    public void ShowBonusBaloonByBonusNotif(string baloonType, string bonusNotifType)
    {
        if (!_bonusNotificationDict.ContainsKey(bonusNotifType))
        {
            return;
        }

        // For a multi-type key such as "svnBonus9", only "tap" is highlighted.
        string bonusType = _bonusNotificationDict[bonusNotifType][0];

        ShowBonusBaloon(baloonType, bonusType);
    }

    public void LocalizeBaloonText()
    {
        if (_currentBaloonData == null) return;

        _baloonTitle.text = CLocalization.instance.GetStringWithID(_currentBaloonData._baloonTitleLocalizationId);

        // The label text is set only while it is visible; ShowBonusBaloon calls this after
        // deciding visibility.
        if(_noBonusLabel.gameObject.activeInHierarchy)
        {
            _noBonusLabel.text = CLocalization.instance.GetStringWithID(370000001);
        }
    }

    public void UpdateBonusBaloonWithType(string bonusNotificationType)
    {
        if(!_bonusNotificationDict.ContainsKey(bonusNotificationType))
        {
            return;
        }

        // Refreshes only while the balloon is open with a layout; hiding sets _isShown to false at
        // once, so a balloon that is animating out is ignored.
        if (!_isShown || _currentBaloonData == null) return;

        List<string> bonusTypes = _bonusNotificationDict[bonusNotificationType];
        int currentBonusRectCount = _currentBaloonData._baloonBonusTypes.Length;
        for (int i = 0; i < currentBonusRectCount; ++i)
        {
            if (bonusTypes.Contains(_currentBaloonData._baloonBonusTypes[i]))
            {
                // Each matching row is redrawn highlighted with the type it already holds, which
                // also reloads its remaining time.
                _bonusRects[i].UpdateBonusRect(_bonusRects[i]._bonusType, true);
            }
        }

        bool hasVisibleBonus = false;
        bool isBonusTicking = false;
        // Scans every row, including the spare ones turned off in ShowBonusBaloon.
        for (int i = 0; i < _bonusRectCount; ++i)
        {
            if (_bonusRects[i].gameObject.activeInHierarchy)
            {
                hasVisibleBonus = true;
            }

            if (_bonusRects[i].IsBonusTicking)
            {
                isBonusTicking = true;
            }
        }

        _noBonusLabel.gameObject.SetActive(!hasVisibleBonus);

        // A highlight balloon closes itself once no row still has time counting down. An ALL
        // balloon stays open.
        if (!isBonusTicking && _showType == CUIBonusBaloonShowTypeEnum.HIGHLIGHT)
        {
            StartBaloonHideAnim();
        }
    }

    /// <summary>
    /// Only the background and arrow images are toggled. The rows and scale are handled elsewhere.
    /// </summary>
    private void SetBaloonActive(bool value)
    {
        _baloonArrowImage.gameObject.SetActive(value);
        _baloonImage.gameObject.SetActive(value);
    }

    /// <summary>
    /// Stopped before each new animation, so a show and a hide never lerp the scale against each
    /// other.
    /// </summary>
    private void StopBaloonCoroutine()
    {
        if (baloonCoroutine != null)
        {
            StopCoroutine(baloonCoroutine);
        }

        baloonCoroutine = null;
    }

    private float _currentIdleTick = 0f;
    /// <summary>
    /// Marks the balloon shown right away, so IsShown is true during the pop-in and the idle timer
    /// restarts from zero.
    /// </summary>
    private void StartBaloonShowAnim()
    {
        _currentIdleTick = 0f;
        _isShown = true;

        StopBaloonCoroutine();

        baloonCoroutine = StartCoroutine(BaloonShowAnim());
    }

    /// <summary>
    /// Pops in from zero up to 1.2x over 0.15 s, then settles back to 1 over 0.1 s. Each phase
    /// steps once per frame using the frame's deltaTime.
    /// </summary>
    private IEnumerator BaloonShowAnim()
    {
        _rectTransform.transform.localScale = Vector3.zero;
        Vector3 currentScale = _rectTransform.localScale;
        float currentTick = 0f;
        while (currentTick < _showBigDuration)
        {
            _rectTransform.localScale = Vector3.Lerp(currentScale, _showBigScale, currentTick / _showBigDuration);
            
            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        currentScale = _rectTransform.localScale;
        currentTick = 0f;
        while (currentTick < _showNormalDuration)
        {
            _rectTransform.localScale = Vector3.Lerp(currentScale, Vector3.one, currentTick / _showNormalDuration);

            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }
    }

    public void StartBaloonHideAnim()
    {
        // Marked hidden before the animation finishes, so a later ShowBonusBaloon restarts the
        // pop-in.
        _isShown = false;

        StopBaloonCoroutine();

        baloonCoroutine = StartCoroutine(BaloonHideAnim());
    }
    /// <summary>
    /// Shrinks from the current scale to zero over 0.15 s, then turns off the images.
    /// </summary>
    private IEnumerator BaloonHideAnim()
    {
        Vector3 currentScale = _rectTransform.localScale;
        float currentTick = 0f;
        while (currentTick < _hideDuration)
        {
            _rectTransform.localScale = Vector3.Lerp(currentScale, Vector3.zero, currentTick / _hideDuration);

            currentTick += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        SetBaloonActive(false);
    }

    /// <summary>
    /// True only while the balloon is open, including during its pop-in, with the given layout.
    /// </summary>
    public bool IsBaloonAlreadyShown(string baloonType)
    {
        return (_isShown && _currentBaloonData != null && _currentBaloonData._baloonType == baloonType);
    }

    public void OnBaloonClicked()
    {
        CSound.instance.PlaySfx("Button-Click");
        StartBaloonHideAnim();
    }

    /// <summary>
    /// Counts idle time only while shown; the count is reset by each StartBaloonShowAnim.
    /// </summary>
    void Update()
    {
        if (_isShown)
        {
            if (_currentIdleTick >= _defaultIdleDelayHide)
            {
                StartBaloonHideAnim();
            }

            _currentIdleTick += Time.deltaTime;
        }
    }
}

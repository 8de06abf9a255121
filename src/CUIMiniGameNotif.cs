/*
 * Shows a mini game notification icon at random intervals and opens the mini game popup when it is
 * tapped. The first instance reads the interval bounds from constants. Start shows the icon at
 * once for eligible players who have never played the mini game. While the icon is hidden and the
 * player is eligible, Update advances a tick kept in CMiniGame and shows the icon once the tick
 * reaches a random duration. While the icon is shown, Update keeps registering a character talk.
 * Tapping resets the tick, hides the icon, drops the talk and pushes the MiniGame menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Description: Mini Game Notif Button UI to handle start claiming mini game reward and open minigame popup.
/// </summary>
public class CUIMiniGameNotif : MonoBehaviour
{
    public static CUIMiniGameNotif Instance = null;

    [SerializeField] private Image _miniGameNotifIcon;

    #region Variables
    /// <summary>
    /// A value of -1 means not loaded yet; the MinimumLevel property loads it once from constants,
    /// with 25 as the fallback.
    /// </summary>
    private int minimumLevel = -1;
    private int randomShowMinDurationConst;
    private int randomShowMaxDurationConst;
    private float randomShowDuration;
    private int _notifTalkingId = 112;
    private float _talkingIdleNotifDelay = 10f;
    private float _currentTalkingNotifDelay = 10f;

    public int MinimumLevel
    {
        get
        {
            bool success;

            if (minimumLevel < 0)
            {
                success = DConstant.GetIntValueOf("MINIGAME_MINIMUM_LEVEL", out minimumLevel);
                if (!success)
                    minimumLevel = 25;
            }

            return minimumLevel;
        }
    }
    #endregion

    private void Awake()
    {
        // Later instances skip setup and leave Instance pointing at the first one.
        if (Instance != null)
            return;
        else
        {
            bool success;
            success = DConstant.GetIntValueOf("MINIGAME_RANDOMSHOW_MIN_DURATION", out randomShowMinDurationConst);
            if (!success)
                randomShowMinDurationConst = 600;
            success = DConstant.GetIntValueOf("MINIGAME_RANDOMSHOW_MAX_DURATION", out randomShowMaxDurationConst);
            if (!success)
                randomShowMaxDurationConst = 600;

            Instance = this;
        }

    }

    private void RandomizeShowDuration()
    {
        // The int overload of Random.Range excludes its maximum, so the +1 makes the maximum
        // reachable. For example, bounds of 300 and 600 give whole values from 300 to 600.
        randomShowDuration = Random.Range(randomShowMinDurationConst, randomShowMaxDurationConst + 1);
    }

    private void Start()
    {
        CMiniGame.Instance.ProcessSavedData();
        CPermanentStorage.instance.SaveData();
        SetMiniGameNotifEnabled(!PlayerPrefs.HasKey("HAS_PLAY_MINIGAME") && CanShowMiniGameNotif());
        RandomizeShowDuration();

        CTalkingCharaValue talkingValue = DTalkingChara.talkingCharaTable[_notifTalkingId];
        // The talk delay comes from the talk table entry's parameter and falls back to 10 seconds
        // if that is not a number.
        var success = float.TryParse(talkingValue.parameter, out _talkingIdleNotifDelay);
        if (!success)
            _talkingIdleNotifDelay = 10f;
        _currentTalkingNotifDelay = _talkingIdleNotifDelay;
    }

    private bool CanShowMiniGameNotif()
    {
        // A player is eligible by level or by having traveled at least once.
        return CPlayer.instance.level >= MinimumLevel || CTravel.instance.GetTravelCount() > 0;
    }

    #region Event Method
    void Update()
    {
        if (!CanShowMiniGameNotif())
            return;

        if (!_miniGameNotifIcon.gameObject.activeInHierarchy)
        {
            // The tick stops advancing while tutorial mask 4118 is set or the mini game popup is
            // on top.
            if (CTutorial.instance.GetMaskValueDictionary(4118) || CUIMenu.instance.GetTopMostPopup().Equals("MiniGame"))
                return;
            if (CMiniGame.Instance.NotifTick >= randomShowDuration) //ready to random show
            {
                SetMiniGameNotifEnabled(true);
                RandomizeShowDuration();
            }

            // The tick is kept in CMiniGame rather than here, and is reset on tap.
            CMiniGame.Instance.AddDeltaTimeToNotifTick();
        }
        else
        {
            // While the icon is visible, the talk registers again every _talkingIdleNotifDelay
            // seconds.
            if (_currentTalkingNotifDelay <= 0)
            {
                CTalkingCharacter.instance.RegisterConditionTalk(_notifTalkingId);
                _currentTalkingNotifDelay = _talkingIdleNotifDelay;
            }
            _currentTalkingNotifDelay -= Time.deltaTime;
        }

    }

    /// <summary>
    /// Shows the icon when a level-up crosses the minimum, for example 24 to 25 with the default. A
    /// change that starts at or above the minimum does nothing here.
    /// </summary>
    public void CheckMiniGameNotifLevelReq(int levelBefore, int levelAfter)
    {
        var minimumLevel = MinimumLevel;
        if (levelBefore < minimumLevel && levelAfter >= minimumLevel
            && !PlayerPrefs.HasKey("HAS_PLAY_MINIGAME"))
            SetMiniGameNotifEnabled(true);
    }

    private void SetMiniGameNotifEnabled(bool value)
    {
        // Showing the icon plays a sound and restarts the talk delay, so the talk does not fire at
        // once.
        if (value)
        {
            CSound.instance.PlaySfx("Minigame-Notif");
            _currentTalkingNotifDelay = _talkingIdleNotifDelay;
        }
        _miniGameNotifIcon.gameObject.SetActive(value);
    }

    public void OnMiniGameNotifPointerDown()
    {
        _miniGameNotifIcon.color = CConst.instance.whiteDisabled;
    }

    public void OnMiniGameNotifPointerUp()
    {
        CSound.instance.PlaySfx("Button-Click");

        _miniGameNotifIcon.color = CConst.instance.whiteEnabled;

        CMiniGame.Instance.ResetNotifTick();

        ShowMiniGamePopup();
    }

    private void ShowMiniGamePopup()
    {
        CTalkingCharacter.instance.UnregisterConditionTalk(_notifTalkingId);

        SetMiniGameNotifEnabled(false);
        CUIMenu.instance.AddStack("MiniGame");
        CUIMenu.instance.ProcessingStackMenu();
    }
    #endregion
}

/*
 * Drives one bonus row inside the balloon. UpdateBonusRect takes the bonus text from CBonus and
 * hides the row when that text is empty. Otherwise it sets the icon, the text and the
 * remaining-time bar from CUIBonusNotification, and it returns 1 or 0 so the balloon can count
 * visible rows. Update then counts the remaining time down each frame. The countdown pauses during
 * the tutorial, and also while a menu popup is stacked if the bonus master data asks for that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIBonusRect : MonoBehaviour
{
    public string _bonusType;
    public Image _bonusImage;
    public Text _bonusText;
    public Image _bonusBar;
    public Animator _bonusAnimator;
    public ParticleSystem _particleSystem;
    private float _bonusDuration;
    private float _bonusTick;
    /// <summary>
    /// Set by UpdateBonusRect only when both the remaining time and the duration are above zero.
    /// This keeps the fill division in Update off a zero duration.
    /// </summary>
    private bool _isBonusTicking = false;

    public bool IsBonusTicking
    {
        get { return _isBonusTicking; }
    }

    public void SetActiveBonusRect(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>
    /// return value:
    /// 1 = visible, 0 = invisible
    /// </summary>
    public int UpdateBonusRect(string bonusType, bool isHiglight = false)
    {
        _bonusType = bonusType;

        string bonusText = CBonus.instance.GetTotalBonusTextByBonusType(bonusType);
        if (bonusText.Equals(string.Empty))
        {
            SetActiveBonusRect(false);
            return 0;
        }

        SetActiveBonusRect(true);

        // A highlight plays the row animation. A row that is not highlighted has its particle
        // emission turned off.
        if (isHiglight)
        {
            _bonusAnimator.Play("BonusInfo-Anim");
        }
        else
        {
            DisableParticleSystem();
        }

        CSpriteRespository currentSpriteIconRepo = CUIBonusBaloon.instance.SpriteIconRepoWithBonusType(bonusType);
        if (currentSpriteIconRepo != null)
        {
            currentSpriteIconRepo.ApplySpriteRepository(ref _bonusImage);
        }

        _bonusText.text = bonusText;
        CUIBonusNotification.instance.GetBonusTickByBonusType(bonusType, out _bonusTick, out _bonusDuration);
        if(_bonusTick > 0f && _bonusDuration > 0f)
        {
            // The bar shows the fraction of time left: 30 s left out of 60 s gives a fill of 0.5.
            _bonusBar.fillAmount = _bonusTick / _bonusDuration;
            _isBonusTicking = true;
        }
        else
        {
            _bonusBar.fillAmount = 0f;
            _isBonusTicking = false;
        }

        return 1;
    }

    /// <summary>
    /// Emission is turned on and then switched off by a coroutine 2 seconds later.
    /// </summary>
    public void EnableParticleSystem()
    {
        var emission = _particleSystem.emission;
        emission.enabled = true;

        StartCoroutine(DelayDisableParticleSystem(2f));
    }

    private IEnumerator DelayDisableParticleSystem(float delay)
    {
        yield return new WaitForSeconds(delay);

        DisableParticleSystem();
    }

    public void DisableParticleSystem()
    {
        var emission = _particleSystem.emission;
        emission.enabled = false;
    }
    void Update()
    {
        if (_isBonusTicking)
        {
            if (CTutorial.instance.IsShowing()) return;

            // The bonus type must be a key in DBonusMaster.bonusMasterTable, because it is looked
            // up whenever a popup is open.
            bool isPopupOnStack = CUIMenu.instance.GetStackCount() > 0;
            if (isPopupOnStack)
            {
                CBonusMasterValue bonusMasterData = DBonusMaster.bonusMasterTable[_bonusType];
                if (bonusMasterData.isPauseWhenPopup)
                    return;
            }
            
            _bonusTick -= Time.deltaTime;
            // Clamps at zero, empties the bar and stops the countdown, which lets the balloon's
            // refresh treat this row as finished.
            if (_bonusTick < 0)
            {
                _bonusTick = 0f;
                _bonusBar.fillAmount = _bonusTick / _bonusDuration;
                _isBonusTicking = false;
            }
            else
            {
                _bonusBar.fillAmount = _bonusTick / _bonusDuration;
            }
        }
    }
}

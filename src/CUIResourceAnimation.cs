/*
 * Shows a pending bonus as a short text animation, then applies that bonus to the game totals and
 * hands control back to the CBonus queue. InitAnimation must run before AnimationFinish, because
 * AnimationFinish reads the data that InitAnimation stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIResourceAnimation : MonoBehaviour {
    private CBonusPendingData bonusPendingData;
    
    public Text textObj;
    
    /// <summary>
    /// Types other than the three handled leave the text as it was, but the object is still
    /// activated.
    /// </summary>
    public void InitAnimation(CBonusPendingData data) {
        bonusPendingData = data;
        
        if(bonusPendingData.type == "lp+") {
            textObj.text = string.Format("+{0}", CConverter.ToFormatString(bonusPendingData.value, 2, false));
        }
        else if(bonusPendingData.type == "lp-") {
			textObj.text = string.Format("-{0}", CConverter.ToFormatString(bonusPendingData.value, 2, true));
        }
        else if(bonusPendingData.type == "gem+") {
            textObj.text = string.Format("+{0}", CConverter.ToFormatString(bonusPendingData.value, 2, false));
        }
        
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Ends the shown bonus. It applies the bonus by type, hides this object, removes the bonus
    /// from the pending queue and sets the flag that lets the next one start. Unknown types skip
    /// only the apply step.
    /// </summary>
    public void AnimationFinish() {
        if(bonusPendingData.type == "lp+") {
            CGame.instance.lovePoint += bonusPendingData.value;
            CUITop.instance.StartUpdateLovePoint();
            CAchievement.instance.UpdateAchievement("Ach02", bonusPendingData.value);
            CStatistic.instance.AddStatisticData("stat019", bonusPendingData.value);
            CStatistic.instance.AddStatisticData("stat022", bonusPendingData.value);
        }
        else if(bonusPendingData.type == "lp-") {
            // The value is added exactly as for lp+, so the total drops only when the value is
            // negative. The result is then floored at zero.
            CGame.instance.lovePoint += bonusPendingData.value;
            
            if(CGame.instance.lovePoint < 0) {
                CGame.instance.lovePoint = 0;
            }
            
            CUITop.instance.StartUpdateLovePoint();
        }
        else if(bonusPendingData.type == "gem+") {
            // The value is cast to int before it is passed to the gem update.
            CGame.instance.UpdateGemValue((int)bonusPendingData.value);
        }
        
        gameObject.SetActive(false);
        
        CBonus.instance.DequeuePendingBonus();
        CBonus.instance.startNextAnimation = true;
    }
}

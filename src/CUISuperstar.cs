/*
 * Drives a progress bar and a star icon for the current superstar level, and plays a level-up
 * animation with a short particle burst.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CUISuperstar : MonoBehaviour {
    private float maxBarWidth = 140f;
    private float barHeight;
    
    public RectTransform barRectTransform;
    public RectTransform starRectTransform;
    public Image starImage;
    public Animation starLevelUpAnimation;
    public Animator barAnimator;
    
    public ParticleSystem particleSystem;
    
    void Awake() {
        // The height is read once here so that later width changes keep it.
        barHeight = barRectTransform.sizeDelta.y;
    }
    
    public void UpdateAnimatorState(string parameter, object value) {
        // Only isDecreasing is forwarded to the animator, and its value must be a boxed bool or
        // the cast throws.
        if(parameter == "isDecreasing") {
            barAnimator.SetBool(parameter, (bool)value);
        }
    }
    
    public void UpdateBarInfo(int currSuperstarLevel, float tapCount) {
        starImage.enabled = currSuperstarLevel > 0;
        
        // The goal is the next level's tap count, capped at the top level. For example, level 2
        // with 50 taps against a goal of 100 gives a width of 140 * 0.5 = 70. Negative taps give
        // zero width.
        int keyLevel = Mathf.Min(currSuperstarLevel + 1, DSuperstar.maxSuperstarLevel);
        CSuperstarValue superstarValue = DSuperstar.superstarTable[new CSuperstarKey(keyLevel)];

		float clampTapCount = tapCount < 0f ? 0f : tapCount;
		float barWidth = maxBarWidth * (clampTapCount / superstarValue.tapCount);
		
		barRectTransform.sizeDelta = new Vector2(barWidth, barHeight);
	}
	
	public void PlayLevelUpAnimation() {
	    starLevelUpAnimation.Play();
	    
	    StartCoroutine(PlayParticleEffectFunction());
	}
	
	private IEnumerator PlayParticleEffectFunction() {
	    particleSystem.Play();
	    
	    // Particles emit for one second, then stop.
	    yield return new WaitForSeconds(1f);
	    
	    particleSystem.Stop();
	}
}

/*
 * Shows a "+value" love text that drifts to an offset point with ease-out and then parks itself at
 * 999 on every axis.
 */
using UnityEngine;
using UnityEngine.UI;


internal class CNormalLoveText : CLoveText 
{
	public override void SetText(string value)
	{
		// For example, "15" is shown as "+15".
		textComponent.text = "+" + value;
	}

	public override void ResetAnimation()
	{
		// Restores full alpha on both the text and its outline and stops earlier tweens, so a
		// reused text starts fully visible.
		this.textComponent.color = new Color(this.textComponent.color.r, this.textComponent.color.g, this.textComponent.color.b, 1.0f);
		this.outlineComponent.effectColor = new Color(this.outlineComponent.effectColor.r, this.outlineComponent.effectColor.g, this.outlineComponent.effectColor.b, 1.0f);
		LeanTween.cancel(this.gameObject);
	}	

	public override void StartAnimation(Vector3 pathDelay)
	{
		this.ResetAnimation();				

		// Uses the same offset rule as the sprite: local position divided by 100, plus pathDelay,
		// with z forced to 0.
		Vector3 pathDelaytarget = (this.transform.localPosition / 100.0f) + pathDelay;
		pathDelaytarget.z = 0;

		LeanTween.move(this.gameObject, pathDelaytarget, delayTime).setEase(LeanTweenType.easeOutQuint).setOnComplete(DelayComplete);
	}


	void DelayComplete()
	{		
		this.transform.localPosition = Vector3.one * 999.0f;
	}	
}

/*
 * Runs the tween for a viewer love sprite. It ignores pathDelay, follows the target path over
 * CLovePooler.viewerTargetDuration2 and parks itself at 999 on every axis on arrival.
 */
using UnityEngine;
using UnityEngine.UI;


internal class CViewerLoveSprite : CLoveSprite 
{	
	public override void ResetAnimation()
	{
		loveImage.color = new Color(loveImage.color.r, loveImage.color.g, loveImage.color.b, 1.0f);
		LeanTween.cancel(this.gameObject);
	}	

	public override void StartAnimation(Vector3 pathDelay, Vector3[] pathToTarget)
	{
		this.ResetAnimation();

		LeanTween.move(this.gameObject, pathToTarget, CLovePooler.viewerTargetDuration2).setOnComplete(AnimationComplete);
		// The color tween runs over delayTime, separately from the move's duration.
		LeanTween.color(this.rectTransform, Color.white, delayTime);
	}	

	/// <summary>
	/// Unlike the normal sprite, this sprite does not call StartUpdateLovePoint when it arrives.
	/// </summary>
	void AnimationComplete()
	{
		this.transform.localPosition = Vector3.one * 999.0f;
	}
}

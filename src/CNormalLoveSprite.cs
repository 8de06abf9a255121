/*
 * Runs the tween for a normal love sprite. First it drifts to an offset point while it fades in.
 * Then it follows a path to its target and, on arrival, tells the top UI to update love points and
 * parks itself at 999 on every axis.
 */
using UnityEngine;
using UnityEngine.UI;


internal class CNormalLoveSprite : CLoveSprite 
{
	public override void ResetAnimation()
	{
		// Lowers alpha to 0.3 and cancels running tweens, so the color tween in StartAnimation
		// fades the sprite back to full white.
		loveImage.color = new Color(loveImage.color.r, loveImage.color.g, loveImage.color.b, 0.3f);
		LeanTween.cancel(this.gameObject);
	}	

	public override void StartAnimation(Vector3 pathDelay, Vector3[] pathToTarget)
	{
		this.ResetAnimation();
		// Stored because DelayComplete runs later as a tween callback and needs the path.
		this.pathToTarget = pathToTarget;

		// For example, localPosition (200,100,5) with pathDelay (0,1,0) gives (2,1,0)+(0,1,0) =
		// (2,2,0). The z value is then forced to 0.
		Vector3 pathDelaytarget = (this.transform.localPosition / 100.0f) + pathDelay;
		pathDelaytarget.z = 0;

		LeanTween.move(this.gameObject, pathDelaytarget, delayTime).setEase(LeanTweenType.easeOutQuint).setOnComplete(DelayComplete);	
		LeanTween.color(this.rectTransform, Color.white, delayTime);
	}

	void DelayComplete()
	{
		// The travel rate along the path comes from CConst.instance.normalLoveSpeed through
		// setSpeed.
		LeanTween.move(this.gameObject, this.pathToTarget, 1.0f).setSpeed(CConst.instance.normalLoveSpeed).setOnComplete(AnimationComplete);	
	}	

	void AnimationComplete()
	{
		CUITop.instance.StartUpdateLovePoint();
		this.transform.localPosition = Vector3.one * 999.0f;
	}
}

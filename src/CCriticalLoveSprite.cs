/*
 * Animates one critical-hit heart in three stages. StartAnimation pops it from its spawn point to
 * a nearby offset while it grows, fades to full white and rocks side to side. DelayComplete then
 * sends it along the stored curve, and AnimationComplete parks it so the pool can reuse it.
 */
using UnityEngine;

internal class CCriticalLoveSprite : CLoveSprite
{
    public float scaleAdd;
    public float shakeRotation;
    private float dAngle = -1f;

    public override void ResetAnimation()
    {
        // Starts at 30% alpha and normal scale, and cancels running tweens so a reused sprite
        // drops its old motion.
        Color color = new Color(loveImage.color.r, loveImage.color.g, loveImage.color.b, 0.3f);
        loveImage.color = color;
        gameObject.transform.localScale = Vector3.one;
        LeanTween.cancel(gameObject);
    }

    public override void StartAnimation(Vector3 pathDelay, Vector3[] pathToTarget)
    {
        ResetAnimation();

        this.pathToTarget = pathToTarget;

        // The pooler set anchoredPosition to the world point times 100, so dividing by 100 returns
        // world units; e.g. spawn (1, 2) with offset (0, 0.75) gives a target of (1, 2.75).
        Vector3 pathDelayTarget = transform.localPosition/100f + pathDelay;
        pathDelayTarget.z = 0f;

        LeanTween.move(gameObject, pathDelayTarget, delayTime).
            setOnUpdate(DelayUpdate).
            setEase(LeanTweenType.easeOutQuint).
            setOnComplete(DelayComplete);

        LeanTween.scale(rectTransform, Vector3.one * (1f + scaleAdd), delayTime).
            setEase(LeanTweenType.easeOutElastic);

        LeanTween.color(rectTransform, Color.white, delayTime);
    }

    private void DelayUpdate(float value, object obj)
    {
        transform.Rotate(Vector3.forward, dAngle);

        // Euler z lies in 0–360, so a tilt of -1 degree reads 359; folding values from 270 upward
        // gives the size of the tilt on either side, and the step direction flips once it reaches
        // shakeRotation.
        float shakeRotate = transform.rotation.eulerAngles.z;
        if (shakeRotate >= 270f)
        {
            shakeRotate = 360f - shakeRotate;
        }

        if (shakeRotate >= shakeRotation)
        {
            dAngle *= -1f;
        }
    }

    private void DelayComplete()
    {
        // setSpeed makes travel time follow path length, so the 1-second duration given here does
        // not set the pace.
        LeanTween.move(gameObject, pathToTarget, 1f).
            setSpeed(CConst.instance.criticalLoveSpeed).
            setOnComplete(AnimationComplete);

        LeanTween.scale(gameObject, Vector3.one, delayTime).
            setEase(LeanTweenType.easeOutElastic);

        transform.localRotation = Quaternion.identity;
    }

    private void AnimationComplete()
    {
        CUITop.instance.StartUpdateLovePoint();
        // Parking at 999 marks the sprite as free, because the pooler reuses entries whose local x
        // is at least 900.
        transform.localPosition = Vector3.one*999f;
    }
}

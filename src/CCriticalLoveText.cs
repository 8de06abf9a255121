/*
 * Shows a critical hit's "+value" label and restores its text and outline to full opacity. It then
 * drifts the label by the same offset as its paired sprite and parks it at 999 once that move
 * ends.
 */
using UnityEngine;

internal class CCriticalLoveText : CLoveText
{
    public override void SetText(string value)
    {
        textComponent.text = "+" + value;
    }

    public override void ResetAnimation()
    {
        Color color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, 1f);
        textComponent.color = color;
        color = new Color(outlineComponent.effectColor.r, outlineComponent.effectColor.g, outlineComponent.effectColor.b, 1f);
        outlineComponent.effectColor = color;
        LeanTween.cancel(gameObject);
    }

    public override void StartAnimation(Vector3 pathDelay)
    {
        ResetAnimation();
        // The anchored position is the world point times 100 plus a rightward shift, so dividing
        // by 100 returns world units before the shared offset is added.
        Vector3 pathDelayTarget = transform.localPosition/100f + pathDelay;
        pathDelayTarget.z = 0f;
        LeanTween.move(gameObject, pathDelayTarget, delayTime).
            setEase(LeanTweenType.easeOutQuint).
            setOnComplete(DelayComplete);
    }

    private void DelayComplete()
    {
        transform.localPosition = Vector3.one * 999f;
    }
}

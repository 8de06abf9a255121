/*
 * Plays a one-shot flash on an image. Over duration seconds it grows from half to one and a half
 * times its size while its alpha falls from 1 toward 0, then the image is hidden. StartEffect
 * stops a running flash before starting a new one, so only one coroutine drives the image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CLightEffect : MonoBehaviour
{
	public Image lightImage;
	public float duration = 0.5f;

	private Vector3 startScale = Vector3.one * 0.5f;
	private Vector3 endScale = Vector3.one * 1.5f;
	private Coroutine effectCoroutine;

	public void StartEffect()
	{
		if (effectCoroutine != null)
		{
			StopCoroutine(effectCoroutine);
		}
		effectCoroutine = StartCoroutine(LightEffect());
	}

	private IEnumerator LightEffect()
	{
		lightImage.enabled = true;
		Color color = lightImage.color;
		float tick = 0f;
		while (tick < duration)
		{
			lightImage.transform.localScale = Vector3.Lerp(startScale, endScale, tick / duration);
			color.a = 1f - tick / duration;
			lightImage.color = color;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		lightImage.enabled = false;
		effectCoroutine = null;
	}
}

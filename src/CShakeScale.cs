/*
 * Pulses the scale in bursts. Over shakeDuration seconds one sine cycle takes it up to 1 +
 * scaleAmount and down to 1 - scaleAmount times the scale captured in Awake, for example 1.15 and
 * 0.85. It then rests at that scale for shakeInterval seconds.
 */
using UnityEngine;

public class CShakeScale : MonoBehaviour
{
	public float scaleAmount = 0.15f;
	public float shakeDuration = 0.4f;
	public float shakeInterval = 1f;

	private Vector3 initialScale;
	private float tick;

	void Awake()
	{
		initialScale = transform.localScale;
	}

	void OnEnable()
	{
		tick = 0f;
	}

	void Update()
	{
		tick += Time.deltaTime;
		if (tick < shakeDuration)
		{
			transform.localScale = initialScale * (1f + scaleAmount * Mathf.Sin(tick / shakeDuration * Mathf.PI * 2f));
		}
		else
		{
			transform.localScale = initialScale;
			if (tick >= shakeDuration + shakeInterval)
				tick = 0f;
		}
	}

	void OnDisable()
	{
		transform.localScale = initialScale;
	}
}

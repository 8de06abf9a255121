/*
 * Wobbles the object around its z axis in bursts. For shakeDuration seconds the angle follows two
 * full sine waves of size angle, and then it rests level for shakeInterval seconds. Enabling
 * reports true to desiredMethod, and disabling reports false.
 */
using UnityEngine;

public class CShakeRotate : MonoBehaviour
{
	public float angle = 10f;
	public float shakeDuration = 0.4f;
	public float shakeInterval = 1f;
	public System.Action<bool> desiredMethod;

	private float tick;

	void OnEnable()
	{
		tick = 0f;
		if (desiredMethod != null)
			desiredMethod(true);
	}

	void Update()
	{
		tick += Time.deltaTime;
		if (tick < shakeDuration)
		{
			transform.localRotation = Quaternion.Euler(0f, 0f, angle * Mathf.Sin(tick / shakeDuration * Mathf.PI * 4f));
		}
		else
		{
			transform.localRotation = Quaternion.identity;
			if (tick >= shakeDuration + shakeInterval)
				tick = 0f;
		}
	}

	void OnDisable()
	{
		transform.localRotation = Quaternion.identity;
		if (desiredMethod != null)
			desiredMethod(false);
	}
}

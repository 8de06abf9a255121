/*
 * Spawns a burst of square images under this object, each of which flies out in a random
 * direction, spins and fades out before it is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CSquareEffectGenerator : MonoBehaviour
{
	public GameObject squarePrefab;
	public float distance = 120f;
	public float duration = 0.6f;

	public void MakeSquareEffect(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			// Each square gets its own coroutine, so a count of 3 gives three squares that move on
			// their own; a count of zero or less spawns nothing.
			GameObject square = Instantiate(squarePrefab, Vector3.zero, Quaternion.identity);
			square.transform.SetParent(transform, false);
			StartCoroutine(SquareEffect(square.GetComponent<RectTransform>(), square.GetComponent<Image>()));
		}
	}

	private IEnumerator SquareEffect(RectTransform square, Image image)
	{
		float direction = Random.Range(0f, Mathf.PI * 2f);
		Vector2 target = new Vector2(Mathf.Cos(direction), Mathf.Sin(direction)) * distance;
		float rotation = Random.Range(-180f, 180f);
		Color color = image.color;
		float tick = 0f;
		while (tick < duration)
		{
			// t runs from 0 toward 1; at 0.3 s of a 0.6 s duration the square is halfway (60
			// units), turned by half its rotation, at alpha 0.5.
			float t = tick / duration;
			square.anchoredPosition = target * t;
			square.localRotation = Quaternion.Euler(0f, 0f, rotation * t);
			color.a = 1f - t;
			image.color = color;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		// The last frame has t below 1, so the square is destroyed just short of its full target
		// and fade.
		Destroy(square.gameObject);
	}
}

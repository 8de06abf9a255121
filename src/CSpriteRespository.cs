/*
 * A named sprite entry that assigns its sprite to a given image.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CSpriteRespository
{
	public string name;
	public Sprite sprite;

	public void ApplySpriteRepository(ref Image image)
	{
		image.sprite = sprite;
	}
}

/*
 * Controls a three-image arrow circle. The arrow and frame sprites can be set, and a null sprite
 * disables that image. The outer frame can be tinted. Setting HIDDEN clears both sprites; other
 * states are only recorded for State to report.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMTBArrowCircle : MonoBehaviour
{
	[SerializeField]
	private Image _arrowImage;
	[SerializeField]
	private Image _frameImage;
	[SerializeField]
	private Image _outerFrameImage;

	private ArrowCircleStateEnum _state = ArrowCircleStateEnum.NONE;

	public ArrowCircleStateEnum State
	{
		get
		{
			return _state;
		}
	}

	public void UpdateArrowSprite(Sprite sprite)
	{
		_arrowImage.sprite = sprite;
		_arrowImage.enabled = sprite != null;
	}

	public void UpdateFrameSprite(Sprite sprite)
	{
		_frameImage.sprite = sprite;
		_frameImage.enabled = sprite != null;
	}

	public void UpdateOuterFrameColor(Color color)
	{
		_outerFrameImage.color = color;
	}

	public void UpdateState(ArrowCircleStateEnum state)
	{
		if(state == ArrowCircleStateEnum.HIDDEN)
		{
			UpdateArrowSprite(null);
			UpdateFrameSprite(null);
		}
		_state = state;
	}
}

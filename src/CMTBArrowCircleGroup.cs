/*
 * Shows a row of arrow circles for a direction-input game. SetActive clears every circle and tints
 * the first arrowCount outer frames as active. ShowArrow and ShowArrowWithResult then fill circles
 * left to right, using _shownArrowCount as a cursor. Directions are the string keys "2", "8", "4"
 * and "6", mapped to the up, bottom, left and right sprites. HideArrowGroupWithDelay hides the
 * shown circles one by one, then resets the cursor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMTBArrowCircleGroup : MonoBehaviour
{
	[SerializeField]
	private Sprite _trueFrameSprite;
	[SerializeField]
	private Sprite _falseFrameSprite;
	[SerializeField]
	private Sprite _upArrowSprite;
	[SerializeField]
	private Sprite _bottomArrowSprite;
	[SerializeField]
	private Sprite _leftArrowSprite;
	[SerializeField]
	private Sprite _rightArrowSprite;
	[SerializeField]
	private Color _circleActiveColor;
	[SerializeField]
	private Color _circleInactiveColor;

	[SerializeField]
	private CMTBArrowCircle[] _arrowCircles;

	/// <summary>
	/// Cached in Awake from the inspector array, so changes to _arrowCircles after Awake are not
	/// picked up.
	/// </summary>
	private int _arrowCount;
	/// <summary>
	/// Index of the next circle to fill; reset by SetActive and after the hide animation.
	/// </summary>
	private int _shownArrowCount;

	private Dictionary<bool, Sprite> _resultToSpriteMap = new Dictionary<bool, Sprite>();
	private Dictionary<string, Sprite> _directionToSpriteMap = new Dictionary<string, Sprite>();

	/// <summary>
	/// Both maps are filled here with Add, so the lookups in ShowArrow depend on Awake having run
	/// first.
	/// </summary>
	private void Awake()
	{
		_arrowCount = _arrowCircles.Length;
		_resultToSpriteMap.Add(false, _falseFrameSprite);
		_resultToSpriteMap.Add(true, _trueFrameSprite);
		_directionToSpriteMap.Add("2", _upArrowSprite);
		_directionToSpriteMap.Add("8", _bottomArrowSprite);
		_directionToSpriteMap.Add("4", _leftArrowSprite);
		_directionToSpriteMap.Add("6", _rightArrowSprite);
	}

	public void SetInactive()
	{
		for(int i = 0; i < _arrowCount; i++)
		{
			_arrowCircles[i].UpdateArrowSprite(null);
			_arrowCircles[i].UpdateFrameSprite(null);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Circles at index arrowCount and above get the inactive color but can still be filled by
	/// ShowArrow, because the cursor is bounded by _arrowCount and not by arrowCount.
	/// </summary>
	public void SetActive(int arrowCount)
	{
		gameObject.SetActive(true);
		_shownArrowCount = 0;
		for(int i = 0; i < _arrowCount; i++)
		{
			_arrowCircles[i].UpdateArrowSprite(null);
			_arrowCircles[i].UpdateFrameSprite(null);
			_arrowCircles[i].UpdateOuterFrameColor(i < arrowCount ? _circleActiveColor : _circleInactiveColor);
		}
	}

	public void HideArrowGroupWithDelay(float delayPerArrow, System.Action hideCallback = null)
	{
		StartCoroutine(HideArrowGroupPerDelayAnimation(delayPerArrow, hideCallback));
	}

	/// <summary>
	/// Only circles whose state is not NONE are hidden, and each one waits delayPerArrow after it.
	/// With 3 shown circles and 0.2 seconds, the callback fires after about 0.6 seconds.
	/// </summary>
	private IEnumerator HideArrowGroupPerDelayAnimation(float delayPerArrow, System.Action hideCallback)
	{
		WaitForSeconds wfs = new WaitForSeconds(delayPerArrow);
		for(int i = 0; i < _arrowCount; i++)
		{
			if(_arrowCircles[i].State != ArrowCircleStateEnum.NONE)
			{
				_arrowCircles[i].UpdateState(ArrowCircleStateEnum.HIDDEN);
				yield return wfs;
			}
		}
		_shownArrowCount = 0;
		if(hideCallback != null)
		{
			hideCallback();
		}
	}

	/// <summary>
	/// Once every circle is filled, further calls do nothing. A direction that is not one of the
	/// four keys throws KeyNotFoundException from the dictionary lookup.
	/// </summary>
	public void ShowArrow(string direction)
	{
		if(_shownArrowCount < _arrowCount)
		{
			// Clears any result frame left from an earlier round, so the circle shows only the
			// arrow.
			_arrowCircles[_shownArrowCount].UpdateFrameSprite(null);
			_arrowCircles[_shownArrowCount].UpdateArrowSprite(_directionToSpriteMap[direction]);

			_arrowCircles[_shownArrowCount].UpdateState(ArrowCircleStateEnum.SHOW);

			_shownArrowCount++;
		}
	}

	public void ShowArrowWithResult(string direction, bool result)
	{
		if(_shownArrowCount < _arrowCount)
		{
			// The frame sprite comes from the result map, so true gets the true frame, and the
			// state chosen below matches it.
			_arrowCircles[_shownArrowCount].UpdateArrowSprite(_directionToSpriteMap[direction]);
			_arrowCircles[_shownArrowCount].UpdateFrameSprite(_resultToSpriteMap[result]);

			if(result)
			{
				_arrowCircles[_shownArrowCount].UpdateState(ArrowCircleStateEnum.SHOW_TRUE);
			}
			else
			{
				_arrowCircles[_shownArrowCount].UpdateState(ArrowCircleStateEnum.SHOW_FALSE);
			}

			_shownArrowCount++;
		}
	}
}

/*
 * Animates the dancer sprite. While idle, Update cycles the idle frames every 0.5 seconds. DoPose
 * swaps in a sprite for a direction key, chosen from that direction's variants, and switches to
 * the dancing state. SetToIdle returns to the first idle frame and clears the remembered pose.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMTBDancer : MonoBehaviour
{
	[SerializeField]
	private Sprite[] _idleSprites;
	private int _idleSpriteCount;
	private int _idleSpriteIndex;
	private float _idleAnimTick = 0;
	private const float IDLE_PER_SPRITE_DURATION = 0.5f;
	[SerializeField]
	private Sprite[] _upSprites;
	[SerializeField]
	private Sprite[] _downSprites;
	[SerializeField]
	private Sprite[] _leftSprites;
	[SerializeField]
	private Sprite[] _rightSprites;
	
	[SerializeField]
	private SpriteRenderer _spriteRenderer;

	private DancerStateEnum _dancerState;
	private Dictionary<string,Sprite[]> _poseToSpriteMap = new Dictionary<string, Sprite[]>();

	private string _lastPoseType = string.Empty;
	/// <summary>
	/// Together with _lastPoseType, this remembers the previous pose so that a random pick can
	/// avoid repeating it.
	/// </summary>
	private int _lastPoseVariant = -1;

	public DancerStateEnum DancerState
	{
		get
		{
			return _dancerState;
		}
	}

	private void Awake()
	{
		_idleSpriteCount = _idleSprites.Length;

		_poseToSpriteMap.Add("2", _upSprites);
		_poseToSpriteMap.Add("4", _leftSprites);
		_poseToSpriteMap.Add("6", _rightSprites);
		_poseToSpriteMap.Add("8", _downSprites);
	}

	private void OnEnable()
	{
		// Shows the first idle frame on enable but leaves _dancerState and _idleSpriteIndex as
		// they were.
		_spriteRenderer.sprite = _idleSprites[0];	
	}

	public void SetToIdle()
	{
		_idleSpriteIndex = 0;
		_spriteRenderer.sprite = _idleSprites[_idleSpriteIndex];
		_dancerState = DancerStateEnum.IDLE;
		// Clearing the last pose type lets the next random pose match the previous variant again.
		_lastPoseType = string.Empty;
	}

	/// <summary>
	/// A negative poseVariant asks for a random variant. The method returns the variant that was
	/// actually used, as a string, so the caller can replay it.
	/// </summary>
	public string DoPose(string poseType, int poseVariant = -1)
	{
		if(poseVariant < 0)
		{
			// Random.Range with int arguments excludes the upper bound, so the pick lies in
			// 0..Length-1.
			poseVariant = Random.Range(0, _poseToSpriteMap[poseType].Length);
			if(_lastPoseType.Equals(poseType) && poseVariant == _lastPoseVariant)
			{
				// Repeats are avoided by stepping to the next variant. With 3 variants and a last
				// pick of 2, a roll of 2 becomes (2+1)%3 = 0. With only one variant the repeat
				// stays.
				poseVariant = (poseVariant + 1) % _poseToSpriteMap[poseType].Length;
			}
		}
		_spriteRenderer.sprite = _poseToSpriteMap[poseType][poseVariant];
		_lastPoseType = poseType;
		_lastPoseVariant = poseVariant;
		_dancerState = DancerStateEnum.DANCING;
		return poseVariant.ToString();
	}

	private void Update()
	{
		if(_dancerState == DancerStateEnum.IDLE)
		{
			// The tick is checked before it is advanced, so the frame changes on the first Update
			// after 0.5 seconds have built up.
			if(_idleAnimTick >= IDLE_PER_SPRITE_DURATION)
			{
				_idleSpriteIndex = (_idleSpriteIndex + 1) % _idleSpriteCount;
				_spriteRenderer.sprite = _idleSprites[_idleSpriteIndex];
				_idleAnimTick = 0;
			}
			_idleAnimTick += Time.deltaTime;
		}
	}
}

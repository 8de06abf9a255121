/*
 * Base mini-game component holding an ID and points that CMiniGame saves when a game ends; its
 * load and unload hooks are empty here.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBaseMiniGame : MonoBehaviour
{
	protected int _miniGameID;
	protected float _points;
	protected List<int> _miniGameRewards = new List<int>();

	public int MiniGameID
	{
		get
		{
			return _miniGameID;
		}
	}

	public float Points
	{
		get
		{
			return _points;
		}
	}

	public virtual void LoadMiniGameData()
	{
		
	}

	public virtual void UnloadMiniGameData()
	{
		
	}
}

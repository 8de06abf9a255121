/*
 * Serializable record of a mini game's id, points and integer reward list.
 */
using System.Collections.Generic;

[System.Serializable]
public class CMiniGameSavedData
{
	public int MiniGameID;
	public float Points;
	public List<int> Rewards;
}

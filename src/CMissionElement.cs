/*
 * Serializable mission record whose currentTarget counts down toward completion; IsMissionDone
 * reports the mission done at 0 or below. A new element starts with an empty id, unmarked, with a
 * MinValue generation time.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

[Serializable]
public class CMissionElement
{
	public string missionId;
	public string message;
	public string checkValue;
	public int difficulty;
	public int currentTarget;
	public int target;
	public int rewardType;
	public int rewardValue;
	public bool isMarked;
	public DateTime generateTime;

	public CMissionElement()
	{
		missionId = string.Empty;
		isMarked = false;
		generateTime = DateTime.MinValue;
	}

	public bool IsMissionDone()
	{
		return currentTarget <= 0;
	}
}

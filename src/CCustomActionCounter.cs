/*
 * Tracks an action count and a reward count, each with its last update time, and converts them to
 * and from a pipe-separated string of four fields: for each pair, the seconds since
 * DateTime.MinValue and then the count. StringToActionCounter reads the fields by position and
 * expects all four.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CCustomActionCounter {
	public DateTime lastUpdate;
	public int counter;

	public DateTime rewardLastUpdate;
	public int rewardCounter;

	public CCustomActionCounter(){
		lastUpdate = DateTime.Now;
		counter = 0;
		rewardLastUpdate = DateTime.Now;
		rewardCounter = 0;
	}

	public string ActionCounterToString(){
		return string.Format("{0}|{1}|{2}|{3}",(lastUpdate - DateTime.MinValue).TotalSeconds,counter.ToString(),(rewardLastUpdate-DateTime.MinValue).TotalSeconds,rewardCounter.ToString());
	}

	public static CCustomActionCounter StringToActionCounter(string counterString){
		CCustomActionCounter newActionCounter = new CCustomActionCounter();
		var splitString = counterString.Split('|');
		newActionCounter.lastUpdate = DateTime.MinValue.AddSeconds(System.Convert.ToDouble(splitString[0]));
		newActionCounter.counter = System.Convert.ToInt32(splitString[1]);
		newActionCounter.rewardLastUpdate = DateTime.MinValue.AddSeconds(System.Convert.ToDouble(splitString[2]));
		newActionCounter.rewardCounter = System.Convert.ToInt32(splitString[3]);
		return newActionCounter;
	}
}

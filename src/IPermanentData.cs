/*
 * Contract for data that is saved locally and also into a string dictionary for cloud saves.
 */
using System.Collections.Generic;

public interface IPermanentData
{
	void InitData();
	void SaveData();
	void LoadData();
	void SaveCloudData(ref Dictionary<string, string> data);
	void LoadCloudData(Dictionary<string, string> data);
}

using UnityEngine;
using System.IO;

public class DData : MonoBehaviour
{
	public static DData instance;

	void Awake()
	{
		instance = this;
	}

	public void LoadData()
	{
		DConstant.LoadData();
		DLocalization.LoadDataAllOnly();
	}

	// Master data ships as plain text in Resources/Data (no cipher is known, so none is applied).
	public static string DecryptData(string name)
	{
		TextAsset asset = Resources.Load<TextAsset>("Data/" + name);
		return asset == null ? string.Empty : asset.text;
	}
}

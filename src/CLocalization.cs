/*
 * Persistent singleton that holds the active language code and a set of content-group ids, each
 * with a localized flag, and answers text lookups from DLocalization.localizationTable. Awake
 * loads the group ids from the decrypted LocalizationGroup data. It then picks the language: a
 * saved ACTIVE_LANGUAGE of "en" or "id", otherwise "id" on an Indonesian system and "en" on any
 * other.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CLocalization : MonoBehaviour
{
	public static CLocalization instance = null;
	public enum InstanceID { JOB_OFFER_POPUP = 326000 }
	
	public string activeLanguage;
	public Dictionary<int, bool> contentGroups = new Dictionary<int, bool>();
	
	void Awake()
	{
		// Only the first instance registers and survives scene loads; a later copy's Awake leaves
		// the singleton untouched.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			
			LoadContentGroup();
			LoadActiveLanguage();
		}
	}
	
	void LoadContentGroup()
	{
		string res = DData.DecryptData("LocalizationGroup");
		
		// Splitting on CR and LF separately leaves an empty entry between each CRLF pair, and
		// these are skipped below. Every other line must parse as an int, and a repeated id makes
		// Add throw.
		string[] contentGroupArr = res.Split(new[] { '\r', '\n' });
		for (int i=0; i<contentGroupArr.Length; i++)
		{
			if (contentGroupArr[i].Length == 0) continue;
			
			contentGroups.Add(Convert.ToInt32(contentGroupArr[i]), false);
		}
	}
	
	private void LoadActiveLanguage()
	{
		if (PlayerPrefs.HasKey("ACTIVE_LANGUAGE"))
		{
			activeLanguage = PlayerPrefs.GetString("ACTIVE_LANGUAGE");
			// A stored code other than the two supported ones is replaced, and the replacement is
			// not written back to PlayerPrefs.
			if (!activeLanguage.Equals("en") && !activeLanguage.Equals("id"))
			{
				ResetActiveLanguage();
			}
		}
		else
		{
			ResetActiveLanguage();
		}
	}
	
	private void ResetActiveLanguage()
	{
		if (Application.systemLanguage == SystemLanguage.Indonesian)
		{
			activeLanguage = "id";
		}
		else
		{
			activeLanguage = "en";
		}
	}
	
	public bool CheckHasLocalized(int id)
	{
		// Ids outside the group set read as not localized.
		if (contentGroups.ContainsKey(id))
		{
			return contentGroups[id];
		}
		return false;
	}
	
	public void SetHasLocalized(int id)
	{
		// Unknown ids are ignored rather than added.
		if (contentGroups.ContainsKey(id))
		{
			contentGroups[id] = true;
		}
	}
	
	public void ResetLocalizeContentGroups()
	{
		// Keys are copied first so the values can be written without changing the dictionary while
		// its key collection is being enumerated.
		int[] keys = contentGroups.Keys.ToArray();
		for (int i=0, max=keys.Count(); i<max; i++)
		{
			contentGroups[keys[i]] = false;
		}
	}
	
	public string GetStringWithID(int id, string language = "")
	{
		if (language.Equals(string.Empty))
		{
			language = activeLanguage;
		}
		
		// Id 0 always yields an empty string. For any other id the row must exist, and a language
		// missing from that row also yields an empty string.
		if (id != 0 && DLocalization.localizationTable[id].ContainsKey(language))
		{
			return DLocalization.localizationTable[id][language];
		}	
		
		return string.Empty;
	}

	public string GetStringWithID(EStringID id, string defaultText)
	{
		string text = GetStringWithID((int)id);
		// Falls back to defaultText only when the lookup comes back empty.
		return text.Equals(string.Empty) ? defaultText : text;
	}
}

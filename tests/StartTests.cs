/*
 * Covers startup: the first-run language popup, the loading screen and comic, and going straight
 * to Gameplay on a later start. It also checks how the saved language and system language are
 * chosen, and that data decimals read right under a comma-decimal culture. Each test uses its own
 * data folder through TestGame.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartAsksLanguageThenShowsComicThenGameplay()
	{
		Host host = TestGame.Start();
		CUIMenuLanguageLoading popup = UnityEngine.Object.FindObjectOfType<CUIMenuLanguageLoading>();
		host.Wait(0.5f);
		// The language popup must still be hidden at 0.5s and visible by 1.5s.
		Assert.False(popup.popup.activeSelf);
		host.Wait(1f);
		Assert.True(popup.popup.activeSelf);
		Assert.Contains("popupTitle = \"Language\"", host.Do("show CUIMenuLanguageLoading"));

		host.Do("call CUILanguageCheckbox#2.MarkPointerUp");
		// Marking checkbox 2 changes the title language at once, before OK is pressed.
		Assert.Contains("popupTitle = \"Bahasa\"", host.Do("show CUIMenuLanguageLoading"));
		host.Do("call CUIMenuLanguageLoading.ButtonOKPointerUp");
		host.Wait(1f);
		Assert.Equal("id", PlayerPrefs.GetString("ACTIVE_LANGUAGE"));
		Assert.Equal("id", CLocalization.instance.activeLanguage);

		host.Wait(2.5f);
		string loading = host.Do("show CLoadingText");
		Assert.Contains("loadingText = \"Me", loading);
		Assert.True(UnityEngine.Object.FindObjectOfType<CLoading>().barImage.fillAmount > 0.5f);
		host.Wait(3f);
		Assert.Equal("ComicStrip", TestGame.Scene);

		host.Do("touch 300 600");
		// A touch early in the comic does not leave it. Only a touch after the 18s wait moves on
		// to Gameplay.
		host.Wait(1f);
		Assert.Equal("ComicStrip", TestGame.Scene);
		host.Wait(18f);
		host.Do("touch 300 600");
		host.Wait(1f);
		Assert.Equal("Gameplay", TestGame.Scene);
		Assert.Equal(1, PlayerPrefs.GetInt("COMIC_SHOWN"));
	}

	[Fact]
	public void SecondStartGoesToGameplayInSavedLanguageWithSavedVolumes()
	{
		string dir = TestGame.NewDataFolder();
		TestGame.StartInGameplay(dir, "id");
		CSound.instance.sfxVolume = 0.2f;
		CSound.instance.SaveSFXVolume();
		CSound.instance.bgmVolume = 0.9f;
		CSound.instance.SaveBGMVolume();

		Host host = TestGame.Start(dir);
		host.Wait(1.5f);
		Assert.False(UnityEngine.Object.FindObjectOfType<CUIMenuLanguageLoading>().popup.activeSelf);
		host.Wait(5f);
		Assert.Equal("Gameplay", TestGame.Scene);
		Assert.Equal("id", CLocalization.instance.activeLanguage);
		Assert.Equal(0.2f, CSound.instance.sfxVolume);
		Assert.Equal(0.9f, CSound.instance.bgmVolume);
	}

	[Theory]
	[InlineData(null, null, "en")]
	[InlineData("fr", null, "en")]
	[InlineData(null, "Indonesian", "id")]
	[InlineData("en", "Indonesian", "en")]
	public void LanguageFollowsSavedChoiceElseSystem(string saved, string system, string expected)
	{
		string dir = TestGame.NewDataFolder();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		PlayerPrefs.DeleteAll();
		if (saved != null) PlayerPrefs.SetString("ACTIVE_LANGUAGE", saved);
		PlayerPrefs.Save();
		Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", system);
		try
		{
			TestGame.Start(dir);
			Assert.Equal(expected, CLocalization.instance.activeLanguage);
		}
		finally { Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", null); }
	}

	[Fact]
	public void CommaDecimalDeviceReadsTheDataDecimalsRight()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The id-ID culture uses a comma as its decimal separator. The 5% and 0.6 checks show data
		// decimals are still read as written.
		CultureInfo.CurrentCulture = new CultureInfo("id-ID");
		try
		{
			Host h = TestGame.StartInGameplay();
			CMerchandise.instance.AddNewMerchandise("Bunbu Pin");
			h.Wait(0.1f);
			Assert.Contains("descText = \"Viewer income +5%\"", h.Do("show CUIMerchandiseElement"));
			Assert.Equal(0.6f, DTutorialMaster.tutorialMasterTable[1002].blockingOpacity);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, each test in its own temporary data folder.
public static class TestGame
{
	public static string NewDataFolder()
	{
		// Format "N" gives 32 hex digits with no dashes. Folders are not deleted here.
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static Host Start(string dataFolder = null)
	{
		// Both switches are set before every start, so each run is quiet.
		Environment.SetEnvironmentVariable("GAME_QUIET", "1");
		Debug.quiet = true;
		return Host.Start(dataFolder ?? NewDataFolder());
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	// A player who has picked a language and seen the comic: the next start goes straight to Gameplay.
	public static Host StartInGameplay(string dataFolder = null, string language = "en")
	{
		string dir = dataFolder ?? NewDataFolder();
		Host host = Start(dir);
		// Only a folder that has never run sets these prefs; it then restarts so that the second
		// start skips the language popup and the comic.
		if (!PlayerPrefs.HasKey("COMIC_SHOWN"))
		{
			PlayerPrefs.SetString("ACTIVE_LANGUAGE", language);
			PlayerPrefs.SetInt("COMIC_SHOWN", 1);
			PlayerPrefs.Save();
			host = Start(dir);
		}
		// Polls up to 20 × 0.5 s = 10 s for Gameplay.
		for (int i = 0; i < 20 && Scene != "Gameplay"; i++) host.Wait(0.5f);
		Assert.Equal("Gameplay", Scene);
		return host;
	}

	// A player past every tutorial group (taken as a cloud load would), restarted into Gameplay with a seeded Random.
	public static Host StartPastTutorial(string dataFolder = null, int seed = 1)
	{
		string dir = dataFolder ?? NewDataFolder();
		StartInGameplay(dir);
		// Each group is stored as "tutorialDict_" + group, with the value group followed by
		// "|0|0|True|True".
		CTutorial.instance.LoadCloudData(DTutorialMaster.GetTutorialGroup().ToDictionary(g => "tutorialDict_" + g, g => g + "|0|0|True|True"));
		CTutorial.instance.SaveData();
		// Seeded before the second start, so Random is fixed from the moment the game starts.
		UnityEngine.Random.InitState(seed);
		return StartInGameplay(dir);
	}
}

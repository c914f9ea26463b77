// Drives the game as the example host does: its scenes, the engine stand-in's frames and the same typed commands.
// The engine's state is global, so the tests run one at a time, each from a fresh start.
using System;
using System.IO;
using AppodealAds.Unity.Api;
using GooglePlayGames;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	public static void Start(int levelsComplite = 0, int row = 0, bool firstVisit = false)
	{
		// Wiping every pref keeps one test's progress out of the next.
		PlayerPrefs.DeleteAll();
		// Zero writes nothing, so the key stays absent and GetInt returns its default.
		if (levelsComplite > 0)
			SPlayerPrefs.SetInt("levelsComplite", levelsComplite);
		if (row > 0)
			SPlayerPrefs.SetInt("Row", row);
		GameParams.showAbout = firstVisit;
		GameParams.currentRow = 0;
		GameParams.lasttimeAdvShown = 0;
		// Signed out, with empty reports, saves and events, so each test sees only its own cloud
		// traffic.
		Social.localUser.authenticated = false;
		Social.reports.Clear();
		PlayGamesPlatform.Instance.SavedGame.saves.Clear();
		PlayGamesPlatform.Instance.Events.counts.Clear();
		Appodeal.shown = 0;
		Host.Start();
	}

	// A level scene, started from the menu's start, with the given streak, waited until the player runs.
	public static LevelController Level(int scene, int streak = 1, int levelsComplite = 0)
	{
		Start(levelsComplite);
		GameParams.currentRow = streak;
		Application.LoadLevel(scene);
		// Three seconds lets the player land before the test acts.
		Run("wait 3");
		return Of<LevelController>("Level");
	}

	public static void Run(params string[] commands)
	{
		foreach (var command in commands)
			Host.Run(command);
	}

	public static string Output(params string[] commands)
	{
		// Restored in finally, so a throwing command does not leave the console redirected.
		var was = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Run(commands);
		}
		finally
		{
			Console.SetOut(was);
		}
		return output.ToString();
	}

	public static GameObject Get(string name) => Host.Find(name, true);
	public static T Of<T>(string name) => Get(name).GetComponent<T>();
	public static Vector3 At(string name) => Get(name).transform.localPosition;
	public static bool Active(string name) => Get(name).activeInHierarchy;
}

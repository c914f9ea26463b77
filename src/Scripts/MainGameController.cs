/*
 * Keeps one music object alive across scene loads and merges the player's progress with a Google
 * Play Games cloud save. Start signs in and, on success, opens the "save" slot and passes its
 * bytes to SaveRead. SaveRead parses "levels;row" and raises each local value only where the cloud
 * one is higher. It then saves and refreshes the menu. AutoSave writes the local pair back in the
 * same format. Update reapplies playMusic to the music's mute every frame.
 */
using UnityEngine;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class MainGameController : MonoBehaviour
{
	public static MainGameController instance;

	public AudioSource music;
	public AudioSource endLevelSound;
	public bool playMusic = true;

	const string saveName = "save";

	void Awake()
	{
		// A later copy destroys itself and returns before it can take over instance, so the first
		// object, kept across loads, stays the only one.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		music.Play();
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) =>
		{
			GameParams.loggedIn = success;
			if (success)
			{
				PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
				{
					if (status == SavedGameRequestStatus.Success)
					{
						PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, SaveRead);
					}
				});
			}
		});
	}

	void Update()
	{
		music.mute = !playMusic;
	}

	void SaveRead(SavedGameRequestStatus status, byte[] data)
	{
		if (status != SavedGameRequestStatus.Success || data.Length == 0)
		{
			return;
		}
		// Example: cloud "1;7" against local levels 0 and row 9 raises only levelsComplite to 1,
		// so the prefs are saved and the menu is told.
		string[] values = Encoding.UTF8.GetString(data).Split(';');
		bool levelsRaised = RaiseLocal("levelsComplite", int.Parse(values[0]));
		bool rowRaised = RaiseLocal("Row", int.Parse(values[1]));
		if (levelsRaised || rowRaised)
		{
			SPlayerPrefs.Save();
			MenuScipts.instance.SaveLoaded();
		}
	}

	bool RaiseLocal(string key, int saved)
	{
		if (saved <= SPlayerPrefs.GetInt(key, 0))
		{
			return false;
		}
		SPlayerPrefs.SetInt(key, saved);
		return true;
	}

	public void AutoSave()
	{
		byte[] data = Encoding.UTF8.GetBytes(SPlayerPrefs.GetInt("levelsComplite", 0) + ";" + SPlayerPrefs.GetInt("Row", 0));
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
		{
			if (status == SavedGameRequestStatus.Success)
			{
				PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, new SavedGameMetadataUpdate(), data, (SavedGameRequestStatus committed, ISavedGameMetadata saved) => {});
			}
		});
	}
}

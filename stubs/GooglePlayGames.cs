// Stand-in of the Google Play Games plug-in: events counted per id, saved games kept in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance = new PlayGamesPlatform();
		public EventsClient Events = new EventsClient();
		public SavedGameClient SavedGame = new SavedGameClient();

		// The stand-in's Social is already the Play Games one.
		public static void Activate()
		{
		}
	}

	public class EventsClient
	{
		public Dictionary<string, uint> counts = new Dictionary<string, uint>();
		public void IncrementEvent(string eventId, uint stepsToIncrement) => counts[eventId] = (counts.TryGetValue(eventId, out uint n) ? n : 0) + stepsToIncrement;
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy { UseLongestPlaytime }

	public enum SavedGameRequestStatus { Success }

	public interface ISavedGameMetadata
	{
		string Filename { get; }
	}

	public struct SavedGameMetadataUpdate
	{
	}

	public class SavedGameClient
	{
		public Dictionary<string, byte[]> saves = new Dictionary<string, byte[]>();

		class Metadata : ISavedGameMetadata
		{
			public string Filename { get; set; }
		}

		/// <summary>
		/// This stub calls back at once and always with Success, unlike the plug-in, which answers
		/// asynchronously and can report failure.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) =>
			callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename });

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) =>
			completedCallback(SavedGameRequestStatus.Success, saves.TryGetValue(metadata.Filename, out byte[] data) ? data : new byte[0]);

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			saves[metadata.Filename] = updatedBinaryData;
			callback(SavedGameRequestStatus.Success, metadata);
		}
	}
}

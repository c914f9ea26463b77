// Replacement of the outside "secure PlayerPrefs" script: the same calls, the values kept in PlayerPrefs.
using UnityEngine;

public static class SPlayerPrefs
{
	public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
	public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
	public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
	public static void Save() => PlayerPrefs.Save();
}

// Stand-in for UnityEngine: Time, Screen, Application and PlayerPrefs (a JSON file in the persistent data folder).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = Engine.FrameStep;
		public static float timeScale = 1;
	}

	public static class Screen
	{
		public static int width => Engine.ScreenWidth;
		public static int height => Engine.ScreenHeight;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		public static string persistentDataPath => Directory.CreateDirectory(Engine.PersistentDataPath).FullName;

		// Happens at the end of the frame, as Unity's LoadLevel does.
		public static void LoadLevel(string name) => Scene.level = name;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> store = Load();

		internal static string File => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Load() => System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

		// For the cloud-save stand-in, after it has replaced the file.
		internal static void Reload() => store = Load();

		public static string GetString(string key, string defaultValue = "") => store.TryGetValue(key, out var v) ? v : defaultValue;

		public static void SetString(string key, string value)
		{
			store[key] = value;
			Save();
		}

		public static bool HasKey(string key) => store.ContainsKey(key);

		public static void Save()
		{
			Directory.CreateDirectory(Engine.PersistentDataPath);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(store));
		}
	}
}

// Stands in for Unity's engine API (UnityEngine): Screen, Input, Application, SystemInfo, LayerMask, PlayerPrefs, Resources, Handheld, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32
	}

	// Landscape phone screen: 1920 x 1080 pixels.
	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
		/// <summary>
		/// Always 0 in this stub, while Unity counts the fingers touching the screen.
		/// </summary>
		public static int touchCount => 0;
	}

	public static class Application
	{
		/// <summary>
		/// Fixed to Android on any machine, unlike Unity, which reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static string persistentDataPath => Engine.PersistentDataPath;
		public static void Quit()
		{
			// The process is not stopped here. The first call records the request and sends
			// OnApplicationQuit, and later calls do nothing.
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit", null);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		// Built-in layers, then each new project layer name in the next free slot from 8 (remembered).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			// Unity returns -1 for a name the project does not define; this stub hands out the
			// next slot until 32 names exist.
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}

	// Kept in memory, written through to PlayerPrefs.json under Engine.PersistentDataPath on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> cache;
		static string File => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");
		internal static void Drop() => cache = null;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (cache != null) return cache;
				cache = new Dictionary<string, object>();
				if (System.IO.File.Exists(File))
					foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File)))
						cache[kv.Key] = kv.Value[0] == "int" ? int.Parse(kv.Value[1]) : kv.Value[0] == "float"
							? float.Parse(kv.Value[1], System.Globalization.CultureInfo.InvariantCulture) : (object)kv.Value[1];
				return cache;
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Engine.PersistentDataPath);
			var d = Prefs.ToDictionary(kv => kv.Key, kv => kv.Value switch
			{
				int i => new[] { "int", i.ToString(System.Globalization.CultureInfo.InvariantCulture) },
				float f => new[] { "float", f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) },
				_ => new[] { "string", (string)kv.Value }
			});
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(d));
		}

		/// <summary>
		/// Each set is written to disk at once, whereas Unity writes prefs only on Save or on quit.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public override string ToString() => text;
	}

	// Reads Resources/<path>.<any extension> beside the program as a TextAsset.
	public static class Resources
	{
		public static Object Load(string path)
		{
			var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) || Path.GetFileName(f) == Path.GetFileName(full));
			// Any match comes back as a TextAsset of its text; Unity loads the asset type the file
			// holds.
			return file == null ? null : new TextAsset(System.IO.File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}
		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() => Engine.ActivityIndicatorShown = true;
		public static void StopActivityIndicator() => Engine.ActivityIndicatorShown = false;
	}

	// file:// is read from disk at once; http(s) is fetched in the background; `yield return www` waits until done.
	public class WWW : CustomYieldInstruction
	{
		readonly Task<string> task;
		public WWW(string url)
		{
			try
			{
				task = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)
					? Task.FromResult(System.IO.File.ReadAllText(new Uri(url).LocalPath))
					: Fetch(url);
			}
			catch (Exception e) { task = Task.FromException<string>(e); }
		}
		static async Task<string> Fetch(string url) { using (var c = new HttpClient()) return await c.GetStringAsync(url); }
		public bool isDone => task.IsCompleted;
		public string text => task.IsCompletedSuccessfully ? task.Result : "";
		public string error => task.IsFaulted ? task.Exception.GetBaseException().Message : null;
		public override bool keepWaiting => !isDone;
	}
}

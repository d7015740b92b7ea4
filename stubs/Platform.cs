// Stand-in for the Unity engine: renders nothing. Application, player prefs, logging, screen, input, time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	public static class Application {
		static string data, persistent;

		// The folder holding Resources/ and StreamingAssets/: by default the entry assembly's folder.
		public static string dataPath {
			get {
				Assembly entry = Assembly.GetEntryAssembly();
				if (data == null)
					data = (entry != null ? Path.GetDirectoryName(entry.Location) : AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/', '\\');
				return data;
			}
			set { data = value; }
		}

		// By default dataPath/persistent; the folder is made when set or first read.
		public static string persistentDataPath {
			get {
				if (persistent == null)
					persistentDataPath = Path.Combine(dataPath, "persistent");
				return persistent;
			}
			set {
				Directory.CreateDirectory(value);
				persistent = value;
			}
		}

		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>
		/// Always false in this stub, unlike Unity, which returns true on mobile platforms such as
		/// Android and iOS.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		/// <summary>
		/// Only sets a flag that the host reads through Player.QuitRequested; unlike Unity, the
		/// process keeps running.
		/// </summary>
		public static void Quit() { Player.RequestQuit(); }
		/// <summary>
		/// Only logs the URL in this stub; Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	// Kept as lines "type key value" (URL-escaped) in persistentDataPath/playerprefs.txt, written on every set.
	public static class PlayerPrefs {
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FileName() { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
		internal static void Forget() { values = null; }

		static Dictionary<string, string> Values() {
			string file = FileName();
			if (values != null && loadedFrom == file)
				return values;
			values = new Dictionary<string, string>();
			loadedFrom = file;
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file)) {
					string[] p = line.Split(' ');
					if (p.Length == 3 && p[0].Length == 1)
						values[Uri.UnescapeDataString(p[1])] = p[0] + Uri.UnescapeDataString(p[2]);
				}
			return values;
		}

		// Each value is stored with its type letter first: i, f or s.
		static string Get(string key, char type) {
			string v;
			return Values().TryGetValue(key, out v) && v[0] == type ? v.Substring(1) : null;
		}

		static void Put(string key, char type, string value) {
			Values()[key] = type + value;
			Save();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetInt(string key, int value) { Put(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static void SetString(string key, string value) { Put(key, 's', value); }
		public static bool HasKey(string key) { return Values().ContainsKey(key); }

		public static void DeleteAll() {
			Values().Clear();
			Save();
		}

		public static void Save() {
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, string> p in Values())
				b.Append(p.Value[0]).Append(' ').Append(Uri.EscapeDataString(p.Key)).Append(' ').Append(Uri.EscapeDataString(p.Value.Substring(1))).Append('\n');
			File.WriteAllText(FileName(), b.ToString());
		}
	}

	// Writes to standard error.
	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("[Exception] " + exception); }
	}

	public class Display {
		/// <summary>
		/// This stub always reports one 1920x1080 display, while Unity reports the real connected
		/// displays.
		/// </summary>
		public static Display[] displays = { new Display(1920, 1080) };
		readonly int w, h;
		public Display(int w, int h) { this.w = w; this.h = h; }
		public int systemWidth { get { return w; } }
		public int systemHeight { get { return h; } }
	}

	public static class SystemInfo {
		/// <summary>
		/// A fixed 4096 in this stub, unlike Unity, which reports the device's actual memory.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static string deviceModel { get { return "PC"; } }
	}

	public static class QualitySettings {
		static int level = 5;
		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, 5); }
		internal static void ResetLevel() { level = 5; }
	}

	public static class Handheld {
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) {
			Debug.Log("PlayFullScreenMovie: " + path);
			return true;
		}
	}

	// Settable by the host.
	public static class Screen {
		public static int width = 1280, height = 720, sleepTimeout = -2;
		public static float dpi = 96f;

		internal static void ResetScreen() {
			width = 1280;
			height = 720;
			dpi = 96f;
			sleepTimeout = -2;
		}
	}

	public static class Cursor {
		public static bool visible = true;
	}

	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;   // settable by the host

		public static float GetAxis(string axisName) {
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// Host side (not Unity API).
		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void ResetInput() {
			axes.Clear();
			mousePosition = Vector3.zero;
		}
	}

	// Advanced only by Player.Frame, so runs repeat exactly.
	public static class Time {
		static double now;
		static float delta, smooth;
		static int frames;

		public static float deltaTime { get { return delta; } }
		public static float smoothDeltaTime { get { return smooth; } }
		public static float time { get { return (float)now; } }
		/// <summary>
		/// Game time here, advanced only by Player.Frame, unlike Unity, where it is real wall-clock
		/// time that also runs while the game is paused.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static int frameCount { get { return frames; } }
		internal static double timeD { get { return now; } }

		internal static void Advance(float deltaTime) {
			delta = deltaTime;
			smooth = frames == 0 ? deltaTime : smooth + (deltaTime - smooth) * 0.2f;
			now += deltaTime;
			frames++;
		}

		internal static void ResetTime() {
			now = 0;
			delta = smooth = 0f;
			frames = 0;
		}
	}
}

// Stand-in for the Unity engine: Application, PlayerPrefs, Input, Debug, Resources, SystemInfo, TextAsset, LayerMask.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer, Android }

	public enum SystemLanguage { English, Spanish }

	// The game runs as on an iPhone; data lives in the folder named by GAME_DATA_PATH.
	public static class Application
	{
		/// <summary>
		/// The platform is always iPhone, whatever machine runs the code, and the stub never
		/// reports running in the editor.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Settable here; in Unity it is read-only and comes from the device.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; } = -1;
		// Stand-in: the last URL given to OpenURL.
		public static string LastOpenedURL { get; private set; }

		public static string persistentDataPath { get { return DataFolder(); } }
		/// <summary>
		/// Both paths name the same folder, from GAME_DATA_PATH or gamedata under the temp folder,
		/// and it is created on each read. In Unity these are separate platform folders, and
		/// dataPath holds the game's own data.
		/// </summary>
		public static string dataPath { get { return DataFolder(); } }

		static string DataFolder()
		{
			string dir = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "gamedata");
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static void LoadLevel(string name) { Engine.RequestLoad(name, Engine.SceneIndex(name)); }
		public static void LoadLevel(int index) { Engine.RequestLoad(NameOf(index), index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, Engine.SceneIndex(name)); }
		static string NameOf(int index) { return index >= 0 && index < Engine.sceneNames.Count ? Engine.sceneNames[index] : "#" + index; }

		/// <summary>
		/// The stub only records and logs the URL; Unity opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		internal static void SetLoaded(string name, int index) { loadedLevelName = name; loadedLevel = index; }

		internal static void ResetState()
		{
			loadedLevelName = "";
			loadedLevel = -1;
			LastOpenedURL = null;
			systemLanguage = SystemLanguage.English;
		}
	}

	// Typed values in a text file (PlayerPrefs.txt) under persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path) Load(path);
				return values;
			}
		}

		static void Load(string path)
		{
			values = new Dictionary<string, object>();
			loadedFrom = path;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]);
				switch (p[0])
				{
					case "int": values[key] = int.Parse(p[2], CultureInfo.InvariantCulture); break;
					case "float": values[key] = float.Parse(p[2], CultureInfo.InvariantCulture); break;
					case "string": values[key] = Unescape(p[2]); break;
				}
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
					: kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(v).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Every Set rewrites the whole text file at once. Unity keeps changes in memory and writes
		/// them to a platform store on Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { Space = 32, K = 107 }

	// Input state set by the example or a test; edges (Down/Up, touch Began) last one frame.
	public static class Input
	{
		static readonly bool[] buttonsNow = new bool[3], buttonsBefore = new bool[3];
		static readonly HashSet<KeyCode> keysSet = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static List<Touch> touchesSet = new List<Touch>();
		static Touch[] touchesNow = new Touch[0];
		static Vector3 mouse;
		static Vector3 accel;

		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get { return accel; } }
		public static Touch[] touches { get { return (Touch[])touchesNow.Clone(); } }

		public static bool GetMouseButton(int button) { return buttonsNow[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonsNow[button] && !buttonsBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttonsNow[button] && buttonsBefore[button]; }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && keysBefore.Contains(key); }

		// ---- stand-in API: what the next frames see ----
		public static void PressKey(KeyCode key) { keysSet.Add(key); }
		public static void ReleaseKey(KeyCode key) { keysSet.Remove(key); }
		public static void SetAcceleration(Vector3 value) { accel = value; }
		// Touches for the next frame; after it a Began touch becomes Stationary and an Ended one goes away.
		public static void SetTouches(params Touch[] list) { touchesSet = new List<Touch>(list); }

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++) { buttonsBefore[i] = buttonsNow[i]; buttonsNow[i] = false; }
			keysBefore.Clear();
			keysBefore.UnionWith(keysNow);
			keysNow.Clear();
			keysNow.UnionWith(keysSet);
			touchesNow = touchesSet.ToArray();
			// As on a phone, a touch also drives mouse button 0 and the mouse position.
			foreach (Touch t in touchesNow)
			{
				mouse = t.position;
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) buttonsNow[0] = true;
			}
			List<Touch> next = new List<Touch>();
			foreach (Touch t in touchesSet)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
				Touch n = t;
				if (n.phase == TouchPhase.Began || n.phase == TouchPhase.Moved) n.phase = TouchPhase.Stationary;
				next.Add(n);
			}
			touchesSet = next;
		}

		internal static void Reset()
		{
			for (int i = 0; i < 3; i++) buttonsNow[i] = buttonsBefore[i] = false;
			keysSet.Clear(); keysNow.Clear(); keysBefore.Clear();
			touchesSet = new List<Touch>();
			touchesNow = new Touch[0];
			mouse = default(Vector3);
			accel = default(Vector3);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// The context object is ignored.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		/// <summary>
		/// Draws nothing; in Unity the line shows in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Resources
	{
		/// <summary>
		/// Frees nothing, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class SystemInfo
	{
		static string id;

		// A stable id of this machine: a hash of its machine id (or its name).
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id != null) return id;
				string seed = Environment.MachineName;
				try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim(); } catch (IOException) { }
				// The id is a hash of /etc/machine-id or the machine name, so one machine always
				// gives the same id. Unity takes it from the device's platform identifier.
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
				id = Convert.ToHexString(hash).ToLowerInvariant();
				return id;
			}
		}
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text ?? ""; }
		public string text { get { return content; } }
		public override string ToString() { return content; }
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			// A fixed table of layer names; Unity reads them from the project's layer settings.
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
			names[8] = "GUI"; names[9] = "Wall"; names[10] = "Smashers";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++) if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}

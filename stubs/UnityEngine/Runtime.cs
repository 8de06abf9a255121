// Stand-in for the Unity engine's runtime services: Time, Input, Application, Screen, PlayerPrefs (kept in a file
// under Application.persistentDataPath), Resources (text assets from Resources/ in the output folder), Debug,
// JsonUtility (hands on to Newtonsoft.Json) and the Android bridge (no device: Java calls answer an empty string).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
		internal static void Reset() { deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0; timeScale = 1f; }
	}

	public enum TouchPhase { Began, Moved, Stationary }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static Touch? held;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Touch[] touches { get { return (held == null ? current : new[] { held.Value }.Concat(current)).ToArray(); } }
		public static int touchCount { get { return touches.Length; } }
		public static Vector3 mousePosition { get; set; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		/// <summary>Host: a touch for the next frame.</summary>
		public static void SetTouch(Vector2 position, TouchPhase phase = TouchPhase.Began)
		{
			current = current.Concat(new[] { new Touch { fingerId = touchCount, position = position, phase = phase } }).ToArray();
			mousePosition = position;
		}
		/// <summary>Host: a finger put down, or the held one moved there; it stays down across frames until Release.</summary>
		public static void Hold(Vector2 position)
		{
			held = new Touch { position = position, phase = held == null ? TouchPhase.Began : TouchPhase.Moved };
			mousePosition = position;
		}
		/// <summary>Host: the held finger is lifted.</summary>
		public static void Release() { held = null; }
		/// <summary>Host: a key press for the next frame.</summary>
		public static void SetKeyDown(KeyCode key) { keys.Add(key); }
		internal static void Clear()
		{
			current = new Touch[0];
			keys.Clear();
			if (held != null) held = new Touch { position = held.Value.position, phase = TouchPhase.Stationary };
		}
	}

	public enum SystemLanguage { English, Indonesian }

	public static class Application
	{
		/// <summary>The system language; from the environment variable GAME_SYSTEM_LANGUAGE ("Indonesian"), else English.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage l;
				// Unlike Unity, which reports the device's language, this reads the
				// GAME_SYSTEM_LANGUAGE environment variable; if it is unset or names no member of
				// this enum, the result is English.
				return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), out l) ? l : SystemLanguage.English;
			}
		}
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "save");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>Every address OpenURL was asked to open, in order.</summary>
		public static readonly List<string> openedUrls = new List<string>();
		/// <summary>
		/// Unlike Unity, which opens the address in the system's handler, this only records and
		/// logs it.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
			Engine.onQuit?.Invoke();
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// These are fixed values that any code can overwrite; in Unity they report the real screen
		/// size and cannot be set.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath) Load();
				return values;
			}
		}
		static void Load()
		{
			loadedFrom = FilePath;
			values = new Dictionary<string, object>();
			if (!File.Exists(loadedFrom)) return;
			Dictionary<string, object> read = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom));
			foreach (KeyValuePair<string, object> kv in read)
			{
				values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value;
			}
		}
		internal static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int v) { Values[key] = v; }
		public static void SetFloat(string key, float v) { Values[key] = v; }
		public static void SetString(string key, string v) { Values[key] = v; }
		public static int GetInt(string key, int def = 0) { object v; return Values.TryGetValue(key, out v) && (v is int || v is float) ? Convert.ToInt32(v) : def; }
		public static float GetFloat(string key, float def = 0f) { object v; return Values.TryGetValue(key, out v) && (v is int || v is float) ? Convert.ToSingle(v) : def; }
		public static string GetString(string key, string def = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : def; }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if ((type == typeof(TextAsset) || type == typeof(Object)) && File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			if (type == typeof(TextAsset)) return null;
			// Any type except TextAsset yields a new, empty instance named after the path, whether
			// or not such an asset exists; Unity returns null for a path it cannot find. A request
			// for Object with no matching file becomes a Sprite.
			Object o = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(Sprite) : type);
			o.name = Path.GetFileName(path);
			return o;
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Engine.objects.Where(g => !g.destroyed && !g.isPrefab).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public static class Debug
	{
		public static bool quiet = Environment.GetEnvironmentVariable("GAME_QUIET") == "1";
		public static void Log(object message) { if (!quiet) Console.Error.WriteLine(message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}

	public static class JsonUtility
	{
		class Fields : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized).Cast<MemberInfo>().ToList();
			}
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
			{
				JsonProperty p = base.CreateProperty(m, ms);
				p.Readable = p.Writable = true;
				return p;
			}
		}
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields(), Culture = CultureInfo.InvariantCulture };
		public static string ToJson(object o, bool pretty = false) { return JsonConvert.SerializeObject(o, pretty ? Formatting.Indented : Formatting.None, settings); }
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
	}

	/// <summary>Android bridge: there is no device here, so Java calls answer empty values.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T GetStatic<T>(string field) { return Empty<T>(); }
		public T CallStatic<T>(string method, params object[] args) { return Empty<T>(); }
		public void Dispose() { }
		static T Empty<T>()
		{
			if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("null");
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

// Stand-in of the Unity engine: Time, Input (key state set by the host), Debug, Application (levels),
// Screen, PlayerPrefs (a file under persistentDataPath), Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : m_DeltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// This is deltaTime unsmoothed, where Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// This equals time here; in Unity it is the time the latest fixed step began.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - timeSinceLevelLoadStart; } }
		internal static float timeSinceLevelLoadStart;
		internal static bool inFixedStep;
		static float m_DeltaTime;

		internal static void Reset()
		{
			time = 0; m_DeltaTime = 0; unscaledDeltaTime = 0; unscaledTime = 0; realtimeSinceStartup = 0; frameCount = 0;
			timeScale = 1f; fixedDeltaTime = 0.02f; timeSinceLevelLoadStart = 0; inFixedStep = false;
		}
		internal static void BeginFrame()
		{
			frameCount++;
			unscaledDeltaTime = Engine.FrameTime;
			unscaledTime += Engine.FrameTime;
			realtimeSinceStartup += Engine.FrameTime;
			// The frame step is not capped at maximumDeltaTime as it is in Unity, so a long
			// FrameTime passes into time whole.
			m_DeltaTime = Engine.FrameTime * timeScale;
			time += m_DeltaTime;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7,
		JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15,
		JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
		Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7,
		Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15,
		Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
		Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7,
		Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15,
		Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19,
		Joystick3Button0 = 390, Joystick4Button0 = 410
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();
		static List<KeyCode> guiKeys = new List<KeyCode>(), pendingGuiKeys = new List<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static string inputString { get; private set; } = "";

		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); pendingDown.Clear(); pendingUp.Clear(); releaseNext.Clear();
			guiKeys.Clear(); pendingGuiKeys.Clear(); mousePosition = Vector3.zero;
		}
		// Called by the host: the key goes down (visible as GetKeyDown in the next frame).
		public static void PressKey(KeyCode k) { if (held.Add(k)) { pendingDown.Add(k); pendingGuiKeys.Add(k); } }
		public static void ReleaseKey(KeyCode k) { if (held.Remove(k)) pendingUp.Add(k); }
		// Down for one frame, up the next.
		public static void TapKey(KeyCode k) { PressKey(k); releaseNext.Add(k); }

		internal static void BeginFrame()
		{
			down = pendingDown; up = pendingUp;
			pendingDown = new HashSet<KeyCode>(); pendingUp = new HashSet<KeyCode>();
			guiKeys = pendingGuiKeys; pendingGuiKeys = new List<KeyCode>();
			// inputString holds one character for each key in the Space to '~' range that went
			// down this frame, taken from its KeyCode value. Letters are therefore lower case with
			// no shift applied, their order follows the set, and Backspace and Return add nothing.
			// Unity instead reports the typed characters, including '\b' and '\n'.
			inputString = string.Concat(down.Where(k => k >= KeyCode.Space && k < KeyCode.Delete).Select(k => (char)k));
			foreach (KeyCode k in releaseNext.ToList())
				if (down.Contains(k)) continue;
				else { releaseNext.Remove(k); ReleaseKey(k); }
		}
		internal static IEnumerable<Event> GuiEvents()
		{
			foreach (KeyCode k in guiKeys) yield return new Event { type = EventType.KeyDown, keyCode = k };
			yield return new Event { type = EventType.Layout };
			yield return new Event { type = EventType.Repaint };
		}

		public static KeyCode ParseKey(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "enter": return KeyCode.KeypadEnter;
				case "esc": return KeyCode.Escape;
			}
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3) return KeyCode.Keypad0 + (n[1] - '0');
			if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (k.ToString().ToLowerInvariant() == n.Replace(" ", "")) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(ParseKey(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(ParseKey(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(ParseKey(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		/// <summary>
		/// There is no smoothing here: GetAxis gives the same -1, 0 or 1 as GetAxisRaw, from the
		/// arrow and WASD keys only. An unknown axis gives 0, where Unity throws an
		/// ArgumentException.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
			}
			return 0f;
		}
		static readonly Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode>
		{
			{ "Fire1", KeyCode.LeftControl }, { "Fire2", KeyCode.LeftAlt }, { "Fire3", KeyCode.LeftCommand }, { "Jump", KeyCode.Space },
			{ "Submit", KeyCode.Return }, { "Cancel", KeyCode.Escape }
		};
		/// <summary>
		/// A fixed map stands in for the Input Manager, and an unknown button name gives false,
		/// where Unity throws an ArgumentException.
		/// </summary>
		public static bool GetButton(string name) { KeyCode k; return buttons.TryGetValue(name, out k) && GetKey(k); }
		public static bool GetButtonDown(string name) { KeyCode k; return buttons.TryGetValue(name, out k) && GetKeyDown(k); }
		public static bool GetButtonUp(string name) { KeyCode k; return buttons.TryGetValue(name, out k) && GetKeyUp(k); }
		public static string[] GetJoystickNames() { return new string[0]; }
		public static void ResetInputAxes() { held.Clear(); down.Clear(); up.Clear(); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		static void Write(string kind, object message)
		{
			string line = kind + (message == null ? "Null" : message.ToString());
			Engine.Log.Add(line);
			if (Engine.Output != null) Engine.Output(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception e) { Write("Exception: ", e.GetType().Name + ": " + e.Message + " " + FirstFrame(e)); }
		public static void LogException(Exception e, Object context) { LogException(e); }
		static string FirstFrame(Exception e)
		{
			string s = e.StackTrace ?? "";
			int i = s.IndexOf('\n');
			return (i > 0 ? s.Substring(0, i) : s).Trim();
		}
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void Break() { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, Android = 11 }

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isLoadingLevel { get; internal set; }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Unlike Unity's dataPath, this one lies inside persistentDataPath.
		/// </summary>
		public static string dataPath { get { return Path.Combine(persistentDataPath, "Data"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath
		{
			get
			{
				// Unity uses a per-user folder here. This stub uses the folder named by the
				// GAME_DATA environment variable, or else a "data" folder under the working
				// directory, and creates it on every read.
				string p = Environment.GetEnvironmentVariable("GAME_DATA");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "data" : p);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static int levelCount { get { return Engine.Levels.Count; } }
		public static bool quitRequested { get; private set; }
		internal static void Reset() { loadedLevel = -1; loadedLevelName = ""; isLoadingLevel = false; quitRequested = false; PlayerPrefs.Forget(); }

		public static void LoadLevel(string name) { Load(name, null); }
		public static void LoadLevel(int index) { Load(LevelName(index), null); }
		public static AsyncOperation LoadLevelAsync(string name) { AsyncOperation op = new AsyncOperation(); Load(name, op); return op; }
		public static AsyncOperation LoadLevelAsync(int index) { AsyncOperation op = new AsyncOperation(); Load(LevelName(index), op); return op; }
		static string LevelName(int index) { return index >= 0 && index < Engine.Levels.Count ? Engine.Levels[index] : "#" + index; }
		static void Load(string name, AsyncOperation op)
		{
			if (!Engine.Levels.Contains(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.RequestLevel(name, op);
		}
		/// <summary>
		/// This only sets quitRequested and logs; nothing stops, unlike Quit in a Unity player.
		/// </summary>
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void ExternalCall(string functionName, params object[] args) { }
		public static void CaptureScreenshot(string filename) { }
	}

	[Serializable]
	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static float dpi { get { return 96f; } }
		public static bool showCursor { get; set; } = true;
		/// <summary>
		/// Unity reports the monitor's mode; this one mirrors the window size at a fixed 60 Hz.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions
		{
			get
			{
				return new[] { new Resolution { width = 800, height = 600, refreshRate = 60 }, new Resolution { width = 1024, height = 768, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
			}
		}
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		/// <summary>
		/// The refresh rate is ignored.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int i = line.IndexOf('\t');
							if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
						}
				}
				return values;
			}
		}
		internal static void Forget() { values = null; }
		/// <summary>
		/// Every change is written to the file at once, where Unity writes on Save or on quit. Each
		/// value carries a type letter (i, f or s), so a Get of the wrong type returns the default.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			string v; return Values.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v; return Values.TryGetValue(key, out v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			string v; return Values.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		// The folder holding the game's Resources files (copied beside the assemblies by the build).
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static void Reset() { registered.Clear(); loaded.Clear(); }
		// What the host registers under a path (a prefab kept out of the scene).
		public static void Register(string path, Object obj) { registered[path] = obj; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			// Objects registered by the host come first. A file that is found is cached under its
			// path and type name, so later loads return the same object.
			if (registered.TryGetValue(path, out o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
			string key = path + "|" + systemTypeInstance.Name;
			if (loaded.TryGetValue(key, out o)) return o;
			o = LoadFile(path, systemTypeInstance);
			if (o != null) loaded[key] = o;
			return o;
		}
		static Object LoadFile(string path, Type type)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f))
			{
				if (Path.GetFileNameWithoutExtension(file) != name) continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object o = null;
				// Assets come back as placeholders: a 1x1 texture, an audio clip carrying only a
				// length (read from WAV headers), an empty movie texture, or a material holding
				// only property names.
				if ((ext == ".bytes" || ext == ".txt" || ext == ".json" || ext == ".xml") && type.IsAssignableFrom(typeof(TextAsset)))
					o = new TextAsset { m_Bytes = File.ReadAllBytes(file) };
				else if ((ext == ".png" || ext == ".jpg") && type.IsAssignableFrom(typeof(Texture2D)))
					o = new Texture2D(1, 1);
				else if ((ext == ".wav" || ext == ".ogg") && type.IsAssignableFrom(typeof(AudioClip)))
					o = ext == ".wav" ? new AudioClip { length = WavLength(File.ReadAllBytes(file)) } : new AudioClip();
				else if ((ext == ".ogv" || ext == ".mp4") && type.IsAssignableFrom(typeof(MovieTexture)))
					o = new MovieTexture();
				else if (ext == ".mat" && type.IsAssignableFrom(typeof(Material)))
				{
					// a placeholder material: its shader's name, then the names of the properties it holds
					string[] lines = File.ReadAllLines(file);
					Material m = new Material(Shader.Find(lines[0].Trim()));
					foreach (string p in lines.Skip(1)) if (p.Trim().Length > 0) m.props[p.Trim()] = null;
					o = m;
				}
				if (o != null) { o.name = name; return o; }
			}
			return null;
		}
		// A WAV file's length: its data chunk's bytes over the byte rate of its fmt chunk.
		static float WavLength(byte[] b)
		{
			int rate = 0;
			for (int pos = 12; pos + 8 <= b.Length; pos += 8 + BitConverter.ToInt32(b, pos + 4))
			{
				string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
				if (id == "fmt ") rate = BitConverter.ToInt32(b, pos + 16);
				if (id == "data") return rate > 0 ? BitConverter.ToInt32(b, pos + 4) / (float)rate : 0f;
			}
			return 0f;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir).OrderBy(f => f))
				{
					Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(file)), type);
					if (o != null && !list.Contains(o)) list.Add(o);
				}
			return list.ToArray();
		}
		public static void UnloadAsset(Object o) { }
		/// <summary>
		/// Nothing is unloaded, and the operation comes back already finished.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true, m_Progress = 1 }; }
	}
}

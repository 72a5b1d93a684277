// Stand-in for Unity's Application, PlayerPrefs, Debug, Screen, Input, Handheld, Cursor, LayerMask and JNI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        Android = 11
    }

    public static class Application
    {
        static string loadedName = "";

        /// <summary>
        /// Always Android in this stub, whatever the host machine is. Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string loadedLevelName { get { return loadedName; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("CB_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static bool quitRequested;

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void LoadLevel(string name)
        {
            EngineLoop.pendingLevel = name;
        }

        public static void LoadLevel(int index)
        {
            List<string> order = BuildOrder();
            if (index < 0 || index >= order.Count)
            {
                Debug.LogError("Level index " + index + " is not in the build settings");
                return;
            }
            LoadLevel(order[index]);
        }

        internal static void SetLoaded(string name)
        {
            loadedName = name;
        }

        static List<string> BuildOrder()
        {
            List<string> order = new List<string>();
            string file = Path.Combine(EngineLoop.ScenesPath, "BuildSettings.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string s = line.Trim();
                    if (s.Length > 0 && !s.StartsWith("#"))
                    {
                        order.Add(s);
                    }
                }
            }
            return order;
        }

        /// <summary>
        /// Only prints the address. Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// Only logs the script. Unity runs it as JavaScript in the page that hosts the web player.
        /// </summary>
        public static void ExternalEval(string script)
        {
            Debug.Log("ExternalEval: " + script);
        }

        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), Png.Encode(Screen.width, Screen.height));
        }

        internal static void Reset()
        {
            loadedName = "";
            quitRequested = false;
        }
    }

    // Saved to persistentDataPath/PlayerPrefs.txt, one "kind<TAB>key<TAB>value" line per key, on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs is null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length == 3)
                            {
                                string key = Unescape(p[1]), value = Unescape(p[2]);
                                prefs[key] = p[0] == "i" ? int.Parse(value) : p[0] == "f" ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : (object)value;
                            }
                        }
                    }
                }
                return prefs;
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Prefs)
            {
                string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                string value = p.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString();
                sb.Append(kind).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key))
            {
                Save();
            }
        }

        internal static void Reset()
        {
            prefs = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 800 in this stub. Unity reports the real resolution
        /// of the window or device.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 800; } }
    }

    public enum TouchPhase
    {
        Moved
    }

    public struct Touch
    {
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    // No input device: the player program drives the game through NGUI's event calls instead, and a drag on the
    // screen outside NGUI is one touch that moves during the next frame.
    public static class Input
    {
        static int touchFrame = -1;
        static Vector2 touchDelta;

        public static int touchCount { get { return Time.frameCount == touchFrame ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
            }
            return new Touch { deltaPosition = touchDelta, phase = TouchPhase.Moved };
        }

        public static void MoveTouch(Vector2 delta)
        {
            touchDelta = delta;
            touchFrame = Time.frameCount + 1;
        }

        public static bool GetMouseButton(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput
    }

    public static class Handheld
    {
        /// <summary>
        /// No movie plays: the call prints the path and returns at once. Unity shows the movie full
        /// screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.WriteLine("PlayFullScreenMovie: " + path);
            return true;
        }
    }

    public enum CursorMode
    {
        Auto
    }

    // No pointer is drawn.
    public static class Cursor
    {
        public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode)
        {
        }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The layer table is fixed in this stub. In Unity, user layer names come from the
        /// project's tag and layer settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "Photo Only" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }
    }

    // Android bridge: there is no Java VM; calls do nothing and report success.
#pragma warning disable CS8981
    public struct jvalue
    {
    }
#pragma warning restore CS8981

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static void ExceptionDescribe() { }
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args.Length]; }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }
    }
}

// Stand-in for the Unity engine: time, async operations, log, device, JSON, saved data, resources, rendering, scenes and UI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AsyncOperation
    {
        Action<AsyncOperation> handlers;
        bool ended;

        // A handler added after the end runs at once, as in the engine.
        public event Action<AsyncOperation> completed {
            add { lock (this) { if (!ended) { handlers += value; return; } } value(this); }
            remove { lock (this) handlers -= value; }
        }

        internal void Complete() {
            Action<AsyncOperation> run;
            lock (this) { ended = true; run = handlers; }
            run?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.dt; } }
        public static int frameCount { get { return Engine.frame; } }
        /// <summary>
        /// This is the frame clock, not wall time: it moves only by the dt given to each Step,
        /// while Unity's keeps running in real time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Engine.now; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) {
            using (JsonDocument doc = JsonDocument.Parse(json)) return (T)Read(doc.RootElement, typeof(T));
        }

        static object Read(JsonElement e, Type t) {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray) {
                Array a = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray()) a.SetValue(Read(x, t.GetElementType()), i++);
                return a;
            }
            // Any class is filled here, with or without [Serializable], which Unity's JsonUtility
            // requires; a List<T> field comes back empty because List has no public fields, while
            // Unity reads it like an array.
            object o = Activator.CreateInstance(t);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute))) && e.TryGetProperty(f.Name, out JsonElement v))
                    f.SetValue(o, Read(v, f.FieldType));
            }
            return o;
        }
    }

    /// <summary>Saved values, kept in PlayerPrefs.txt next to the program.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File { get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values {
            get {
                return values ?? (values = System.IO.File.Exists(File)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                    : new Dictionary<string, string>());
            }
        }

        static string Get(string key, char type) {
            return Values.TryGetValue(key, out string v) && v[0] == type ? v.Substring(1) : null;
        }

        static void Set(string key, string value) {
            Values[key] = value;
            // Each set is written to disk at once; Unity keeps changes in memory until
            // PlayerPrefs.Save or a normal quit.
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
        public static void SetInt(string key, int value) { Set(key, "i" + value); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, "s" + value); }

        internal static void Clear() {
            values = new Dictionary<string, string>();
            System.IO.File.Delete(File);
        }
    }

    public static class Resources
    {
        /// <summary>The asset registered under path, else Resources/path.json or .txt next to the program as a TextAsset.</summary>
        public static T Load<T>(string path) where T : Object {
            if (Engine.assets.TryGetValue(path, out Object a)) return a as T;
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in new[] { ".json", ".txt" }) {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (System.IO.File.Exists(file)) return new TextAsset(System.IO.File.ReadAllText(file)) as T;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object { }

    public class Gradient { }

    public class Material : Object
    {
        public Color color = Color.white;
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source) {
            color = source.color;
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
        }

        /// <summary>
        /// Kept apart from color here, so setting the main colour property by name leaves color
        /// unchanged; in Unity, color reads and writes that same shader property.
        /// </summary>
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] mats = new Material[0];
        bool own;

        /// <summary>The renderer's own materials: copies of the shared ones, made on first use.</summary>
        public Material[] materials {
            get {
                if (!own) {
                    own = true;
                    mats = mats.Length == 0 ? new[] { new Material() } : Array.ConvertAll(mats, m => m == null ? null : new Material(m));
                }
                return mats;
            }
            set { mats = value; own = true; }
        }

        public Material material { get { return materials[0]; } }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5f;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys every root object not kept by DontDestroyOnLoad at the end of the frame; no scene content is loaded.</summary>
        public static void LoadScene(string sceneName) {
            foreach (GameObject g in Engine.objects) if (g.transform.parent == null && !g.keep) Object.Destroy(g);
            Engine.LoadedScene = sceneName;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Slider : Component
    {
        public float value;
    }
}

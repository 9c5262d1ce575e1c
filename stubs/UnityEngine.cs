// Stand-in for the Unity engine (namespace UnityEngine): only the members that the game's scripts
// and the console host call. The loaded scene is the list of live GameObjects; the host builds it,
// calls Start and Update and sets Input, Time and Screen, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public class Object {
        internal string objectName = "";
        internal bool destroyed;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static T Instantiate<T>(T original) where T : Object {
            if (original is Component component) {
                GameObject copy = GameObject.CloneTree(component.gameObject, null);
                return (T)(Object)copy.components[component.gameObject.components.IndexOf(component)];
            }
            return (T)(Object)GameObject.CloneTree((GameObject)(Object)original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            T copy = Instantiate(original);
            Transform transform = copy is Component c ? c.transform : ((GameObject)(Object)copy).transform;
            transform.localPosition = position;
            transform.localRotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object {
            return GameObject.All.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).FirstOrDefault();
        }

        /// <summary>Destroys at once (Unity waits for the end of the frame), calling OnDestroy as Unity does.</summary>
        public static void Destroy(Object obj) {
            if (obj is GameObject gameObject) {
                gameObject.transform.SetParent(null);
                gameObject.remove();
            } else if (obj is Component component) {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
        }
    }

    public class GameObject : Object {
        private static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "GameObject") {
            this.name = name;
            attach(new RectTransform());
            live.Add(this);
        }

        /// <summary>Every object of the loaded scenes, for the host.</summary>
        public static GameObject[] All { get { return live.ToArray(); } }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeInHierarchy {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// No OnEnable or OnDisable is called on the components, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new() { return (T)attach(new T()); }
        public Component AddComponent(Type type) { return attach((Component)Activator.CreateInstance(type)); }

        private Component attach(Component component) {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>Components of this object and its active descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform) {
                if (child.gameObject.activeSelf) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        /// <summary>
        /// Only a whole name matches, whereas Unity's Find also takes a path with slashes.
        /// </summary>
        public static GameObject Find(string name) {
            return live.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return live.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        internal void remove() {
            destroyed = true;
            live.Remove(this);
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) {
                behaviour.GetType().GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            foreach (Transform child in transform) child.gameObject.remove();
        }

        internal static GameObject CloneTree(GameObject original, Transform parent) {
            // The copy keeps the original's name, while Unity adds "(Clone)" to it.
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.components.Clear();
            foreach (Component component in original.components) copy.attach(component.clone());
            copy.transform.SetParent(parent);
            foreach (Transform child in original.transform) CloneTree(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        /// <summary>
        /// A shallow copy. Fields that point at objects of the copied tree still point at the
        /// originals, where Unity's Instantiate points them at the copies, and no Awake or OnEnable
        /// runs on the copy.
        /// </summary>
        internal virtual Component clone() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
    }

    public class Transform : Component, IEnumerable {
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return parentTransform; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>
        /// worldPositionStays is ignored and the local values are always kept, so the one-argument
        /// form acts like false here, while Unity changes the local position, rotation and scale to
        /// keep the world pose when it is true.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        /// <summary>
        /// Adds straight to localPosition and ignores rotation and scale, whereas Unity's Translate
        /// by default moves along the object's own axes.
        /// </summary>
        public void Translate(float x, float y, float z) { localPosition = localPosition + new Vector3(x, y, z); }

        /// <summary>A copy of the children, so they can be destroyed while they are enumerated.</summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal override Component clone() {
            Transform copy = (Transform)base.clone();
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        /// <summary>Centred on the pivot, as a UI element is by default.</summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Cross(Vector3 a, Vector3 b) {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public struct Quaternion {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>Degrees about z, then x, then y, as Unity applies them.</summary>
        public static Quaternion Euler(Vector3 euler) {
            Func<float, float> half = degrees => degrees * Mathf.Deg2Rad / 2;
            Quaternion qx = new Quaternion(Mathf.Sin(half(euler.x)), 0, 0, Mathf.Cos(half(euler.x)));
            Quaternion qy = new Quaternion(0, Mathf.Sin(half(euler.y)), 0, Mathf.Cos(half(euler.y)));
            Quaternion qz = new Quaternion(0, 0, Mathf.Sin(half(euler.z)), Mathf.Cos(half(euler.z)));
            return qy * qx * qz;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Color32 {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class ColorUtility {
        /// <summary>Reads #RGB and #RRGGBB.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color) {
            color = new Color();
            if (htmlString == null || !htmlString.StartsWith("#")) return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            // #RGBA, #RRGGBBAA and colour names such as red give false here, though Unity accepts
            // them.
            if (hex.Length != 6 || !int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out int rgb)) return false;
            color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
            return true;
        }
    }

    public static class Mathf {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();
        /// <summary>The upper bound is left out; min comes back when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
    }

    public enum KeyCode { Escape }
    public enum TextAnchor { MiddleCenter }
    public enum FontStyle { Normal, Bold }

    /// <summary>What the host sets for the frame it runs.</summary>
    public static class Input {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<string> buttonsUp = new HashSet<string>();
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName); }
    }

    public static class Time {
        public static float deltaTime;
    }

    public static class Screen {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application {
        public static string persistentDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WordSearch");
        /// <summary>
        /// Only logs the address, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[open url] " + url); }
    }

    public static class Debug {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    /// <summary>Kept as JSON in a file under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs {
        private static string file;
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> prefs() {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (path != file) {
                file = path;
                values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            }
            return values;
        }

        private static void set(string key, string value) {
            prefs()[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) { return prefs().ContainsKey(key); }
        /// <summary>
        /// Any key whose text parses as a number gives that number, even one set with SetString,
        /// whereas Unity keeps ints and strings apart and gives the default for a key of the other
        /// type.
        /// </summary>
        public static int GetInt(string key) { return prefs().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0; }
        public static void SetInt(string key, int value) { set(key, value.ToString()); }
        public static string GetString(string key) { return prefs().TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value) { set(key, value); }
    }

    public static class JsonUtility {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties are written and read as well as public fields, whereas Unity's
        /// JsonUtility works only with serialized fields and skips properties.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public static class Resources {
        /// <summary>A TextAsset from Resources/NAME.txt beside the program; a Material is a blank one.</summary>
        public static Object Load(string path, Type systemTypeInstance) {
            if (systemTypeInstance == typeof(Material)) return new Material { name = path };
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return systemTypeInstance == typeof(TextAsset) && File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = path } : null;
        }
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Material : Object { }
    public class Sprite : Object { }
    public class Canvas : Behaviour { }

    public class AudioSource : Behaviour {
        public void Play() { Debug.Log("[sound] " + name); }
    }
}

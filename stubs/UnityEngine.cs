// Stand-in of the Unity engine: not the engine, only the members that the game's scripts call,
// written for this project so that they build and run on the .NET SDK. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static float Distance(Vector3 a, Vector3 b) {
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		}
	}

	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity;
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Vector3 GetPoint(float distance) {
			return new Vector3(origin.x + direction.x * distance, origin.y + direction.y * distance, origin.z + direction.z * distance);
		}
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public enum KeyCode { Escape }

	public class Object {
		public virtual string name { get; set; }
		/// <summary>
		/// Unlike Unity's Instantiate, which accepts any Object, an original that is not a
		/// GameObject throws InvalidCastException here.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original, copy = new GameObject(source.name);
			copy.components.Clear();
			foreach (Component c in source.components) {
				Component cc = (Component)c.MemberwiseClone();
				cc.gameObject = copy;
				copy.components.Add(cc);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
		/// <summary>
		/// Unity's Destroy also accepts a component and removes only that. Here a component throws
		/// InvalidCastException, and the object leaves at the end of the frame once its time is
		/// reached.
		/// </summary>
		public static void Destroy(Object obj, float t = 0) {
			if (obj != null) Engine.destroyAt[(GameObject)obj] = Time.time + t;
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		/// <summary>A prefab is held by a scene but takes part in nothing; Instantiate copies it.</summary>
		public GameObject(string name, bool prefab = false) {
			this.name = name;
			AddComponent<Transform>();
			if (!prefab) Engine.objects.Add(this);
		}
		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }
		public Transform transform { get { return (Transform)GetComponent(typeof(Transform)); } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3(1, 1, 1);
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void StartCoroutine(IEnumerator routine) { Engine.Resume(routine); }
	}

	public struct Material {
		public Color color;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	/// <summary>A box: size times the transform's localScale, centred on the position.</summary>
	public class Collider : Component {
		public bool enabled = true;
		public Vector3 size = new Vector3(1, 1, 1);
		internal Vector3 Extents {
			get {
				Vector3 s = transform.localScale;
				return new Vector3(size.x * s.x / 2, size.y * s.y / 2, size.z * s.z / 2);
			}
		}
		/// <summary>
		/// Only position and scale count: rotation is ignored, unlike Unity's BoxCollider. Neither
		/// box needs to be a trigger or carry a Rigidbody for Engine.Frame to send OnTriggerEnter.
		/// </summary>
		internal bool Overlaps(Collider other) {
			Vector3 a = transform.position, b = other.transform.position, e = Extents, f = other.Extents;
			return Math.Abs(a.x - b.x) < e.x + f.x && Math.Abs(a.y - b.y) < e.y + f.y && Math.Abs(a.z - b.z) < e.z + f.z;
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic;
	}

	public class GUIText : Component {
		public string text;
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip : Object {
		/// <summary>
		/// Every clip lasts one second here, so isPlaying turns false one second after Play. In
		/// Unity the length is the clip's real duration.
		/// </summary>
		public float length = 1;
	}

	/// <summary>Play prints the clip's name, standing in for the speaker.</summary>
	public class AudioSource : Component {
		public AudioClip clip;
		float end = -1;
		public bool isPlaying { get { return Time.time < end; } }
		public void Play() {
			end = Time.time + clip.length;
			Console.WriteLine("[sound] " + clip.name);
		}
		public void Stop() { end = -1; }
	}

	public class Texture : Object {
	}

	public class GUIStyle {
		public int fontSize;
	}

	/// <summary>Orthographic: screen pixels map linearly onto the view; rays run along +z.</summary>
	public class Camera : Component {
		public float orthographicSize = 5;
		/// <summary>
		/// The first object with any Camera is returned, unlike Unity, which returns the enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.objects) {
					Camera cam = (Camera)go.GetComponent(typeof(Camera));
					if (cam != null) return cam;
				}
				return null;
			}
		}
		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x * 2 / Screen.width - 1) * HalfWidth, c.y + (p.y * 2 / Screen.height - 1) * orthographicSize, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / HalfWidth + 1) * Screen.width / 2, ((p.y - c.y) / orthographicSize + 1) * Screen.height / 2, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) {
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
			return new Ray { origin = o, direction = new Vector3(0, 0, 1) };
		}
	}

	public static class Physics {
		/// <summary>The nearest enabled collider under the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (Collider c in Engine.Colliders()) {
				Vector3 p = c.transform.position, e = c.Extents;
				float front = p.z - e.z;
				if (Math.Abs(p.x - ray.origin.x) < e.x && Math.Abs(p.y - ray.origin.y) < e.y && front >= ray.origin.z && front < nearest) {
					nearest = front;
					hit.transform = c.transform;
				}
			}
			return hit.transform != null;
		}
	}

	/// <summary>What the host hands in: the pointer, the button held, and the keys of this frame.</summary>
	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouseButton;
		public static string inputString = "", keyUp = "";
		internal static bool down, up;
		/// <summary>
		/// Only the left button is tracked; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetKeyUp(KeyCode key) { return GetKeyUp(key.ToString().ToLower()); }
		public static bool GetKeyUp(string name) { return keyUp == name; }
	}

	/// <summary>Draws nothing; records the text field and the button of the last frame for the host.</summary>
	public static class GUI {
		public static string field;
		public static Rect button;
		public static void Box(Rect position, string text, GUIStyle style) {
		}
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) {
			text += Input.inputString;
			field = text.Length > maxLength ? text.Substring(0, maxLength) : text;
			return field;
		}
		/// <summary>True on the frame a click is released inside the rect; y counts from the top.</summary>
		public static bool Button(Rect position, string text, GUIStyle style) {
			button = position;
			float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
			return Input.up && x >= position.x && x < position.x + position.width && y >= position.y && y < position.y + position.height;
		}
	}

	public static class Screen {
		public static int width, height;
	}

	public static class Time {
		public static int frameCount;
		internal static float time;
	}

	public static class SystemInfo {
		public static bool supportsAccelerometer;
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Random {
		static System.Random rng = new System.Random();
		public static int seed { set { rng = new System.Random(value); } }
		/// <summary>From min up to, not including, max.</summary>
		public static float Range(float min, float max) { return min + (max - min) * (rng.Next(1 << 24) / 16777216f); }
	}

	/// <summary>OpenURL prints the address, standing in for the phone's store and browser; Quit prints and ends the frames.</summary>
	public static class Application {
		public static int targetFrameRate;
		public static string loadedLevelName;
		public static bool hasQuit;
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void OpenURL(string url) { Console.WriteLine("[open] " + url); }
		public static void Quit() {
			hasQuit = true;
			Console.WriteLine("[quit]");
		}
	}

	/// <summary>Kept in a plain file of tab-separated lines, so that a record outlives the program.</summary>
	public static class PlayerPrefs {
		static string file;
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static string path {
			get { return file; }
			set {
				file = value;
				values.Clear();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file)) values[line.Split('\t')[0]] = line.Substring(line.IndexOf('\t') + 1);
			}
		}
		static PlayerPrefs() { path = "playerprefs.txt"; }
		public static int GetInt(string key) { int v; int.TryParse(GetString(key), out v); return v; }
		public static string GetString(string key) { string v; return values.TryGetValue(key, out v) ? v : string.Empty; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(file, lines);
		}
	}
}

// Stand-in of the Unity engine's frame loop and scene loading: the host registers scenes and
// calls Frame once a frame; the scripts' messages are sent by name, as the engine sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public const float FrameTime = 1f / 30;
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<GameObject, float> destroyAt = new Dictionary<GameObject, float>();
		internal static string pendingLevel;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<IEnumerator, float>> waiting = new List<KeyValuePair<IEnumerator, float>>();
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static GameObject pressed;
		static bool held;

		public static void Register(string name, Action build) { scenes[name] = build; }

		/// <summary>True while a scene load, a behaviour's Start or a coroutine is still to come.</summary>
		public static bool Busy {
			get {
				if (pendingLevel != null || waiting.Count > 0) return true;
				foreach (MonoBehaviour b in Behaviours()) if (!b.started) return true;
				return false;
			}
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				foreach (Component c in go.components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		internal static List<Collider> Colliders() {
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in objects)
				if (go.collider != null && go.collider.enabled) list.Add(go.collider);
			return list;
		}

		/// <summary>Like the engine, an exception in a script is logged and the frame goes on.</summary>
		static void Send(Component target, string message, params object[] args) {
			MethodInfo m = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return;
			try {
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				Console.WriteLine("[error] " + e.GetType().Name + " in " + target.GetType().Name + "." + message + ": " + e.Message);
			}
		}

		static void Send(GameObject target, string message, params object[] args) {
			foreach (Component c in target.components) if (c is MonoBehaviour) Send(c, message, args);
		}

		/// <summary>Runs a coroutine up to its next yield; a WaitForSeconds holds it until that time.</summary>
		internal static void Resume(IEnumerator routine) {
			if (!routine.MoveNext()) return;
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			waiting.Add(new KeyValuePair<IEnumerator, float>(routine, Time.time + (wait == null ? FrameTime : wait.seconds)));
		}

		/// <summary>One frame: Start, mouse messages, Update, coroutines, triggers, OnGUI, then time
		/// advances, destroyed objects leave and a scene asked for is loaded.</summary>
		public static void Frame() {
			Input.down = Input.mouseButton && !held;
			Input.up = !Input.mouseButton && held;
			held = Input.mouseButton;
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started) {
					b.started = true;
					Send(b, "Start");
				}
			if (Input.down) {
				RaycastHit hit;
				pressed = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) ? hit.transform.gameObject : null;
				if (pressed != null) Send(pressed, "OnMouseDown");
			}
			if (Input.up && pressed != null) {
				Send(pressed, "OnMouseUp");
				pressed = null;
			}
			foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
			foreach (KeyValuePair<IEnumerator, float> c in waiting.ToArray())
				if (c.Value <= Time.time + FrameTime / 2) {
					waiting.Remove(c);
					Resume(c.Key);
				}
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			List<Collider> colliders = Colliders();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Tuple<Collider, Collider> pair = Tuple.Create(colliders[i], colliders[j]);
					if (!pair.Item1.Overlaps(pair.Item2)) continue;
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					Send(pair.Item1.gameObject, "OnTriggerEnter", pair.Item2);
					Send(pair.Item2.gameObject, "OnTriggerEnter", pair.Item1);
				}
			touching = now;
			GUI.field = null;
			foreach (MonoBehaviour b in Behaviours()) Send(b, "OnGUI");
			Time.frameCount++;
			Time.time += FrameTime;
			foreach (KeyValuePair<GameObject, float> d in new List<KeyValuePair<GameObject, float>>(destroyAt))
				if (d.Value <= Time.time) {
					objects.Remove(d.Key);
					destroyAt.Remove(d.Key);
				}
			Input.keyUp = Input.inputString = "";
			if (pendingLevel != null) Load();
		}

		/// <summary>The old scene's objects go and the scene registered under the name is built; a
		/// name with no scene is reported and the current scene stays.</summary>
		static void Load() {
			string name = pendingLevel;
			pendingLevel = null;
			if (!scenes.ContainsKey(name)) {
				Console.WriteLine("[scene] " + name + " is not in the build");
				return;
			}
			objects.Clear();
			destroyAt.Clear();
			waiting.Clear();
			touching.Clear();
			pressed = null;
			Application.loadedLevelName = name;
			Console.WriteLine("[scene] " + name);
			scenes[name]();
		}
	}
}

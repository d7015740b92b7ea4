// Stand-in for the Unity engine: renders nothing. The host side (not Unity API): the scene, frames, messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Player {
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<string> labels = new List<string>();
		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
		/// <summary>
		/// Only these four messages are ever sent, so Start, FixedUpdate, LateUpdate, OnEnable,
		/// OnDisable and OnDestroy never run here, unlike Unity, which calls each of them.
		/// </summary>
		static readonly string[] messageNames = { "Awake", "Update", "OnGUI", "OnApplicationPause" };
		const int AWAKE = 0, UPDATE = 1, ONGUI = 2, PAUSE = 3;
		static bool quit, inEndOfFrame;

		// Advances Time; Update; coroutines; OnGUI (labels recorded anew); end-of-frame coroutines; Destroys.
		public static void Frame(float deltaTime) {
			Time.Advance(deltaTime);
			Broadcast(UPDATE, null, true);
			RunCoroutines();
			labels.Clear();
			// OnGUI runs once per frame here, while Unity calls it once per GUI event, which is
			// often several times per frame.
			Broadcast(ONGUI, null, true);
			inEndOfFrame = true;
			try {
				RunCoroutines();
			} finally {
				inEndOfFrame = false;
			}
			ApplyDestroys();
		}

		public static void Reset() {
			foreach (GameObject r in roots)
				MarkDestroyed(r);
			roots.Clear();
			pendingDestroy.Clear();
			foreach (Coroutine c in coroutines)
				c.done = true;
			coroutines.Clear();
			labels.Clear();
			quit = false;
			Resources.ClearCache();
			PlayerPrefs.Forget();
			GUI.ResetState();
			Time.ResetTime();
			Screen.ResetScreen();
			Input.ResetInput();
			Cursor.visible = true;
			Application.systemLanguage = SystemLanguage.English;
			QualitySettings.ResetLevel();
			Social.Active = null;
			GooglePlayGames.PlayGamesPlatform.ResetState();
			global::AppMetrica.ResetState();
		}

		public static void Pause(bool pause) { Broadcast(PAUSE, new object[] { pause }, false); }
		public static IList<string> Labels { get { return labels.AsReadOnly(); } }
		public static bool QuitRequested { get { return quit; } }
		public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

		internal static void RequestQuit() { quit = true; }
		internal static void AddLabel(string text) { labels.Add(text); }
		internal static void RemoveRoot(GameObject g) { roots.Remove(g); }

		internal static void AddRoot(GameObject g) {
			if (!roots.Contains(g))
				roots.Add(g);
		}

		// Every active scene object, depth first from the roots.
		internal static List<GameObject> ActiveObjects() {
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject r in roots)
				Collect(r, list);
			return list;
		}

		static void Collect(GameObject g, List<GameObject> list) {
			if (!g.active || g.destroyed)
				return;
			list.Add(g);
			foreach (Transform c in g.transform.children)
				Collect(c.go, list);
		}

		// An active object by name, or by a path from a root when the name holds '/'.
		internal static GameObject FindObject(string name) {
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			foreach (GameObject g in ActiveObjects()) {
				if (slash < 0 && g.name == path && (path == name || g.transform.parentT is null))
					return g;
				if (slash >= 0 && g.transform.parentT is null && g.name == path.Substring(0, slash)) {
					Transform t = g.transform.Find(path.Substring(slash + 1));
					if (!(t is null) && t.go.activeInHierarchy)
						return t.go;
				}
			}
			return null;
		}

		static MethodInfo Message(Component c, int kind) {
			Type type = c.GetType();
			MethodInfo[] found;
			if (!(c is MonoBehaviour))
				return null;
			if (!messages.TryGetValue(type, out found)) {
				found = new MethodInfo[messageNames.Length];
				for (int i = 0; i < messageNames.Length; i++)
					for (Type t = type; t != typeof(MonoBehaviour) && found[i] == null; t = t.BaseType)
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							ParameterInfo[] ps = m.GetParameters();
							if (m.Name == messageNames[i] && (i == PAUSE ? ps.Length == 1 && ps[0].ParameterType == typeof(bool) : ps.Length == 0))
								found[i] = m;
						}
				messages[type] = found;
			}
			return found[kind];
		}

		static void Send(Component c, MethodInfo m, object[] args) {
			try {
				m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException != null ? e.InnerException : e);
			}
		}

		// To a snapshot: objects made during the loop get the message from the next frame.
		static void Broadcast(int kind, object[] args, bool needEnabled) {
			List<Component> list = new List<Component>();
			foreach (GameObject g in ActiveObjects())
				foreach (Component c in g.components)
					if (Message(c, kind) != null)
						list.Add(c);
			foreach (Component c in list)
				if (!c.destroyed && c.awoken && c.go.activeInHierarchy && (!needEnabled || ((Behaviour)c).enabled))
					Send(c, Message(c, kind), args);
		}

		// Awake once for each component of an active scene object and its active children, parents first.
		internal static void AwakeTree(GameObject g) {
			if (!g.inScene || g.destroyed || !g.activeInHierarchy)
				return;
			foreach (Component c in g.components.ToArray())
				AwakeComponent(c);
			foreach (Transform t in g.transform.children.ToArray())
				AwakeTree(t.go);
		}

		internal static void AwakeComponent(Component c) {
			if (c.awoken || c.destroyed || !c.go.inScene || !c.go.activeInHierarchy)
				return;
			c.awoken = true;
			MethodInfo m = Message(c, AWAKE);
			if (m != null)
				Send(c, m, null);
		}

		internal static void QueueDestroy(Object o) {
			if (!Object.IsNull(o) && !pendingDestroy.Contains(o))
				pendingDestroy.Add(o);
		}

		static void ApplyDestroys() {
			Object[] list = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object o in list) {
				GameObject g = o as GameObject;
				Component c = o as Component;
				if (!(g is null)) {
					if (g.transform.parentT is null)
						roots.Remove(g);
					else
						g.transform.parentT.children.Remove(g.transform);
					g.transform.parentT = null;
					MarkDestroyed(g);
				} else if (!(c is null) && !(c is Transform)) {
					c.go.components.Remove(c);
					c.destroyed = true;
				} else if (c is null) {
					o.destroyed = true;
				}
			}
			if (list.Length > 0)
				DropCoroutines();
		}

		static void MarkDestroyed(GameObject g) {
			g.destroyed = true;
			foreach (Component c in g.components)
				c.destroyed = true;
			foreach (Transform t in g.transform.children)
				MarkDestroyed(t.go);
		}

		// A coroutine lives while its behaviour exists and its object is active.
		static bool Alive(Coroutine co) { return !co.done && !Object.IsNull(co.owner) && co.owner.go.activeInHierarchy; }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner))
					Drop(co);
		}

		internal static void DropCoroutines() {
			foreach (Coroutine co in coroutines.ToArray())
				if (!Alive(co))
					Drop(co);
		}

		static void Drop(Coroutine co) {
			co.done = true;
			coroutines.Remove(co);
		}

		static void RunCoroutines() {
			int frame = Time.frameCount;
			foreach (Coroutine co in coroutines.ToArray()) {
				if (!Alive(co))
					Drop(co);
				else if (co.waitFor != null ? co.waitFor.done : co.endOfFrame >= 0 ? inEndOfFrame && frame >= co.endOfFrame
						: !inEndOfFrame && frame >= co.nextFrame && Time.timeD >= co.waitUntil)
					Step(co);
			}
		}

		// Runs to the next yield: null is the next frame; a nested IEnumerator or Coroutine is waited for.
		static void Step(Coroutine co) {
			while (true) {
				bool more;
				try {
					more = co.routine.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					more = false;
				}
				if (!more || co.done) {
					Finish(co);
					return;
				}
				object y = co.routine.Current;
				co.waitFor = null;
				co.endOfFrame = -1;
				co.waitUntil = -1;
				co.nextFrame = Time.frameCount + 1;
				if (y is WaitForSeconds) {
					co.waitUntil = Time.timeD + ((WaitForSeconds)y).seconds;
				} else if (y is WaitForEndOfFrame) {
					co.endOfFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				} else if (y is IEnumerator || y is Coroutine) {
					Coroutine child = y as Coroutine ?? StartCoroutine(co.owner, (IEnumerator)y);
					if (child == null || child.done)
						continue;
					co.waitFor = child;
					child.waiters.Add(co);
				}
				return;
			}
		}

		static void Finish(Coroutine co) {
			Drop(co);
			foreach (Coroutine w in co.waiters)
				if (ReferenceEquals(w.waitFor, co) && Alive(w)) {
					w.waitFor = null;
					Step(w);
				}
		}
	}
}

// Stand-in for the Unity engine: renders nothing. Objects, GameObjects, components and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	// A destroyed Object compares equal to null, as in Unity.
	public class Object {
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public override bool Equals(object other) {
			Object o = other as Object;
			return (other == null || !ReferenceEquals(o, null)) && this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public static void Destroy(Object obj) { Player.QueueDestroy(obj); }
		/// <summary>
		/// Does nothing in this stub; Unity marks the object so that it is not destroyed when a new
		/// scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() {
			foreach (GameObject g in Player.ActiveObjects()) {
				T c = g.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// A deep copy of a GameObject tree; given a component, the matching component of the copy.
		public static Object Instantiate(Object original) {
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject src = comp is null ? original as GameObject : comp.go;
			if (src is null) {
				// An Object that is neither a GameObject nor a component gets only a shallow copy
				// here, so arrays and lists in the clone are the original's own; Unity fills the
				// clone with new ones made from the serialised data.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform))
					CopyFields(p.Key, p.Value, typeof(Component), map, 0);
			root.SetInScene(true);
			Player.AddRoot(root);
			Player.AwakeTree(root);
			return comp is null ? root : map[comp];
		}

		// New components are created (so field initialisers run), then filled by CopyFields.
		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(s.name, false);
			g.active = s.active;
			g.tag = s.tag;
			Transform t = g.transform, st = s.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[s] = g;
			map[st] = t;
			if (!(parent is null)) {
				t.parentT = parent;
				parent.children.Add(t);
			}
			foreach (Component c in s.components) {
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in st.children)
				CopyTree(ch.go, t, map);
			return g;
		}

		// Public and [SerializeField] fields; Objects in the tree remapped to their copies.
		static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map, int depth) {
			for (Type t = from.GetType(); t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
			Object o = v as Object, m;
			if (v == null || !ReferenceEquals(o, null))
				return o is null || !map.TryGetValue(o, out m) ? v : m;
			Type vt = v.GetType();
			Array a = v as Array;
			if (a != null) {
				Array r = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
				IList r = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v)
					r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			if (depth < 8 && vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false) && (vt.Namespace == null || !vt.Namespace.StartsWith("System"))) {
				object r = Activator.CreateInstance(vt, true);
				CopyFields(v, r, typeof(object), map, depth + 1);
				return r;
			}
			// A field of a type Unity does not serialise, such as a Dictionary, gets the
			// original's reference here; Unity leaves that field of the copy as its initialiser
			// set it.
			return v;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene, active = true;
		string tagName = "Untagged";
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		// Assets (prefabs) are made with scene false: never found, updated or awoken.
		internal GameObject(string name, bool scene) {
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (scene) {
				inScene = true;
				Player.AddRoot(this);
			}
		}

		public Transform transform { get { return tr; } }
		public string tag { get { return tagName; } set { tagName = value; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parentT is null || tr.parentT.go.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value)
				return;
			active = value;
			if (value)
				Player.AwakeTree(this);
			else
				Player.DropCoroutines();
		}

		internal void SetInScene(bool value) {
			inScene = value;
			foreach (Transform c in tr.children)
				c.go.SetInScene(value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) {
			if (componentType == typeof(Transform) || !typeof(Component).IsAssignableFrom(componentType))
				throw new ArgumentException("Cannot add component " + componentType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			c.OnAdded();
			Player.AwakeComponent(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		// Itself and its children, depth first, on active objects (all with includeInactive).
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy)
				InChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void InChildren<T>(GameObject g, bool includeInactive, List<T> list) {
			list.AddRange(g.GetComponents<T>());
			foreach (Transform c in g.tr.children)
				if (includeInactive || c.go.active)
					InChildren(c.go, includeInactive, list);
		}

		public static GameObject Find(string name) { return Player.FindObject(name); }
	}

	public class Component : Object {
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		// Called once when added with AddComponent (not when copied by Instantiate).
		internal virtual void OnAdded() { }
	}

	public class Behaviour : Component {
		[SerializeField] bool enabledValue = true;
		/// <summary>
		/// Setting enabled only flips the flag in this stub; Unity also calls OnEnable or OnDisable
		/// on a script of an active object when the value changes.
		/// </summary>
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
	}
}

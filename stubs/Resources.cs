// Stand-in for the Unity engine: renders nothing. Resources read from Application.dataPath/Resources:
// <path>.prefab.xml (GameObject), <path>.png (Sprite or Texture2D), <path>.wav (AudioClip), <path>.txt (TextAsset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace UnityEngine {
	public static class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] extensions = { ".prefab.xml", ".png", ".wav", ".txt" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Does nothing in this stub, while Unity frees assets that are no longer referenced.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		internal static void ClearCache() { cache.Clear(); }

		// The asset of the first kind that the type takes and that has a file: prefab, sprite
		// (or texture), clip, text. A component type gives that component of the prefab.
		public static Object Load(string path, Type systemTypeInstance) {
			Type type = systemTypeInstance;
			path = path.Replace('\\', '/').Trim('/');
			try {
				if (typeof(Component).IsAssignableFrom(type)) {
					GameObject g = Load(path, typeof(GameObject)) as GameObject;
					return g == null ? null : g.GetComponent(type);
				}
				if (type.IsAssignableFrom(typeof(GameObject)) && Exists(path + ".prefab.xml"))
					return Cached(path, "prefab");
				if ((type == typeof(Texture2D) || type == typeof(Texture)) && Exists(path + ".png"))
					return Cached(path, "texture");
				// Any .png becomes a Sprite here, with the full rect, a centred pivot and 100
				// pixels per unit, whereas Unity gives a Sprite only when the texture was imported
				// as one, with its import settings.
				if (type.IsAssignableFrom(typeof(Sprite)) && Exists(path + ".png"))
					return Cached(path, "sprite");
				// Only .wav files load as clips here, while Unity also imports formats such as
				// .mp3 and .ogg.
				if (type.IsAssignableFrom(typeof(AudioClip)) && Exists(path + ".wav"))
					return Cached(path, "clip");
				// Only .txt files load as TextAssets here, while Unity also accepts extensions
				// such as .bytes, .json, .xml and .csv.
				if (type.IsAssignableFrom(typeof(TextAsset)) && Exists(path + ".txt"))
					return Cached(path, "text");
			} catch (Exception e) {
				Debug.LogError("Resources.Load(" + path + "): " + e.Message);
			}
			return null;
		}

		// Every asset of the type directly in the folder, sorted by name.
		public static T[] LoadAll<T>(string path) where T : Object {
			List<T> list = new List<T>();
			path = path.Replace('\\', '/').Trim('/');
			string dir = File(path);
			if (!Directory.Exists(dir))
				return list.ToArray();
			foreach (string f in Directory.GetFiles(dir))
				foreach (string ext in extensions)
					if (f.EndsWith(ext)) {
						string n = Path.GetFileName(f);
						T o = Load<T>((path.Length == 0 ? "" : path + "/") + n.Substring(0, n.Length - ext.Length));
						if (o != null && !list.Contains(o))
							list.Add(o);
						break;
					}
			list.Sort(delegate(T a, T b) { return string.CompareOrdinal(a.name, b.name); });
			return list.ToArray();
		}

		static string File(string relative) { return Path.Combine(Path.Combine(Application.dataPath, "Resources"), relative); }
		static bool Exists(string relative) { return System.IO.File.Exists(File(relative)); }

		// One object for each file and kind, until Player.Reset.
		static Object Cached(string path, string kind) {
			string key = path + "|" + kind, name = path.Substring(path.LastIndexOf('/') + 1);
			Object o;
			if (cache.TryGetValue(key, out o) && o)
				return o;
			if (kind == "prefab") {
				o = Prefabs.Load(File(path + ".prefab.xml"), name);
			} else if (kind == "texture") {
				Texture2D t = new Texture2D(1, 1);
				if (!t.LoadImage(System.IO.File.ReadAllBytes(File(path + ".png"))))
					throw new FormatException("not a PNG image that can be read");
				o = t;
			} else if (kind == "sprite") {
				Texture2D t = (Texture2D)Cached(path, "texture");
				o = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f), 100f);
			} else if (kind == "clip") {
				o = AudioClip.FromWav(System.IO.File.ReadAllBytes(File(path + ".wav")));
			} else {
				o = new TextAsset(System.IO.File.ReadAllBytes(File(path + ".txt")));
			}
			if (kind != "prefab")
				o.name = name;
			cache[key] = o;
			return o;
		}
	}

	// Prefab XML: <GameObject name= active= position= scale= rotation= tag=> holding child
	// <GameObject>s and components, each an element named by its type, whose attributes set members.
	static class Prefabs {
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static int indexedAssemblies;

		internal static GameObject Load(string file, string defaultName) {
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return Build(doc.DocumentElement, null, defaultName, file);
		}

		static GameObject Build(XmlElement e, Transform parent, string defaultName, string file) {
			string v = e.GetAttribute("name");
			GameObject g = new GameObject(v.Length > 0 ? v : defaultName, false);
			if (!(parent is null))
				g.transform.SetParent(parent);
			if ((v = e.GetAttribute("position")).Length > 0)
				g.transform.localPosition = (Vector3)Convert(v, typeof(Vector3));
			if ((v = e.GetAttribute("scale")).Length > 0)
				g.transform.localScale = (Vector3)Convert(v, typeof(Vector3));
			if ((v = e.GetAttribute("rotation")).Length > 0)
				g.transform.localEulerAngles = (Vector3)Convert(v, typeof(Vector3));
			if ((v = e.GetAttribute("tag")).Length > 0)
				g.tag = v;
			if ((v = e.GetAttribute("active")).Length > 0)
				g.active = (bool)Convert(v, typeof(bool));
			foreach (XmlNode n in e.ChildNodes) {
				if (!(n is XmlElement))
					continue;
				Type t = n.Name == "GameObject" ? null : FindType(n.Name);
				if (n.Name == "GameObject")
					Build((XmlElement)n, g.transform, "GameObject", file);
				else if (t == null)
					Debug.LogError(file + ": no component type " + n.Name + " (in " + g.name + ")");
				else
					Fill(g.AddComponent(t), (XmlElement)n);
			}
			return g;
		}

		// A component type by simple name in any loaded assembly, the global namespace first.
		static Type FindType(string name) {
			Type t;
			Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
			if (!types.TryGetValue(name, out t) && all.Length != indexedAssemblies) {
				indexedAssemblies = all.Length;
				foreach (Assembly a in all) {
					Type[] list;
					try {
						list = a.GetTypes();
					} catch (ReflectionTypeLoadException ex) {
						list = ex.Types;
					}
					foreach (Type x in list)
						if (x != null && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters && (x.Namespace == null || !types.ContainsKey(x.Name)))
							types[x.Name] = x;
				}
				types.TryGetValue(name, out t);
			}
			return t;
		}

		// Attributes set members from text; child elements set members holding serializable classes or lists of them.
		static void Fill(object target, XmlElement e) {
			foreach (XmlAttribute a in e.Attributes)
				Set(target, a.Name, a.Value, null);
			foreach (XmlNode n in e.ChildNodes)
				if (n is XmlElement)
					Set(target, n.Name, null, (XmlElement)n);
		}

		static void Set(object target, string name, string text, XmlElement child) {
			FieldInfo f = null;
			PropertyInfo p = null;
			for (Type t = target.GetType(); t != null && f == null && p == null; t = t.BaseType) {
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				f = t.GetField(name, all);
				p = f == null ? t.GetProperty(name, all) : null;
				if (p != null && !p.CanWrite)
					p = null;
			}
			try {
				if (f == null && p == null)
					throw new MissingMemberException("no such member");
				Type type = f != null ? f.FieldType : p.PropertyType;
				object value = child == null ? Convert(text, type)
					: FromElement(child, type, f != null ? f.GetValue(target) : p.CanRead ? p.GetValue(target, null) : null);
				if (f != null)
					f.SetValue(target, value);
				else
					p.SetValue(target, value, null);
			} catch (Exception ex) {
				Debug.LogError("Prefab: cannot set " + target.GetType().Name + "." + name + ": " + ex.Message);
			}
		}

		static object FromElement(XmlElement e, Type type, object current) {
			Type elem = ElementType(type);
			if (elem == null) {
				object obj = current ?? Activator.CreateInstance(type, true);
				Fill(obj, e);
				return obj;
			}
			ArrayList items = new ArrayList();
			foreach (XmlNode n in e.ChildNodes)
				if (n is XmlElement) {
					object item = Activator.CreateInstance(elem, true);
					Fill(item, (XmlElement)n);
					items.Add(item);
				}
			return Collection(type, elem, items);
		}

		static Type ElementType(Type t) {
			if (t.IsArray)
				return t.GetElementType();
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static object Collection(Type type, Type elem, ArrayList items) {
			if (type.IsArray)
				return items.ToArray(elem);
			IList l = (IList)Activator.CreateInstance(type);
			foreach (object o in items)
				l.Add(o);
			return l;
		}

		static readonly char[] space = { ' ', '\t', '\r', '\n' };

		// Numbers, bools, enums by name, vectors and colours as numbers, assets by Resources path.
		static object Convert(string s, Type t) {
			Type elem = ElementType(t);
			string[] parts = s.Split(space, StringSplitOptions.RemoveEmptyEntries);
			s = s.Trim();
			if (t == typeof(string))
				return s;
			if (elem != null) {
				ArrayList items = new ArrayList();
				foreach (string part in parts)
					items.Add(Convert(part, elem));
				return Collection(t, elem, items);
			}
			if (t.IsEnum)
				return Enum.Parse(t, s, true);
			if (t == typeof(bool))
				return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			if (t.IsPrimitive)
				return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
			if (t == typeof(Material))
				return new Material(s);
			if (t == typeof(Font))
				return new Font(s);
			if (typeof(Object).IsAssignableFrom(t)) {
				Object o = s.Length == 0 ? null : Resources.Load(s, t);
				if (o == null && s.Length > 0)
					Debug.LogWarning("Prefab: no " + t.Name + " asset " + s);
				return o;
			}
			float[] n = new float[4];
			for (int i = 0; i < parts.Length && i < 4; i++)
				n[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
			if (t == typeof(Vector2))
				return new Vector2(n[0], n[1]);
			if (t == typeof(Vector3))
				return new Vector3(n[0], n[1], n[2]);
			if (t == typeof(Quaternion))
				return Quaternion.Euler(n[0], n[1], n[2]);
			if (t == typeof(Color))
				return new Color(n[0], n[1], n[2], parts.Length > 3 ? n[3] : 1f);
			if (t == typeof(Rect))
				return new Rect(n[0], n[1], n[2], n[3]);
			throw new FormatException("cannot read a " + t.Name + " from text");
		}
	}
}

// Stand-in for the Unity engine: renders nothing. Sprites, renderers, materials and other assets as data only.
using System.Text;

namespace UnityEngine {
	public class Sprite : Object {
		Texture2D tex;
		Rect r;
		Vector2 pv;
		float ppu = 100f;

		Sprite() { }
		public Texture2D texture { get { return tex; } }
		public Rect rect { get { return r; } }
		public Vector2 pivot { get { return pv; } }   // in pixels from the rect's bottom left
		public float pixelsPerUnit { get { return ppu; } }

		// In units, around the pivot.
		public Bounds bounds { get { return new Bounds(new Vector3((r.width * 0.5f - pv.x) / ppu, (r.height * 0.5f - pv.y) / ppu, 0f), new Vector3(r.width / ppu, r.height / ppu, 0f)); } }

		// pivot from 0 to 1 across the rect.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
			Sprite s = new Sprite();
			s.tex = texture;
			s.r = rect;
			s.pv = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.ppu = pixelsPerUnit;
			s.name = IsNull(texture) ? "" : texture.name;
			return s;
		}

		// The rect's corners in local units around the pivot.
		internal Vector2[] Corners(bool flipX) {
			float x0 = -pv.x / ppu, x1 = (r.width - pv.x) / ppu, y0 = -pv.y / ppu, y1 = (r.height - pv.y) / ppu, f = flipX ? -1f : 1f;
			return new Vector2[] { new Vector2(x0 * f, y0), new Vector2(x1 * f, y0), new Vector2(x1 * f, y1), new Vector2(x0 * f, y1) };
		}
	}

	public class Renderer : Component {
		[SerializeField] string layerName = "Default";
		[SerializeField] int order;
		[SerializeField] Material mat;
		[SerializeField] bool enabledValue = true;

		public string sortingLayerName { get { return layerName; } set { layerName = value; } }
		public int sortingOrder { get { return order; } set { order = value; } }
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public Material material { get { return mat ?? (mat = new Material("Default")); } set { mat = value; } }
		/// <summary>
		/// A zero-size box at the position in this stub, whereas Unity gives bounds that enclose
		/// the rendered geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer {
		[SerializeField] Sprite spriteValue;
		[SerializeField] Color colorValue = Color.white;
		[SerializeField] bool flip;

		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
		public Color color { get { return colorValue; } set { colorValue = value; } }
		public bool flipX { get { return flip; } set { flip = value; } }

		// The sprite's rect in world units: its size times lossyScale, placed by its pivot.
		public override Bounds bounds { get { return spriteValue == null ? base.bounds : transform.WorldBounds(spriteValue.Corners(flip)); } }
	}

	public class Material : Object {
		public Color color = Color.white;
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	public class Font : Object {
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public class Texture : Object {
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture3D : Texture {
		public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain) { w = width; h = height; }
	}

	public class TextAsset : Object {
		readonly byte[] data;
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text { get { return new System.IO.StreamReader(new System.IO.MemoryStream(data), Encoding.UTF8).ReadToEnd(); } }
	}

	public class Animator : Behaviour {
		string state;
		/// <summary>
		/// Only records the state name; no animation plays or updates anything, unlike Unity.
		/// </summary>
		public void Play(string stateName) { state = stateName; }
		public string playedState { get { return state; } }   // host side (not Unity API): the last state played
	}
}

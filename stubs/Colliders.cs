// Stand-in for the Unity engine: renders nothing. 2D colliders as shapes for point tests, and the camera.
namespace UnityEngine {
	public class Collider2D : Behaviour {
		[SerializeField] Vector2 offsetValue;
		public Vector2 offset { get { return offsetValue; } set { offsetValue = value; } }
		internal virtual Vector2[] Outline() { return new Vector2[0]; }   // in local units, before the offset
		internal virtual bool Inside(Vector2 local) { return false; }

		// The point is taken into local space (inverse of position, rotation and lossyScale).
		public bool OverlapPoint(Vector2 point) {
			return enabled && gameObject.activeInHierarchy && Inside((Vector2)transform.InverseTransformPoint(point) - offsetValue);
		}

		public Bounds bounds {
			get {
				Vector2[] o = Outline();
				for (int i = 0; i < o.Length; i++)
					o[i] += offsetValue;
				return transform.WorldBounds(o);
			}
		}

		// The corners of the sprite on this object's SpriteRenderer, or null.
		internal Vector2[] SpriteCorners() {
			SpriteRenderer r = GetComponent<SpriteRenderer>();
			return r == null || r.sprite == null ? null : r.sprite.Corners(r.flipX);
		}
	}

	public class BoxCollider2D : Collider2D {
		[SerializeField] Vector2 sizeValue = Vector2.one;
		public Vector2 size { get { return sizeValue; } set { sizeValue = value; } }

		// Takes the size (and centre) of the sprite on the same object, else 1 x 1.
		internal override void OnAdded() {
			Vector2[] c = SpriteCorners();
			if (c != null) {
				sizeValue = new Vector2(Mathf.Abs(c[2].x - c[0].x), c[2].y - c[0].y);
				offset = (c[2] + c[0]) * 0.5f;
			}
		}

		internal override Vector2[] Outline() {
			Vector2 e = sizeValue * 0.5f;
			return new Vector2[] { -e, new Vector2(e.x, -e.y), e, new Vector2(-e.x, e.y) };
		}

		internal override bool Inside(Vector2 p) { return Mathf.Abs(p.x) <= Mathf.Abs(sizeValue.x) * 0.5f && Mathf.Abs(p.y) <= Mathf.Abs(sizeValue.y) * 0.5f; }
	}

	public class PolygonCollider2D : Collider2D {
		[SerializeField] Vector2[] pointsValue = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		public Vector2[] points { get { return (Vector2[])pointsValue.Clone(); } set { pointsValue = (Vector2[])value.Clone(); } }
		internal override Vector2[] Outline() { return points; }

		// The outline is the sprite's rect: four corners around the pivot.
		internal override void OnAdded() { pointsValue = SpriteCorners() ?? pointsValue; }

		internal override bool Inside(Vector2 p) {
			bool inside = false;
			Vector2[] v = pointsValue;
			for (int i = 0, j = v.Length - 1; i < v.Length; j = i++)
				if ((v[i].y > p.y) != (v[j].y > p.y) && p.x < (v[j].x - v[i].x) * (p.y - v[i].y) / (v[j].y - v[i].y) + v[i].x)
					inside = !inside;
			return inside;
		}
	}

	// Orthographic: the screen's height shows 2 x orthographicSize units around the camera.
	public class Camera : Behaviour {
		[SerializeField] bool ortho = true;
		[SerializeField] float size = 5f;

		public bool orthographic { get { return ortho; } set { ortho = value; } }
		public float orthographicSize { get { return size; } set { size = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first active camera on an object tagged MainCamera.
		public static Camera main {
			get {
				foreach (GameObject g in Player.ActiveObjects()) {
					Camera c = g.tag == "MainCamera" ? g.GetComponent<Camera>() : null;
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 cam = transform.position;
			float k = Screen.height / (2f * size);
			return new Vector3(Screen.width * 0.5f + (p.x - cam.x) * k, Screen.height * 0.5f + (p.y - cam.y) * k, p.z - cam.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 cam = transform.position;
			float k = 2f * size / Screen.height;
			return new Vector3(cam.x + (p.x - Screen.width * 0.5f) * k, cam.y + (p.y - Screen.height * 0.5f) * k, cam.z + p.z);
		}
	}
}

// Stand-in for the Unity engine: renders nothing. Transform: the hierarchy, local and world placement.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }
		/// <summary>
		/// Setting parent goes through SetParent and so keeps the local values. In Unity, both this
		/// setter and SetParent(parent) keep the world position by default.
		/// </summary>
		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		// Keeps the local position, rotation and scale.
		public void SetParent(Transform parent) {
			if (ReferenceEquals(parent, parentT))
				return;
			if (parentT is null)
				Player.RemoveRoot(go);
			else
				parentT.children.Remove(this);
			parentT = parent;
			if (!(parent is null)) {
				parent.children.Add(this);
				go.SetInScene(parent.go.inScene);
			} else if (go.inScene) {
				Player.AddRoot(go);
			}
			Player.AwakeTree(go);
		}

		// A child by name, or a path of child names separated by '/'; inactive ones too.
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/'))
				if (part.Length > 0 && !(t is null))
					t = t.children.Find(delegate(Transform c) { return c.go.name == part; });
			return t;
		}

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT is null ? ls : Vector3.Mul(parentT.lossyScale, ls); } }

		public Vector3 position {
			get { return parentT is null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT is null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentT is null ? lr : parentT.rotation * lr; }
			set { lr = (parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value).Normalized(); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 q = lr * Vector3.Mul(ls, p) + lp;
			return parentT is null ? q : parentT.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			p = Quaternion.Inverse(lr) * ((parentT is null ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// The world-space box around local points of the XY plane.
		internal Bounds WorldBounds(Vector2[] points) {
			Vector3 min = position, max = min;
			for (int i = 0; i < points.Length; i++) {
				Vector3 w = TransformPoint(points[i]);
				min = i == 0 ? w : new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
				max = i == 0 ? w : new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}
}

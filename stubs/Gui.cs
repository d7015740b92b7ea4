// Stand-in for the Unity engine: renders nothing. Immediate-mode GUI: labels are recorded, text is measured.
namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIContent {
		public string text;
		public GUIContent() : this("") { }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState {
		public Color textColor = Color.white;
	}

	// A character is 0.5 x fontSize wide and a line 1.2 x fontSize high (fontSize 0 means 14).
	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public bool wordWrap;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();

		float Size() { return fontSize > 0 ? fontSize : 14f; }
		static string[] Lines(GUIContent content) { return (content == null || content.text == null ? "" : content.text).Split('\n'); }

		public Vector2 CalcSize(GUIContent content) {
			string[] lines = Lines(content);
			int longest = 0;
			foreach (string l in lines)
				longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * 0.5f * Size(), lines.Length * 1.2f * Size());
		}

		// Lines wrap at spaces by the width when wordWrap; a word too long for a line is cut.
		public float CalcHeight(GUIContent content, float width) {
			int n = 0, perLine = Mathf.Max(1, Mathf.FloorToInt(width / (0.5f * Size()) + 1e-4f));
			foreach (string line in Lines(content)) {
				int used = 0;
				n++;
				foreach (string word in wordWrap && width > 0f ? line.Split(' ') : new string[0]) {
					int len = word.Length;
					if (used > 0 && used + 1 + len <= perLine) {
						used += 1 + len;
						continue;
					}
					if (used > 0)
						n++;
					for (; len > perLine; len -= perLine)
						n++;
					used = len;
				}
			}
			return n * 1.2f * Size();
		}
	}

	public class GUISkin {
		public GUIStyle label = new GUIStyle();
		public GUIStyle GetStyle(string styleName) { return label; }   // every name: the one shared style
	}

	public static class GUI {
		public static GUISkin skin = new GUISkin();
		public static int depth;
		public static Color color = Color.white;

		// Draws nothing; the text is recorded for Player.Labels.
		public static void Label(Rect position, string text) { Player.AddLabel(text); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }

		internal static void ResetState() {
			skin = new GUISkin();
			depth = 0;
			color = Color.white;
		}
	}
}

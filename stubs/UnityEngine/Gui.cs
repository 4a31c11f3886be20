// Plain stand-in for the Unity engine: GUI elements (screen pixels, origin bottom left) and the immediate GUI (origin top left).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public class GUIText : Behaviour {
		public string text = string.Empty;
		public int fontSize;
		public Vector2 pixelOffset;
	}

	public class GUITexture : Behaviour {
		public Rect pixelInset;
		public Texture texture;
		/// <summary>
		/// Only pixelInset is tested against the point; Unity also adds the object's transform
		/// position (in viewport space) to place the texture on screen.
		/// </summary>
		public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
	}

	// Each frame's calls are recorded for the host. Button: true in the frame the mouse is released inside it.
	// TextField: the typed text goes to the field last clicked, else the first drawn ('\b' erases a character).
	public static class GUI {
		internal static List<GuiCall> calls = new List<GuiCall>();
		internal static string typed = string.Empty;
		internal static int focus = -1, fields;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static List<GuiCall> Begin() { fields = 0; return calls = new List<GuiCall>(); }
		static Vector2 Mouse { get { return new Vector2(Input.mouse.x, Screen.height - Input.mouse.y); } }
		static void Add(string kind, Rect rect, string text) { calls.Add(new GuiCall { Kind = kind, Rect = rect, Text = text }); }

		public static void Label(Rect position, string text) { Add("Label", position, text); }

		public static bool Button(Rect position, string text) {
			Add("Button", position, text);
			return Input.mouseUp && position.Contains(Mouse);
		}

		public static string TextField(Rect position, string text, int maxLength) {
			int id = fields++;
			if (Input.mouseDown && position.Contains(Mouse)) focus = id;
			if (id == (focus < 0 ? 0 : focus) && typed.Length > 0) {
				StringBuilder s = new StringBuilder(text ?? string.Empty);
				foreach (char ch in typed) {
					if (ch == '\b') { if (s.Length > 0) s.Length--; }
					else if (s.Length < maxLength) s.Append(ch);
				}
				text = s.ToString();
			}
			Add("TextField", position, text);
			return text;
		}
		/// <summary>
		/// The style argument is ignored here, while Unity draws the field with it.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return TextField(position, text, maxLength); }

		public static string TextArea(Rect position, string text) { Add("TextArea", position, text); return text; }

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) {
			Add("Texture", position, image == null ? null : image.name);
		}
	}

	public static class GUIUtility {
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
			Vector3 p = pivotPoint;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), Vector3.one)
				* Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public class GUIStyle {
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public TextClipping clipping;
	}

	public class GUIStyleState {
		public Color textColor;
		public Texture2D background;
	}

	public class RectOffset {
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public enum TextClipping { Overflow, Clip }
}

// Stands in for Unity's rendering, camera, 2D physics and immediate-mode GUI: state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material = new();
		/// <summary>
		/// Bounds here are the transform's position and lossy scale, not the extent of any sprite
		/// or mesh as in Unity.
		/// </summary>
		public Bounds bounds => new(transform.position, transform.lossyScale);
	}

	public sealed class SpriteRenderer : Renderer { }
	public sealed class MeshRenderer : Renderer { }

	public sealed class Material
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Texture : Object { }

	public sealed class Texture2D : Texture { }

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public sealed class Animator : Behaviour
	{
		public string state { get; private set; }
		public void Play(string name) => state = name;
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5.4f;

		public static Camera main {
			get {
				foreach (var g in Engine.all)
					if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}

		float Unit => Screen.height / (2 * orthographicSize);

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			var c = transform.position;
			return new(c.x + (s.x - Screen.width / 2f) / Unit, c.y + (s.y - Screen.height / 2f) / Unit, c.z + s.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			return new((w.x - c.x) * Unit + Screen.width / 2f, (w.y - c.y) * Unit + Screen.height / 2f, w.z - c.z);
		}
	}

	public class Collider2D : Behaviour { }
	public sealed class PolygonCollider2D : Collider2D { }
	public sealed class BoxCollider2D : Collider2D { }

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 p)
		{
			Collider2D best = null;
			float d = float.MaxValue;
			foreach (var g in Engine.all) {
				if (!g.activeInHierarchy || g.GetComponent<Collider2D>() is not Collider2D c || !c.enabled) continue;
				// Each collider counts as its renderer's bounds box, whatever its shape, and among
				// hits the one whose centre is nearest to the point wins; Unity tests the
				// collider's own shape.
				var b = g.renderer?.bounds ?? new Bounds(g.transform.position, g.transform.lossyScale);
				Vector2 lo = b.min, hi = b.max, o = b.center;
				if (p.x < lo.x || p.x > hi.x || p.y < lo.y || p.y > hi.y || Vector2.Distance(p, o) >= d) continue;
				best = c;
				d = Vector2.Distance(p, o);
			}
			return best;
		}
	}

	public sealed class Font : Object { }

	public sealed class GUIStyle
	{
		public int fontSize;
		public bool wordWrap;
	}

	public static class GUI
	{
		static HashSet<string> clicks = new(), now = new();
		static List<string> ls = new(), bs = new();
		public static List<string> Labels { get; private set; } = new();
		public static List<string> Buttons { get; private set; } = new();

		public static void Click(string label) => clicks.Add(label);
		public static bool Button(Rect r, string text) { bs.Add(text); return now.Remove(text); }
		public static void Label(Rect r, string text, GUIStyle style = null) => ls.Add(text);

		internal static void Begin() { now = clicks; clicks = new(); ls = new(); bs = new(); }
		internal static void End() { Labels = ls; Buttons = bs; }
	}
}

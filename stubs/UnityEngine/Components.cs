// Stands in for Unity's engine API (UnityEngine): Camera, Renderer, SpriteRenderer, Material, ParticleSystem, AudioSource, Gizmos, GUI.
using System.Linq;

namespace UnityEngine
{
	// Orthographic by default (size 5), aspect from Screen; the main camera is the first enabled Camera on an active object.
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float aspect => (float)pixelWidth / pixelHeight;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		public static Camera main => Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy)
			.SelectMany(o => o.components.OfType<Camera>()).FirstOrDefault(c => c.enabled && !c.destroyed);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) =>
			transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
		public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { color = source.color; name = source.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[System.NonSerialized] Material own;
		// Like Unity, the first use of .material gives this renderer its own copy.
		public Material material
		{
			get => own ?? (own = sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial));
			set { own = sharedMaterial = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState { public Color textColor = new Color(0, 0, 0, 1); }

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		internal static bool inOnGUI;

		// As in Unity, GUI calls are refused outside OnGUI.
		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (!inOnGUI) throw new System.ArgumentException("You can only call GUI functions from inside OnGUI.");
			Engine.Drawn.Add("label: " + text);
		}
	}
}

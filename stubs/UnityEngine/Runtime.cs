// Stands in for Unity's engine API (UnityEngine): Time, Debug, yield instructions, AnimationCurve, attributes.
using System;
using System.Collections;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime => Engine.FrameStep;
		public static float time => (float)Engine.time;
	}

	public static class Debug
	{
		public static bool developerConsoleVisible { get; set; }
		/// <summary>
		/// Empty here; Unity clears the developer console.
		/// </summary>
		public static void ClearDeveloperConsole() { }
		static string Text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Engine.Log("Log: " + Text(message));
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Engine.Log("Warning: " + Text(message));
		public static void LogError(object message) => Engine.Log("Error: " + Text(message));
		public static void LogException(Exception e) => Engine.Log("Error: " + e);
		/// <summary>
		/// Only adds "line" to Engine.Drawn and ignores the points, colour and duration, in all
		/// three overloads; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) => Engine.Drawn.Add("line");
		public static void DrawLine(Vector3 start, Vector3 end, Color color) => Engine.Drawn.Add("line");
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) => Engine.Drawn.Add("line");
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal bool done;
		internal int lastFrame;
		internal double waitUntil;
		internal Coroutine waitFor;
		internal CustomYieldInstruction waitCustom;
		internal Coroutine() { }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys
		{
			get => (Keyframe[])m_Keys.Clone();
			set { m_Keys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
		}

		// Cubic Hermite between the neighbouring keys, using their tangents; clamped outside the keys.
		public float Evaluate(float t)
		{
			var k = m_Keys;
			if (k.Length == 0) return 0f;
			if (t <= k[0].time) return k[0].value;
			if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < t) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
}

// Stands in for Unity's engine API (UnityEngine): the engine loop (frames, messages, coroutines, Invoke, Destroy, scenes); Engine is the host's and tests' handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameStep { get; set; } = 1f / 60f;
		public static event Action OnReset;
		public static event Action<string> SceneLoaded;
		public static event Action<string> MessageLogged;
		public static bool QuitRequested { get; set; }
		public static bool ActivityIndicatorShown { get; set; }
		public static List<string> Drawn { get; } = new List<string>();

		static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string PersistentDataPath { get => persistentDataPath; set { persistentDataPath = value; PlayerPrefs.Drop(); } }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		sealed class PendingInvoke { public MonoBehaviour owner; public string method; public double due; public float rate; }
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
		static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static double time;
		internal static int frame;
		internal static string pendingScene;

		public static IEnumerable<GameObject> AllGameObjects() => objects.Where(o => !o.destroyed).ToList();
		public static void PressKey(KeyCode key) => keysNext.Add(key);

		public static void RunFrame()
		{
			// Time advances by exactly FrameStep each frame whatever the wall clock does; in Unity
			// the length of a frame follows real time.
			frame++;
			time += FrameStep;
			Drawn.Clear();
			keysDown.Clear(); keysDown.UnionWith(keysNext); keysNext.Clear();

			for (bool more = true; more;)
			{
				more = false;
				foreach (var mb in behaviours.ToArray())
					if (mb.live && !mb.started && !mb.destroyed)
					{
						mb.started = true; more = true;
						var m = FindMethod(mb.GetType(), "Start", 0);
						if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { var e = (IEnumerator)Call(mb, m); if (e != null) StartCoroutine(mb, e); }
						else Call(mb, "Start");
					}
			}
			foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Call(mb, "Update");

			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.due > time + 1e-6) continue;
				if (inv.rate > 0f) inv.due = Math.Max(inv.due + inv.rate, time + 1e-6); else invokes.Remove(inv);
				var m = FindMethod(inv.owner.GetType(), inv.method, 0);
				if (m != null) Call(inv.owner, m); else Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}

			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.lastFrame == frame) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.waitUntil > time + 1e-6 || (co.waitFor != null && !co.waitFor.done) || (co.waitCustom != null && co.waitCustom.keepWaiting)) continue;
				Step(co);
			}
			coroutines.RemoveAll(c => c.done);

			foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
			// OnGUI runs once per frame here, while Unity calls it at least twice per frame, once
			// for the layout event and once for the repaint event, plus once for each input event.
			GUI.inOnGUI = true;
			foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Call(mb, "OnGUI");
			GUI.inOnGUI = false;

			foreach (var d in pendingDestroys.ToArray())
				if (d.due <= time + 1e-6) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
			// Loading a scene here only destroys the root objects not marked keep and raises
			// SceneLoaded; unlike Unity, no objects of the new scene are created, so no Awake,
			// OnEnable or Start follows.
			if (pendingScene != null)
			{
				var scene = pendingScene; pendingScene = null;
				foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
				SceneLoaded?.Invoke(scene);
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 5 && objects.Any(o => !o.destroyed); pass++)
				foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear();
			keysNext.Clear(); keysDown.Clear(); Drawn.Clear();
			time = 0; frame = 0; pendingScene = null; QuitRequested = false; ActivityIndicatorShown = false;
			PlayerPrefs.Drop();
			Debug.developerConsoleVisible = false;
			OnReset?.Invoke();
		}

		internal static void Log(string line) { Console.WriteLine(line); MessageLogged?.Invoke(line); }

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (methodCache.TryGetValue((type, name, args), out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
			return methodCache[(type, name, args)] = found;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			try { return m.Invoke(mb, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}
		internal static void Call(MonoBehaviour mb, string name)
		{
			var m = FindMethod(mb.GetType(), name, 0);
			if (m != null) Call(mb, m);
		}
		internal static bool Send(MonoBehaviour mb, string name, object value)
		{
			var m1 = FindMethod(mb.GetType(), name, 1);
			var m0 = FindMethod(mb.GetType(), name, 0);
			if (m1 != null && (value != null || m0 == null)) { Call(mb, m1, value); return true; }
			if (m0 != null) { Call(mb, m0); return true; }
			return false;
		}
		internal static void Broadcast(string name, object value)
		{
			foreach (var mb in behaviours.ToArray()) if (mb.live && !mb.destroyed) Send(mb, name, value);
		}

		// ---- life cycle ----
		internal static void Refresh(GameObject go)
		{
			foreach (var c in go.components.ToArray()) RefreshComponent(c);
			foreach (var child in go.transform.children.ToArray()) Refresh(child.go);
		}

		internal static void RefreshComponent(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			bool active = mb.go.activeInHierarchy;
			if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			bool run = mb.go.activeInHierarchy && mb.enabled && !mb.destroyed;
			if (run && !mb.live) { mb.live = true; Call(mb, "OnEnable"); }
			else if (!run && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
			if (!mb.go.activeInHierarchy) StopCoroutines(mb, null);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!pendingDestroys.Any(p => ReferenceEquals(p.obj, obj) && p.due <= time + t)) pendingDestroys.Add((obj, time + t));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				void Walk(GameObject g) { all.Add(g); foreach (var c in g.transform.children.ToArray()) Walk(c.go); }
				Walk(go);
				foreach (var g in all) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
				foreach (var g in all) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				go.transform.Detach();
				foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (comp is MonoBehaviour mb)
				{
					if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				comp.go?.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		// ---- coroutines & invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = frame;
			co.waitUntil = 0; co.waitFor = null; co.waitCustom = null;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); if (co.stack.Count == 0) co.done = true; continue; }
				switch (top.Current)
				{
					case WaitForSeconds w: co.waitUntil = time + w.seconds; return;
					case Coroutine c: co.waitFor = c; return;
					case CustomYieldInstruction y: co.waitCustom = y; return;
					case IEnumerator e: co.stack.Push(e); continue;
					default: return;
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in coroutines) if (ReferenceEquals(co.owner, owner) && (routine == null || co.stack.Contains(routine))) co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float t, float rate) => invokes.Add(new PendingInvoke { owner = owner, method = method, due = time + t, rate = rate });
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => ReferenceEquals(i.owner, owner) && i.method == method);
	}
}

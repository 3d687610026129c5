// Stands in for Unity's engine API (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public string name
		{
			get => this is Component c && c.go != null ? c.go.name : _name;
			set { if (this is Component c && c.go != null) c.go.name = value; else _name = value; }
		}

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, position, rotation);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.go;
			if (go != null) go.transform.root.go.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, keep;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			Engine.objects.Add(this);
		}

		internal void Attach(Component c) { c.go = this; components.Add(c); }

		public Transform transform => _transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is accepted here, while Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		public bool activeInHierarchy => !destroyed && activeSelfFlag && (_transform.parent == null || _transform.parent.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || destroyed) return;
			activeSelfFlag = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
			Engine.RefreshComponent(c);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t && !c.destroyed) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var a = Collect<T>(includeInactive, true); return a.Count > 0 ? a[0] : default; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(includeInactive, false).ToArray();

		List<T> Collect<T>(bool includeInactive, bool first)
		{
			var result = new List<T>();
			void Walk(GameObject g)
			{
				if (!includeInactive && !g.activeInHierarchy) return;
				foreach (var c in g.components) if (c is T t && !c.destroyed) { result.Add(t); if (first) return; }
				foreach (var child in g.transform.children.ToArray()) { Walk(child.go); if (first && result.Count > 0) return; }
			}
			Walk(this);
			return result;
		}

		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) received |= Engine.Send(mb, methodName, null);
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName)
		{
			bool received = false;
			foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) received |= Engine.Send(mb, methodName, null);
			if (!received) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get => enabledFlag;
			set { if (enabledFlag == value) return; enabledFlag = value; if (go != null) Engine.RefreshComponent(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.FindMethod(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
	}
}

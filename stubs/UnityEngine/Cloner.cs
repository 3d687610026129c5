// Stands in for Unity's engine API (UnityEngine): Object.Instantiate's cloning of a GameObject hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// Any object other than a GameObject or component gets a shallow copy of every
				// field, private and [NonSerialized] ones included, so lists and class instances
				// stay shared with the original; Unity's Instantiate copies only the serialized
				// data.
				var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				for (var t = original.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(Fields)) f.SetValue(copy, f.GetValue(original));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(srcGo, map);
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform)) CopyComponent(src, (Component)pair.Value, map);
			root.name = srcGo.name + "(Clone)";
			root.transform.position = position ?? srcGo.transform.position;
			root.transform.rotation = rotation ?? srcGo.transform.rotation;
			Engine.Refresh(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, activeSelfFlag = src.activeSelfFlag };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				if (n is MonoBehaviour mb) Engine.behaviours.Add(mb);
				map[c] = n;
			}
			foreach (var child in src.transform.children)
			{
				var cc = CloneTree(child.go, map);
				cc.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
			bool script = src is MonoBehaviour;
			var stop = script ? typeof(MonoBehaviour) : typeof(Behaviour);
			for (var t = src.GetType(); t != stop && t != typeof(Component) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					if (script && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || script && !Serializable(f.FieldType)) continue;
					f.SetValue(dst, script ? Copy(f.GetValue(src), map, 0) : Remap(f.GetValue(src), map));
				}
		}

		static object Remap(object v, Dictionary<object, object> map) => v is Object && map.TryGetValue(v, out var m) ? m : v;

		// Unity serializes: primitives, enums, strings, engine objects, engine value types, AnimationCurve, [Serializable] types, arrays and List<T> of these.
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableElement(t.GetGenericArguments()[0]);
			return SerializableElement(t);
		}
		static bool SerializableElement(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(AnimationCurve)
			|| t.IsValueType && t.Namespace == "UnityEngine"
			|| !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& !(t.Namespace ?? "").StartsWith("System");

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			// A null array, list or [Serializable] class field stays null in the clone here,
			// whereas Unity's serializer gives the clone an empty array or list, or a new instance
			// of the class.
			if (v == null) return null;
			var t = v.GetType();
			if (v is Object) return Remap(v, map);
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
			if (v is AnimationCurve curve) return new AnimationCurve(curve.keys);
			if (depth > 7) return null;
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) n.Add(Copy(e, map, depth + 1));
				return n;
			}
			var o = t.IsValueType || t.GetConstructor(Fields, null, Type.EmptyTypes, null) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
			for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (var f in bt.GetFields(Fields))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
						f.SetValue(o, Copy(f.GetValue(v), map, depth + 1));
			return o;
		}
	}
}

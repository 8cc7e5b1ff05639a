// Stand-in for UnityEngine.Object: identity, null-on-destroy, Destroy and Instantiate, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		[NonSerialized] readonly int instanceId = nextId++;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>Destruction happens at the end of the current frame, as in Unity.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) EngineLoop.QueueDestroy(obj);
		}

		/// <summary>
		/// Unity exposes DestroyImmediate publicly; here only engine code can call it.
		/// </summary>
		internal static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.DestroyNow();
			else obj.destroyed = true;
		}

		/// <summary>A copy at the original's world pose.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return Clone(original, null);
		}

		/// <summary>A copy under the parent, keeping the original's local pose.</summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Clone(original, parent);
		}

		// ---- cloning ----

		static T Clone<T>(T original, Transform parent) where T : Object
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			// Unity can also instantiate other Objects such as ScriptableObjects; here anything
			// that is neither a GameObject nor a component throws.
			if (sourceRoot == null) throw new ArgumentException("Only game objects and components can be instantiated here.");

			var map = new Dictionary<Object, Object>();
			GameObject copyRoot = CopyTree(sourceRoot, map);
			copyRoot.name = sourceRoot.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}

			Transform t = copyRoot.transform;
			Transform src = sourceRoot.transform;
			if (parent != null)
			{
				t.SetParentRaw(parent);
			}
			else
			{
				t.position = src.position;
				t.rotation = src.rotation;
			}
			copyRoot.RefreshState();
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform.GetType(), true);
			map[source] = copy;
			copy.activeSelfRaw = source.activeSelf;
			copy.layer = source.layer;
			Transform st = source.transform, ct = copy.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component cc = copy.AttachRaw(c.GetType());
				map[c] = cc;
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CopyTree(st.GetChild(i).gameObject, map);
				child.transform.SetParentRaw(ct);
				child.transform.localPosition = st.GetChild(i).localPosition;
				child.transform.localRotation = st.GetChild(i).localRotation;
				child.transform.localScale = st.GetChild(i).localScale;
			}
			return copy;
		}

		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			Type stop = from is Component ? (from is MonoBehaviour && from.GetType().Assembly != engineAssembly ? typeof(MonoBehaviour) : typeof(Behaviour)) : typeof(object);
			for (Type t = from.GetType(); t != null && t != stop && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
			if (from is Component c) ((Component)to).enabledRaw = c.enabledRaw;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			bool engine = f.DeclaringType.Assembly == engineAssembly;
			if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsElementType(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(object).Assembly) return false;
			if (t.Assembly == engineAssembly && t.IsValueType) return true;
			return t.IsSerializable && !t.IsAbstract;
		}

		static bool IsElementType(Type t)
		{
			return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			// Null stays null here; for ordinary serialized fields Unity's copy gets an empty
			// string, array or list, or a new instance of a serializable class, in place of null.
			if (value == null) return null;
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
			if (value is UnityEvent ev)
			{
				return ev.CloneWith(x => map.TryGetValue(x, out Object m) ? m : x);
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, result, map);
			return result;
		}
	}
}

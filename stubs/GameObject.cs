// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: hierarchy, activation and the
// messages Unity sends by name, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfRaw = true;
		/// <summary>A prefab asset: never active in the scene, only copied by Instantiate.</summary>
		[NonSerialized] internal bool isAsset;
		readonly Transform m_transform;

		/// <summary>
		/// Any int is kept here, while Unity's layer setter accepts only 0 to 31 and rejects other
		/// values with an error.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is kept here, so an undefined tag is accepted, unlike Unity, whose tag setter
		/// throws when the tag is not defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) : this(name, Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), false)
		{
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
			}
		}

		internal GameObject(string name, Type transformType, bool raw)
		{
			this.name = name;
			m_transform = (Transform)AttachRaw(transformType);
			EngineLoop.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfRaw; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfRaw) return false;
				Transform p = m_transform.parent;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfRaw == value || destroyed) return;
			activeSelfRaw = value;
			RefreshState();
		}

		/// <summary>Brings every component of this object and its children to the state its activation asks for.</summary>
		internal void RefreshState()
		{
			bool active = activeInHierarchy;
			foreach (Component c in components.ToArray())
			{
				c.RefreshState();
			}
			if (!active) EngineLoop.StopCoroutinesOf(this);
			for (int i = 0; i < m_transform.childCount; i++)
			{
				m_transform.GetChild(i).gameObject.RefreshState();
			}
		}

		internal Component AttachRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = AttachRaw(type);
			c.RefreshState();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.isAssetTree) return;
			list.AddRange(go.GetComponents<T>());
			for (int i = 0; i < go.m_transform.childCount; i++) Collect(go.m_transform.GetChild(i).gameObject, list, includeInactive);
		}

		bool isAssetTree { get { return activeSelfRaw && (m_transform.parent == null ? isAsset : m_transform.parent.gameObject.isAssetTree); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					received |= Messages.Send(mb, methodName, value == null ? null : new[] { value });
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			for (int i = m_transform.childCount - 1; i >= 0; i--) m_transform.GetChild(i).gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			activeSelfRaw = false;
			foreach (Component c in components.ToArray()) c.RefreshState();
			EngineLoop.StopCoroutinesOf(this);
			foreach (Component c in components.ToArray()) c.DestroyNow();
			m_transform.SetParentRaw(null);
			destroyed = true;
			EngineLoop.Unregister(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		[NonSerialized] internal bool awoken, isOn, started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

		/// <summary>Behaviours, colliders and renderers can be switched off; other components stay on.</summary>
		[NonSerialized] internal bool enabledRaw = true;

		internal void SetEnabled(bool value)
		{
			if (enabledRaw == value) return;
			enabledRaw = value;
			RefreshState();
		}

		/// <summary>True while the component runs: alive, enabled and on an object active in the hierarchy.</summary>
		internal bool IsRunning { get { return !destroyed && owner.activeInHierarchy && enabledRaw; } }

		internal void RefreshState()
		{
			if (destroyed) return;
			if (owner.activeInHierarchy && !awoken)
			{
				awoken = true;
				EngineAwake();
			}
			bool on = IsRunning;
			if (on && !isOn)
			{
				isOn = true;
				EngineEnable();
			}
			else if (!on && isOn)
			{
				isOn = false;
				EngineDisable();
			}
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			if (isOn)
			{
				isOn = false;
				EngineDisable();
			}
			if (awoken) EngineDestroy();
			destroyed = true;
			owner.components.Remove(this);
			if (this is MonoBehaviour mb) EngineLoop.StopCoroutinesOf(mb);
		}

		/// <summary>Engine hooks: each runs when Unity would send Awake, OnEnable, OnDisable or OnDestroy.</summary>
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }
	}

	public class Behaviour : Component
	{
		public bool enabled { get { return enabledRaw; } set { SetEnabled(value); } }

		public bool isActiveAndEnabled { get { return IsRunning; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(routine); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutinesOf(this); }

		internal override void EngineAwake() { Messages.Send(this, "Awake", null); }
		internal override void EngineEnable() { Messages.Send(this, "OnEnable", null); }
		internal override void EngineDisable() { Messages.Send(this, "OnDisable", null); }
		internal override void EngineDestroy() { Messages.Send(this, "OnDestroy", null); }
	}

	/// <summary>Finds a message by name on the class and then its base classes, private included: the most derived wins.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length > found.GetParameters().Length)) found = m;
				}
				if (found != null) break;
			}
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name) != null; }

		/// <summary>Calls the message; an exception is logged, as Unity does, and the frame goes on.</summary>
		internal static bool Send(MonoBehaviour target, string name, object[] args)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return false;
			object[] pass = m.GetParameters().Length == 0 ? null : new[] { args != null && args.Length > 0 ? args[0] : null };
			try
			{
				object result = m.Invoke(target, pass);
				if (result is IEnumerator routine && target.gameObject.activeInHierarchy) EngineLoop.StartCoroutine(target, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}
	}
}

// Stand-in for UnityEngine.Events (UnityEvent, UnityAction), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners added here stand for the ones a scene sets in the inspector, so Instantiate
	/// copies them and points those whose target lies inside the copy at the copy's object.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> calls = new List<Delegate>();

		public void RemoveAllListeners() { calls.Clear(); }

		internal UnityEventBase CloneWith(Func<Object, Object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (Delegate d in calls)
			{
				Object target = d.Target as Object;
				Object mapped = target != null ? remap(target) : null;
				copy.calls.Add(mapped != null && !ReferenceEquals(mapped, target) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}

// Stand-in for UnityEngine.Events (UnityEvent, UnityAction), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>Listeners added here stand for the ones a scene sets in the inspector, so Instantiate
	/// copies them and points those whose target lies inside the copy at the copy's object.</summary>
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
		}

		internal UnityEvent CloneWith(Func<Object, Object> remap)
		{
			var copy = new UnityEvent();
			foreach (UnityAction call in calls)
			{
				Object target = call.Target as Object;
				Object mapped = target != null ? remap(target) : null;
				copy.calls.Add(mapped != null && !ReferenceEquals(mapped, target) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method) : call);
			}
			return copy;
		}
	}
}

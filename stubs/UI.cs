// Stand-in for UGUI (RectTransform, Selectable, VerticalLayoutGroup, LayoutRebuilder) and the EventSystem, written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>The transform of a UI object; layout sizes are not computed here.</summary>
	public class RectTransform : Transform
	{
	}
}

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		/// <summary>Makes this object the current EventSystem's selection.</summary>
		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null) return;
			system.SetSelectedGameObject(gameObject);
		}
	}

	public class VerticalLayoutGroup : MonoBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		/// <summary>A layout pass: nothing to compute here, but its root must exist.</summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null) throw new ArgumentNullException(nameof(layoutRoot));
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		// Enabled systems, in order of enabling: the first is current.
		static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		[NonSerialized] GameObject selected;

		public static EventSystem current { get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; } }

		public GameObject currentSelectedGameObject { get { return selected == null ? null : selected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			this.selected = selected;
		}

		internal override void EngineEnable()
		{
			enabledSystems.Add(this);
			base.EngineEnable();
		}

		internal override void EngineDisable()
		{
			enabledSystems.Remove(this);
			base.EngineDisable();
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.OnReset += dt => enabledSystems.Clear();
		}
	}
}

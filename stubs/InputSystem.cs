// Stand-in for the Input System package (InputSystem.actions, InputAction) and legacy Input.GetMouseButtonUp, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
	public static class InputSystem
	{
		/// <summary>The project-wide actions: the scripts and the host find the same action by name.</summary>
		public static InputActionAsset actions { get; } = new InputActionAsset();
	}

	public sealed class InputActionAsset
	{
		readonly Dictionary<string, InputAction> byName = new Dictionary<string, InputAction>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Returns the action of that name, making it on the first ask.</summary>
		public InputAction FindAction(string actionNameOrId)
		{
			if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
			if (!byName.TryGetValue(actionNameOrId, out InputAction action))
			{
				action = new InputAction();
				byName[actionNameOrId] = action;
			}
			return action;
		}

		internal bool TryGet(string name, out InputAction action) { return byName.TryGetValue(name, out action); }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.EndOfFrame += dt => InputSystem.actions.EndFrame();
			EngineLoop.OnReset += dt => InputSystem.actions.ResetAll();
		}

		void EndFrame()
		{
			foreach (InputAction a in byName.Values) a.EndFrame();
		}

		// The actions stay (the host may hold them); their state is cleared.
		void ResetAll()
		{
			foreach (InputAction a in byName.Values) a.ResetState();
		}
	}

	/// <summary>A button state and a Vector2 value, both set by the host between frames.</summary>
	public sealed class InputAction
	{
		bool pressed, pressedThisFrame;
		internal bool releasedThisFrame;
		Vector2 value;

		public bool IsPressed() { return pressed; }

		/// <summary>True during the frame after a press, even if the button was let go again before that frame.</summary>
		public bool WasPressedThisFrame() { return pressedThisFrame; }

		/// <summary>The Vector2 the host set (the scripts read Move and Look this way).</summary>
		public T ReadValue<T>() where T : struct
		{
			return (T)(object)value;
		}

		// ---- host side ----

		public void Press()
		{
			if (pressed) return;
			pressed = true;
			pressedThisFrame = true;
		}

		public void Release()
		{
			if (!pressed) return;
			pressed = false;
			releasedThisFrame = true;
		}

		public void SetValue(Vector2 newValue) { value = newValue; }

		internal void EndFrame()
		{
			pressedThisFrame = false;
			releasedThisFrame = false;
		}

		internal void ResetState()
		{
			pressed = pressedThisFrame = releasedThisFrame = false;
			value = Vector2.zero;
		}
	}
}

namespace UnityEngine
{
	/// <summary>The legacy input manager: mouse button N is the action named "MouseN".</summary>
	public static class Input
	{
		public static bool GetMouseButtonUp(int button)
		{
			return InputSystem.InputSystem.actions.TryGet("Mouse" + button, out InputSystem.InputAction a) && a.releasedThisFrame;
		}
	}
}

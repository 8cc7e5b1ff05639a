// Stand-in for Cinemachine (Unity.Cinemachine): virtual cameras, the brain that moves the Camera, orbital follow; written from the game's callers.
using System;
using UnityEngine;

namespace Unity.Cinemachine
{
	/// <summary>Which brains see a camera: a brain follows the cameras whose channel is in its mask (one channel per player's view).</summary>
	[Flags]
	public enum OutputChannels
	{
		Default = 1,
		Channel01 = 2,
		Channel02 = 4,
		Channel03 = 8,
		Channel04 = 16,
	}

	/// <summary>A virtual camera: live while enabled on an active object; the live one enabled last is the active one.</summary>
	public class CinemachineCamera : MonoBehaviour
	{
		public Transform Follow;
		public OutputChannels OutputChannel = OutputChannels.Default;

		static long enableCount;
		[NonSerialized] internal long enabledAt;

		internal override void EngineEnable()
		{
			enabledAt = ++enableCount;
			base.EngineEnable();
		}

		internal static CinemachineCamera Active(OutputChannels mask)
		{
			CinemachineCamera best = null;
			foreach (CinemachineCamera c in EngineLoop.All<CinemachineCamera>())
			{
				if (c.IsRunning && (c.OutputChannel & mask) != 0 && (best == null || c.enabledAt > best.enabledAt)) best = c;
			}
			return best;
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook() { EngineLoop.AfterLateUpdate += Step; }

		// After every LateUpdate: first the virtual cameras take their poses, then the brains follow them.
		static void Step(float dt)
		{
			foreach (CinemachineOrbitalFollow o in EngineLoop.All<CinemachineOrbitalFollow>())
			{
				if (o.IsRunning) o.Place();
			}
			foreach (CinemachineRotateWithFollowTarget r in EngineLoop.All<CinemachineRotateWithFollowTarget>())
			{
				if (r.IsRunning) r.Place();
			}
			foreach (CinemachineBrain b in EngineLoop.All<CinemachineBrain>())
			{
				if (b.IsRunning) b.Step(dt);
			}
		}
	}

	/// <summary>Sits on the Camera's object and puts it at the pose of the active virtual camera, blending when that camera changes.</summary>
	public class CinemachineBrain : MonoBehaviour
	{
		public OutputChannels ChannelMask = (OutputChannels)(-1);
		// Seconds a change of active camera takes; 0 cuts.
		public float BlendTime = 0.5f;

		[NonSerialized] CinemachineCamera live;
		[NonSerialized] Vector3 blendFromPosition;
		[NonSerialized] Quaternion blendFromRotation;
		[NonSerialized] float blendElapsed;

		// A brain that starts (or starts again) cuts to the active camera instead of blending.
		internal override void EngineEnable()
		{
			live = null;
			base.EngineEnable();
		}

		internal void Step(float dt)
		{
			CinemachineCamera active = CinemachineCamera.Active(ChannelMask);
			if (active == null)
			{
				live = null;
				return;
			}
			Transform t = transform;
			if (active != live)
			{
				blendElapsed = live == null ? BlendTime : 0f;
				blendFromPosition = t.position;
				blendFromRotation = t.rotation;
				live = active;
			}
			else
			{
				blendElapsed += dt;
			}
			Vector3 toPosition = live.transform.position;
			Quaternion toRotation = live.transform.rotation;
			if (blendElapsed >= BlendTime)
			{
				t.position = toPosition;
				t.rotation = toRotation;
				return;
			}
			float x = blendElapsed / BlendTime;
			float k = x * x * (3f - 2f * x);
			t.position = Vector3.Lerp(blendFromPosition, toPosition, k);
			t.rotation = Quaternion.Slerp(blendFromRotation, toRotation, k);
		}
	}

	/// <summary>An axis a camera component reads: its value and the value Reset returns it to.</summary>
	[Serializable]
	public class InputAxis
	{
		public float Value;
		public float Center;

		public void Reset() { Value = Center; }
	}

	/// <summary>Orbits its camera's Follow target: yaw HorizontalAxis, pitch VerticalAxis (degrees, positive looks down), distance RadialAxis, looking at the target.</summary>
	public class CinemachineOrbitalFollow : MonoBehaviour
	{
		public InputAxis HorizontalAxis = new InputAxis();
		public InputAxis VerticalAxis = new InputAxis { Value = 17.5f, Center = 17.5f };
		public InputAxis RadialAxis = new InputAxis { Value = 5f, Center = 5f };

		internal void Place()
		{
			CinemachineCamera cam = GetComponent<CinemachineCamera>();
			if (cam == null || cam.Follow == null) return;
			Quaternion orbit = Quaternion.Euler(VerticalAxis.Value, HorizontalAxis.Value, 0f);
			transform.SetPositionAndRotation(cam.Follow.position - orbit * Vector3.forward * RadialAxis.Value, orbit);
		}
	}

	/// <summary>Turns its camera to the rotation of the camera's Follow target (the aim camera follows the aim point this way).</summary>
	public class CinemachineRotateWithFollowTarget : MonoBehaviour
	{
		internal void Place()
		{
			CinemachineCamera cam = GetComponent<CinemachineCamera>();
			if (cam == null || cam.Follow == null) return;
			transform.rotation = cam.Follow.rotation;
		}
	}
}

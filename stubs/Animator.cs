// Stand-in for UnityEngine.Animator: keeps parameters and IK goals and runs the IK pass (no animation clips), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		[NonSerialized] Vector3[] ikPositions = new Vector3[4];
		[NonSerialized] Quaternion[] ikRotations = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
		[NonSerialized] float[] ikPositionWeights = new float[4];
		[NonSerialized] float[] ikRotationWeights = new float[4];

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

		// No state machine consumes triggers here: a set trigger stays set and reads as true through GetBool.
		public void SetTrigger(string name) { bools[name] = true; }

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[(int)goal] = goalPosition; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPositions[(int)goal]; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotations[(int)goal] = goalRotation; }
		public Quaternion GetIKRotation(AvatarIKGoal goal) { return ikRotations[(int)goal]; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikPositionWeights[(int)goal] = Mathf.Clamp01(value); }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return ikPositionWeights[(int)goal]; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { ikRotationWeights[(int)goal] = Mathf.Clamp01(value); }
		public float GetIKRotationWeight(AvatarIKGoal goal) { return ikRotationWeights[(int)goal]; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook() { EngineLoop.AfterLateUpdate += IKPass; }

		// After LateUpdate each running animator sends OnAnimatorIK(0) to the running behaviours on its object.
		static void IKPass(float dt)
		{
			foreach (Animator animator in EngineLoop.All<Animator>())
			{
				if (!animator.IsRunning) continue;
				foreach (MonoBehaviour mb in animator.gameObject.GetComponents<MonoBehaviour>())
				{
					if (mb.started && mb.IsRunning) Messages.Send(mb, "OnAnimatorIK", new object[] { 0 });
				}
			}
		}
	}
}

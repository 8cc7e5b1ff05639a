// Stand-in for UnityEngine.AI.NavMeshAgent: walks straight to its destination (no NavMesh here), written from the game's callers.
using System;

namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;

		[NonSerialized] bool stopped;
		[NonSerialized] bool hasDestination;
		[NonSerialized] Vector3 destination;

		public bool isStopped { get { return stopped; } set { stopped = value; } }

		/// <summary>False, and nothing kept, unless the agent is enabled on an active object.</summary>
		public bool SetDestination(Vector3 target)
		{
			if (!IsRunning) return false;
			destination = target;
			hasDestination = true;
			return true;
		}

		/// <summary>Puts the agent there at once and drops its path.</summary>
		public bool Warp(Vector3 newPosition)
		{
			if (!IsRunning) return false;
			transform.position = newPosition;
			hasDestination = false;
			return true;
		}

		/// <summary>Moves by the offset, stopped or not; the path is kept.</summary>
		public void Move(Vector3 offset)
		{
			if (!IsRunning) return;
			transform.position += offset;
		}

		// A disabled agent leaves the NavMesh and forgets its path.
		internal override void EngineDisable() { hasDestination = false; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook() { EngineLoop.AfterUpdate += Step; }

		static void Step(float dt)
		{
			if (dt <= 0) return;
			foreach (NavMeshAgent agent in EngineLoop.All<NavMeshAgent>())
			{
				if (agent.IsRunning && !agent.stopped && agent.hasDestination) agent.Walk(dt);
			}
		}

		void Walk(float dt)
		{
			Transform t = transform;
			Vector3 from = t.position;
			Vector3 to = Vector3.MoveTowards(from, destination, speed * dt);
			Vector3 flat = new Vector3(to.x - from.x, 0, to.z - from.z);
			t.position = to;
			if (flat.sqrMagnitude > 1e-10f) t.rotation = Quaternion.LookRotation(flat);
			if (to.Equals(destination)) hasDestination = false;
		}
	}
}

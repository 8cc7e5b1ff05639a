// Stand-in for Unity's ParticleSystem: no particles are drawn, only whether the system plays, timed by the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	/// <summary>
	/// Plays from Play (or activation, with playOnAwake) until Stop or deactivation. A looping system (the default)
	/// plays until stopped; one with loop off stops by itself once startLifetime has passed (scaled time).
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		static readonly List<ParticleSystem> active = new List<ParticleSystem>();

		public bool loop = true;
		public bool playOnAwake = true;
		[SerializeField] float m_StartLifetime = 5f;

		[NonSerialized] bool playing;
		[NonSerialized] float age;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.AfterUpdate += Step;
			EngineLoop.OnReset += dt => active.Clear();
		}

		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }

		public bool isPlaying { get { return playing; } }

		public void Play() { Play(true); }

		/// <summary>An already playing system goes on; systems on inactive objects do not start.</summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.playing || !ps.IsRunning) continue;
				ps.playing = true;
				ps.age = 0f;
				active.Add(ps);
			}
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

		/// <summary>Both behaviours end playback at once: there are no live particles to wait for.</summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.Halt();
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		void Halt()
		{
			playing = false;
			age = 0f;
			active.Remove(this);
		}

		internal override void EngineEnable()
		{
			if (playOnAwake) Play(false);
		}

		internal override void EngineDisable() { Halt(); }

		static void Step(float deltaTime)
		{
			foreach (ParticleSystem ps in active.ToArray())
			{
				if (ps.loop) continue;
				ps.age += deltaTime;
				if (ps.age >= ps.startLifetime) ps.Halt();
			}
		}
	}
}

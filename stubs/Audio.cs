// Stand-in for Unity's audio (AudioClip, AudioSource): playback is timed by the frame loop and each start is printed.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		[SerializeField] float m_Length;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (frequency <= 0) throw new ArgumentException("Frequency must be positive.", nameof(frequency));
			return new AudioClip { name = name, m_Length = lengthSamples / (float)frequency };
		}

		/// <summary>Length in seconds.</summary>
		public float length { get { return m_Length; } }

		public bool LoadAudioData() { return true; }
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Raised at each start of playback (Play, or playOnAwake on enable); the line is printed at the frame's end.</summary>
		public static event Action<AudioSource> played;

		// Sources currently playing (paused ones included); stepped once a frame after Update.
		static readonly List<AudioSource> active = new List<AudioSource>();
		// Starts heard this frame: printed at the frame's end, where the game has placed the sound.
		static readonly List<KeyValuePair<AudioSource, float>> startsThisFrame = new List<KeyValuePair<AudioSource, float>>();

		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		[SerializeField] float m_Volume = 1f;

		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] double position;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.AfterUpdate += Step;
			EngineLoop.EndOfFrame += Announce;
			EngineLoop.OnReset += dt => { active.Clear(); startsThisFrame.Clear(); };
		}

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		/// <summary>Playing and not paused.</summary>
		public bool isPlaying { get { return playing && !paused; } }

		/// <summary>Playback position in seconds, within the clip.</summary>
		public float time { get { return (float)position; } }

		/// <summary>Starts the clip from the beginning; does nothing on a disabled source, an inactive object or without a clip.</summary>
		public void Play()
		{
			if (!IsRunning || clip == null) return;
			playing = true;
			paused = false;
			position = 0;
			if (!active.Contains(this)) active.Add(this);
			startsThisFrame.Add(new KeyValuePair<AudioSource, float>(this, volume));
			played?.Invoke(this);
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			position = 0;
			active.Remove(this);
		}

		public void Pause()
		{
			if (playing) paused = true;
		}

		public void UnPause()
		{
			paused = false;
		}

		internal override void EngineEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		internal override void EngineDisable() { Stop(); }

		static void Announce(float deltaTime)
		{
			foreach (var start in startsThisFrame)
			{
				AudioSource s = start.Key;
				if (s) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[sound] {0} volume {1:0.00} at {2}", s.clip.name, start.Value, s.transform.position));
			}
			startsThisFrame.Clear();
		}

		// Time is scaled, as the game's own audio timers (AudioManager, AudioTemplate) count Time.deltaTime against it.
		static void Step(float deltaTime)
		{
			foreach (AudioSource s in active.ToArray())
			{
				if (!s.playing || s.paused) continue;
				float length = s.clip == null ? 0f : s.clip.length;
				s.position += deltaTime;
				if (s.position < length - 1e-6) continue;
				if (s.loop && length > 0f) s.position = Math.Max(0, s.position - length * Math.Floor((s.position + 1e-6) / length));
				else s.Stop();
			}
		}
	}
}

// Stand-in for the Unity engine's player loop: the host calls EngineLoop.RunFrame to run one frame. Also holds
// Time, coroutines and their yield instructions, Debug, Application and SceneManager, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: one frame at a time, scenes registered by name, prefab assets.</summary>
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string pendingScene;

		/// <summary>Services of the engine (physics, navigation, animation, audio, input) join the frame here.</summary>
		internal static event Action<float> PhysicsStep, AfterUpdate, AfterLateUpdate, EndOfFrame, OnReset;

		public static bool quitRequested { get; internal set; }
		public static string activeScene { get; private set; } = "";

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }

		/// <summary>Every live object in the scene, prefab assets included.</summary>
		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		/// <summary>Every live component of a type on the objects, in creation order.</summary>
		public static List<T> All<T>()
		{
			var list = new List<T>();
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components) if (c is T t && !c.destroyed) list.Add(t);
			}
			return list;
		}

		/// <summary>Turns an object built inactive into a prefab asset: active in itself, so that its copies are, but
		/// never in the scene, so none of its own messages run.</summary>
		public static GameObject MakeAsset(GameObject go)
		{
			go.isAsset = true;
			go.SetActive(true);
			return go;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Destroys the current scene's objects at once and builds the named scene.</summary>
		public static void LoadSceneNow(string name)
		{
			pendingScene = null;
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null) go.DestroyNow();
			}
			activeScene = name;
			scenes[name]();
		}

		/// <summary>Clears every object, coroutine and timer: a fresh engine, as when the player starts.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null) go.DestroyNow();
			}
			objects.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			pendingScene = null;
			quitRequested = false;
			Time.Reset();
			OnReset?.Invoke(0);
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) RunFrame(deltaTime);
		}

		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			foreach (MonoBehaviour b in All<MonoBehaviour>())
			{
				if (!b.started && b.IsRunning)
				{
					b.started = true;
					Messages.Send(b, "Start", null);
				}
			}
			PhysicsStep?.Invoke(Time.deltaTime);
			SendToRunning("Update");
			StepCoroutines(false);
			AfterUpdate?.Invoke(Time.deltaTime);
			SendToRunning("LateUpdate");
			AfterLateUpdate?.Invoke(Time.deltaTime);
			StepCoroutines(true);
			foreach (Object o in pendingDestroy.ToArray())
			{
				Object.DestroyImmediate(o);
			}
			pendingDestroy.Clear();
			EndOfFrame?.Invoke(Time.deltaTime);
			if (pendingScene != null) LoadSceneNow(pendingScene);
		}

		static void SendToRunning(string message)
		{
			foreach (MonoBehaviour b in All<MonoBehaviour>())
			{
				if (b.started && b.IsRunning && Messages.Has(b, message)) Messages.Send(b, message, null);
			}
		}

		internal static void QueueDestroy(Object o)
		{
			if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
		}

		internal static void RequestScene(string name)
		{
			if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			pendingScene = name;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c == null) return;
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutinesOf(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)owner) StopCoroutine(c);
		}

		internal static void StopCoroutinesOf(GameObject go)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner.owner == go) StopCoroutine(c);
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.lastFrame == Time.frameCount && !endOfFrame) continue;
				if ((c.wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (c.Ready()) Advance(c);
			}
		}

		static void Advance(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					StopCoroutine(c);
					return;
				}
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						StopCoroutine(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.Wait(y);
				return;
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal bool done;
		internal int lastFrame;
		float until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Wait(object instruction)
		{
			wait = instruction;
			if (instruction is WaitForSeconds s) until = Time.time + s.seconds;
			else if (instruction is WaitForSecondsRealtime r) until = Time.realtimeSinceStartup + r.waitTime;
		}

		internal bool Ready()
		{
			if (wait is WaitForSeconds) return Time.time >= until;
			if (wait is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= until;
			if (wait is Coroutine other) return other.done;
			return true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class WaitForSecondsRealtime
	{
		public float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTime += dt;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		/// <summary>Every line the game logs also goes here, so the host and tests can read it.</summary>
		public static event Action<string> logged;

		static void Write(string line)
		{
			Console.WriteLine(line);
			logged?.Invoke(line);
		}

		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}

	public static class Application
	{
		public static void Quit() { EngineLoop.quitRequested = true; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>The load happens at the end of the frame: the current scene's objects are destroyed and the
		/// scene the host registered under this name is built.</summary>
		public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }
	}
}

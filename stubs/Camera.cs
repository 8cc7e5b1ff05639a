// Stand-in for UnityEngine.Camera and Screen: field of view, viewport rays and the current camera (nothing is drawn), written from the game's callers.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		static long enableCount;
		[NonSerialized] long enabledAt;

		/// <summary>The running camera that was enabled last, or null.</summary>
		public static Camera current
		{
			get
			{
				Camera last = null;
				foreach (Camera c in EngineLoop.All<Camera>())
				{
					if (c.IsRunning && (last == null || c.enabledAt > last.enabledAt)) last = c;
				}
				return last;
			}
		}

		internal override void EngineEnable() { enabledAt = ++enableCount; }

		/// <summary>A ray from the camera's position through a viewport point ((0,0) bottom left, (1,1) top right); z is ignored.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((position.x * 2f - 1f) * tanHalf * aspect, (position.y * 2f - 1f) * tanHalf, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}
}

// Stand-in for UnityEngine.Camera and Screen: field of view, viewport rays and the main camera (nothing is drawn), written from the game's callers.

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>The first running camera whose object is tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get { return EngineLoop.All<Camera>().Find(c => c.IsRunning && c.gameObject.tag == "MainCamera"); }
		}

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

// Stand-in for Unity's math types (Bounds, Ray, LayerMask), written from the game's callers.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center => m_Center;
		public Vector3 extents => m_Extents;
		public Vector3 size => m_Extents * 2f;
		public Vector3 min => m_Center - m_Extents;
		public Vector3 max => m_Center + m_Extents;

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Expand(float amount) { m_Extents += new Vector3(amount, amount, amount) * 0.5f; }
		public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }

		public bool Intersects(Bounds other)
		{
			Vector3 a0 = min, a1 = max, b0 = other.min, b1 = other.max;
			return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
		}

		public Vector3 ClosestPoint(Vector3 point) => Vector3.Min(Vector3.Max(point, min), max);
		public float SqrDistance(Vector3 point) => (ClosestPoint(point) - point).sqrMagnitude;

		public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
		public override bool Equals(object other) => other is Bounds b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);

		public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
	}

	[Serializable]
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin => m_Origin;
		public Vector3 direction => m_Direction;

		public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
	}

	[Serializable]
	public struct LayerMask
	{
		/// <summary>
		/// Unlike Unity, whose layer names come from the project's layer settings and cannot be set
		/// while running, names here are unset apart from layer 0 until SetLayerName gives them.
		/// </summary>
		public static readonly string[] layerNames = CreateNames();

		static string[] CreateNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			return names;
		}

		int m_Mask;

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static void SetLayerName(int layer, string name)
		{
			if (layer < 0 || layer >= layerNames.Length) throw new ArgumentOutOfRangeException(nameof(layer));
			layerNames[layer] = name;
		}

		public override string ToString() => m_Mask.ToString();
	}
}

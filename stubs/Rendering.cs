// Stand-in for Unity's meshes and renderers (Mesh, MeshFilter, Renderer, MeshRenderer, LineRenderer, Material, Gizmos): data and bounds, no drawing.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] Vector3[] m_Normals = new Vector3[0];
		[SerializeField] int[] m_Triangles = new int[0];
		[SerializeField] Bounds m_Bounds;

		// The arrays are copied in and out, as Unity's are.
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }

		/// <summary>Setting the triangles also recalculates the bounds.</summary>
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value == null ? new int[0] : (int[])value.Clone();
				if (t.Length % 3 != 0) throw new ArgumentException("The number of supplied triangle indices must be a multiple of 3.");
				foreach (int i in t)
				{
					if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Some indices are referencing out of bounds vertices.");
				}
				m_Triangles = t;
				RecalculateBounds();
			}
		}

		public Bounds bounds { get { return m_Bounds; } }

		static Vector3[] Copy(Vector3[] v) { return v == null ? new Vector3[0] : (Vector3[])v.Clone(); }

		/// <summary>Each vertex gets the average of the normals of the triangles using it (front faces wind clockwise).</summary>
		public void RecalculateNormals()
		{
			var sum = new Vector3[m_Vertices.Length];
			for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
			{
				int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
				if (Math.Max(a, Math.Max(b, c)) >= m_Vertices.Length) continue;
				Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]).normalized;
				sum[a] += n;
				sum[b] += n;
				sum[c] += n;
			}
			for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
			m_Normals = sum;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = default(Bounds);
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>Nothing reads tangents here.</summary>
		public void RecalculateTangents() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// <summary>The same mesh as sharedMesh: edits through it are not kept apart from other users.</summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled { get { return enabledRaw; } set { SetEnabled(value); } }

		/// <summary>World-space box around what is drawn, axis aligned.</summary>
		public Bounds bounds { get { return WorldBounds(); } }

		/// <summary>The MeshFilter's mesh bounds; without a mesh, a unit cube at the origin stands in for the placeholder art.</summary>
		Bounds WorldBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			Vector3 c = local.center, e = local.extents;
			Bounds world = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				var corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				world.Encapsulate(transform.TransformPoint(c + corner));
			}
			return world;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
	}

	/// <summary>Editor drawing only: nothing is drawn here.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

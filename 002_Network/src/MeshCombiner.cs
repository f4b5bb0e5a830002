using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One mesh built from many small pieces (chip stack meshes), drawn with one material; each piece
/// keeps its vertex range so it can be moved, rotated and re-indexed (tangents) on its own.
/// </summary>
public class MeshCombiner : MonoBehaviour
{
	/// <summary>
	/// A piece of a combined mesh: its vertices are the range [m_Start, m_Start + m_Count).
	/// </summary>
	public class MeshPiece
	{
		private readonly MeshCombiner m_Combiner;
		private readonly int m_Start;
		private readonly int m_Count;
		private Vector3 m_Position;

		public MeshPiece(MeshCombiner _Combiner, int _Start, int _Count, Vector3 _Position)
		{
			m_Combiner = _Combiner;
			m_Start = _Start;
			m_Count = _Count;
			m_Position = _Position;
			InitPos = _Position;
		}

		/// <summary>The stack that uses the piece; null while it is free.</summary>
		public ChipCreatorManager.ChipStack Owner { get; set; }

		/// <summary>Position the piece was built at.</summary>
		public Vector3 InitPos { get; private set; }

		/// <summary>Moving the piece moves its vertices.</summary>
		public Vector3 Position
		{
			get { return m_Position; }
			set
			{
				Vector3 delta = value - m_Position;
				m_Position = value;
				Vector3[] vertices = m_Combiner.m_Vertices;
				for (int i = m_Start; i < m_Start + m_Count; i++)
					vertices[i] += delta;
				m_Combiner.Apply();
			}
		}

		public Material Material
		{
			get { return m_Combiner.Material; }
		}

		/// <summary>The piece's vertices in world space.</summary>
		public Vector3[] WCSVertices
		{
			get
			{
				Vector3[] result = new Vector3[m_Count];
				for (int i = 0; i < m_Count; i++)
					result[i] = m_Combiner.transform.TransformPoint(m_Combiner.m_Vertices[m_Start + i]);
				return result;
			}
		}

		/// <summary>
		/// Tangents are not part of the uploaded mesh (see m_Tangents), so the mesh is not rebuilt.
		/// </summary>
		public void ModifyTangents(Vector4[] _Tangents)
		{
			for (int i = 0; i < m_Count && i < _Tangents.Length; i++)
				m_Combiner.m_Tangents[m_Start + i] = _Tangents[i];
		}

		/// <summary>Rotates the piece's vertices by the Euler angles _Euler around its position.</summary>
		public void Rotate(Vector3 _Euler)
		{
			Quaternion rotation = Quaternion.Euler(_Euler);
			for (int i = m_Start; i < m_Start + m_Count; i++)
				m_Combiner.m_Vertices[i] = m_Position + rotation * (m_Combiner.m_Vertices[i] - m_Position);
			m_Combiner.Apply();
		}

		public void SetLayer(int _Layer)
		{
			m_Combiner.gameObject.layer = _Layer;
		}
	}

	private Vector3[] m_Vertices = new Vector3[0];
	private Vector3[] m_Normals = new Vector3[0];
	private Vector2[] m_UVs = new Vector2[0];
	/// <summary>
	/// Per-vertex shader data (ChipCreatorManager puts each piece's slot index in x). The stand-in
	/// engine's Mesh has no tangents channel, so they are kept here.
	/// </summary>
	private Vector4[] m_Tangents = new Vector4[0];
	private readonly List<int> m_Triangles = new List<int>();
	private Mesh m_Mesh;
	private MeshRenderer m_Renderer;

	public Material Material { get; private set; }

	public void Init(Material _Material)
	{
		Material = new Material(_Material);
		m_Mesh = new Mesh();
		gameObject.AddComponent<MeshFilter>().sharedMesh = m_Mesh;
		m_Renderer = gameObject.AddComponent<MeshRenderer>();
		m_Renderer.sharedMaterial = Material;
	}

	public MeshRenderer Renderer
	{
		get { return m_Renderer; }
	}

	/// <summary>Appends _Mesh placed at _Position (in the combiner's space).</summary>
	public MeshPiece Add(Mesh _Mesh, Vector3 _Position)
	{
		int start = m_Vertices.Length;
		Vector3[] vertices = _Mesh.vertices;
		Vector3[] normals = _Mesh.normals;
		Vector2[] uvs = _Mesh.uv;
		int count = vertices.Length;

		System.Array.Resize(ref m_Vertices, start + count);
		System.Array.Resize(ref m_Normals, start + count);
		System.Array.Resize(ref m_UVs, start + count);
		System.Array.Resize(ref m_Tangents, start + count);
		for (int i = 0; i < count; i++)
		{
			m_Vertices[start + i] = vertices[i] + _Position;
			m_Normals[start + i] = i < normals.Length ? normals[i] : Vector3.up;
			m_UVs[start + i] = i < uvs.Length ? uvs[i] : Vector2.zero;
		}
		foreach (int index in _Mesh.triangles)
			m_Triangles.Add(index + start);
		Apply();
		return new MeshPiece(this, start, count, _Position);
	}

	private void Apply()
	{
		m_Mesh.vertices = m_Vertices;
		m_Mesh.normals = m_Normals;
		m_Mesh.uv = m_UVs;
		m_Mesh.triangles = m_Triangles.ToArray();
	}
}

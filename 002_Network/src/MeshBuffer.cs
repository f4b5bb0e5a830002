using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chip stack meshes of one ChipCreatorManager group: a set of MeshCombiners (a new one
/// every MAX_SUBMESHES_NUM pieces) sharing a fade. A buffer placed in the scene ahead of time may
/// hold prefetched pieces that are handed out first.
/// </summary>
public class MeshBuffer : MonoBehaviour
{
	private readonly List<MeshCombiner> m_Combiners = new List<MeshCombiner>();
	private readonly Queue<MeshCombiner.MeshPiece> m_Prefetched = new Queue<MeshCombiner.MeshPiece>();
	private Material m_Material;
	private bool m_Enabled = true;

	/// <summary>Alpha of every piece, 0..1.</summary>
	public float FadePhase { get; private set; }

	/// <summary>Shows or hides every piece.</summary>
	public bool Enabled
	{
		get { return m_Enabled; }
		set
		{
			m_Enabled = value;
			foreach (MeshCombiner combiner in m_Combiners)
				combiner.Renderer.enabled = value;
		}
	}

	public static MeshBuffer Instantiate(Material _Material)
	{
		MeshBuffer buffer = new GameObject("MeshBuffer").AddComponent<MeshBuffer>();
		buffer.Init(_Material);
		return buffer;
	}

	public void Init(Material _Material)
	{
		m_Material = _Material;
		FadePhase = 1f;
	}

	/// <summary>Next piece that was built ahead of time, or null.</summary>
	public MeshCombiner.MeshPiece GetPrefetchedMesh()
	{
		return m_Prefetched.Count > 0 ? m_Prefetched.Dequeue() : null;
	}

	/// <summary>
	/// Adds _Mesh at _Pos; _NewCombiner starts a new combined mesh. _Visible shows it at once.
	/// </summary>
	public MeshCombiner.MeshPiece AddMesh(Mesh _Mesh, Vector3 _Pos, bool _NewCombiner, bool _Visible)
	{
		if (_NewCombiner || m_Combiners.Count == 0)
		{
			GameObject go = new GameObject("MeshCombiner" + m_Combiners.Count);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.layer = gameObject.layer;
			MeshCombiner combiner = go.AddComponent<MeshCombiner>();
			combiner.Init(m_Material);
			m_Combiners.Add(combiner);
			ApplyFade(combiner);
		}
		MeshCombiner last = m_Combiners[m_Combiners.Count - 1];
		last.Renderer.enabled = m_Enabled && _Visible;
		return last.Add(_Mesh, _Pos);
	}

	public void Fade(float _Phase)
	{
		FadePhase = _Phase;
		foreach (MeshCombiner combiner in m_Combiners)
			ApplyFade(combiner);
	}

	private void ApplyFade(MeshCombiner _Combiner)
	{
		Color color = _Combiner.Material.color;
		_Combiner.Material.color = new Color(color.r, color.g, color.b, Mathf.Clamp01(FadePhase));
	}
}

/*
 * Gives each clip area a stencil material with its own mask value from a shared pool of 1 to 255,
 * plus a quad mesh that follows its UINode rectangle. In each pass, Begin zeroes every area's use
 * count, Use adds references, and End sorts the active areas by z and sets each render queue from
 * that order and from whether the area was used. Awake takes an index and OnDestroy returns it for
 * reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Top level clip area, meshes are expected to be rendered with clip area ref setting
public class UIClipArea : MonoBehaviour
{
	public const int MAX_NUM_CLIP_AREAS = 255;

	/// <summary>
	/// Free mask values; 0 is never enqueued, so it marks an area that got no index.
	/// </summary>
	private static Queue<int> m_Indices;
	private static List<UIClipArea> m_ClipAreas;

	private UINode m_Holder;
	private Material m_Material;
	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;

	private int m_Index;
	/// <summary>
	/// Starts at -1 so the first UpdateQueue call always sets a queue.
	/// </summary>
	private int m_Queue = -1;

	private int m_Refs;
	private bool m_First;

	public int Index
	{
		get { return m_Index; }
	}

	static UIClipArea()
	{
		m_Indices = new Queue<int>();
		m_ClipAreas = new List<UIClipArea>();

		for (int _Index = 1; _Index <= MAX_NUM_CLIP_AREAS; ++_Index)
		{
			m_Indices.Enqueue(_Index);
		}
	}

	private void Awake()
	{
		m_Holder = GetComponent<UINode>();
		if (m_Holder.IsNotNULL() == true)
		{
			m_Holder.OnChangeSize += UpdateMesh;
			m_Holder.HasMeshes = true;
		}

		if (m_ClipAreas.Contains(this) == false)
		{
			m_ClipAreas.Add(this);
		}

		// With the pool empty, m_Index stays 0 and the material gets mask 0.
		if (m_Indices.Count > 0)
		{
			m_Index = m_Indices.Dequeue();
		}
		else
		{
			Print.LogError("Unsupported number of clip areas: " + (MAX_NUM_CLIP_AREAS + 1));
		}

		m_Material = new Material(Shader.Find("UI/Stencil"));
		m_Material.SetInt("_ClipMask", m_Index);

		UpdateMesh();
	}

	private void OnDestroy()
	{
		if (m_Holder.IsNotNULL() == true)
		{
			m_Holder.OnChangeSize -= UpdateMesh;
		}

		if (this != null)
		{
			m_ClipAreas.Remove(this);
		}

		// An area left at 0 returns nothing, so 0 never enters the pool.
		if (m_Index > 0)
		{
			m_Indices.Enqueue(m_Index);
		}
	}

	public void Use()
	{
		++m_Refs;
	}

	/// <summary>
	/// Must run before the pass's Use calls, or counts from earlier passes carry over.
	/// </summary>
	public static void Begin()
	{
		foreach (UIClipArea _ClipArea in m_ClipAreas)
		{
			_ClipArea.m_Refs = 0;
		}
	}

	public static void End()
	{
		List<UIClipArea> _ActiveClipAreas = new List<UIClipArea>();

		foreach (UIClipArea _ClipArea in m_ClipAreas)
		{
			if (_ClipArea != null && _ClipArea.gameObject.activeInHierarchy == true)
			{
				_ActiveClipAreas.Add(_ClipArea);
			}
		}

		// Higher z position surfaces must be front
		_ActiveClipAreas.Sort((UIClipArea _x, UIClipArea _y) => { return _x.transform.position.z.CompareTo(_y.transform.position.z); });

		// Position in the z order is the queue offset: a used area at position 2 gets 1745 + 2 =
		// 1747, while any unused area gets 1744.
		for (int _Index = 0; _Index < _ActiveClipAreas.Count; ++_Index)
		{
			_ActiveClipAreas[_Index].UpdateQueue(_Index);
		}
	}

	private void UpdateQueue(int _Queue)
	{
		bool _First = m_Refs == 0;
		// Skips the material write when neither the position nor the used state changed.
		if (m_Queue == _Queue && _First == m_First)
		{
			return;
		}

		m_Queue = _Queue;
		m_First = _First;

		if (m_Material != null)
		{
			m_Material.renderQueue = (m_First == true) ? 1744 : 1745 + m_Queue;
		}
	}

	private void UpdateMesh()
	{
		if (m_Holder.IsNULL() == true)
		{
			return;
		}

		Rect _Rect = m_Holder.RectInLCS;
		// A zero width or height removes the filter and renderer, so nothing is drawn.
		if (_Rect.width != 0.0f && _Rect.height != 0.0f)
		{
			if (m_MeshFilter == null)
			{
				m_MeshFilter = gameObject.AddComponent<MeshFilter>();
			}

			if (m_MeshRenderer == null)
			{
				m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
			}

			if (m_MeshFilter.sharedMesh == null)
			{
				m_MeshFilter.sharedMesh = new Mesh();
			}

			float _Left = _Rect.xMin;
			float _Right = _Rect.xMax;
			float _Bottom = _Rect.yMin;
			float _Top = _Rect.yMax;

			m_MeshFilter.sharedMesh.vertices = new Vector3[] { new Vector3(_Left, _Bottom, 0.0f),
															   new Vector3(_Left, _Top, 0.0f),
															   new Vector3(_Right, _Top, 0.0f),
															   new Vector3(_Right, _Bottom, 0.0f) };

			// Two triangles over bottom-left, top-left, top-right and bottom-right cover the
			// rectangle.
			m_MeshFilter.sharedMesh.triangles = new int[] { 0, 1, 3, 3, 1, 2 };

			m_MeshFilter.sharedMesh.bounds = new Bounds(_Rect.center, new Vector3(_Rect.width, _Rect.height, 0.0f));

			m_MeshRenderer.sharedMaterial = m_Material;
		}
		else
		{
			if (m_MeshFilter != null)
			{
				DestroyImmediate(m_MeshFilter);
			}

			if (m_MeshRenderer != null)
			{
				DestroyImmediate(m_MeshRenderer);
			}
		}
	}
}

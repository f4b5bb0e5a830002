/*
 * Samples an animation clip onto a hidden child object rather than onto the host, and passes the
 * sampled transform to a callback. AttachSampler adds the component. Start creates the child and
 * records the start time. Each Update then samples at the elapsed time until the clip length is
 * reached, at which point the child is destroyed and Done becomes true.
 */
using UnityEngine;

/// <summary>
/// Для более тонкого контроля анимации и анимации вхолостую
/// </summary>
public class AnimationSampler : MonoBehaviour
{
	public delegate void TransformSampleCallback(Transform _CurrPos);

	private TransformSampleCallback m_TransformCallback;
	private float m_StartTime;
	private GameObject _Sampler;
	private AnimationClip m_Clip;
	private bool m_Done;
	private bool m_Reverse;
	private bool m_Instant;
	private bool m_Started;

	public static AnimationSampler AttachSampler(Transform _Parent, TransformSampleCallback _Callback, AnimationClip _Clip, bool _Reverse = false, bool _Instant = false)
	{
		AnimationSampler obj = _Parent.gameObject.AddComponent<AnimationSampler>();
		obj.m_TransformCallback = _Callback;
		obj.m_Clip = _Clip;
		obj.m_Reverse = _Reverse;
		obj.m_Instant = _Instant;

		return obj;
	}

	public bool Done
	{
		get { return m_Done; }
	}

	void Update()
	{
		float dt = Time.time - m_StartTime;
		InnerUpdate(dt);
	}

	public void Start()
	{
		if(m_Started)
		{
			return;
		}

		m_Started = true;

		m_StartTime = Time.time;
		_Sampler = new GameObject("_Sampler");
		_Sampler.transform.parent = transform;

		Sample(m_Instant ? m_Clip.length : 0f);
	}

	public void Stop()
	{
		if(!m_Started)
		{
			Start();
		}

		// Forces the final pose and completion, then removes the component at once.
		InnerUpdate(m_Clip.length);
		DestroyImmediate(this);
	}

	void InnerUpdate(float _Dt)
	{
		if(m_Done)
		{
			return;
		}

		if(m_Instant)
		{
			_Dt = m_Clip.length;
		}

		Sample(_Dt);

		if(_Dt >= m_Clip.length)
		{
			m_Done = true;
			DestroyImmediate(_Sampler);
		}
	}

	void Sample(float _Dt)
	{
		// Clamps to the clip end, then mirrors the time for reverse play: with a 2 s clip, time
		// 0.5 samples at 1.5.
		_Dt = Mathf.Min(_Dt, m_Clip.length);

		if(m_Reverse)
		{
			_Dt = m_Clip.length - _Dt;
		}

		if(_Sampler != null)
		{
			// The child is unparented and zeroed before sampling, so the clip's curves act with no
			// inherited offset. It is reparented afterwards.
			_Sampler.transform.parent = null;
			_Sampler.transform.position = Vector3.zero;

			m_Clip.SampleAnimation(_Sampler, _Dt);
			if(m_TransformCallback != null)
			{
				m_TransformCallback(_Sampler.transform);
			}

			_Sampler.transform.parent = transform;
		}
	}
}

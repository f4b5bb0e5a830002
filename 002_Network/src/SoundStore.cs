/*
 * Holds a serialized list of named sound effects, each with its own clips and volume, pitch and
 * delay settings, and plays them through SoundManager. Effects play either in 2D or in 3D on a
 * given GameObject. Initialize must be called before 2D playback; until then PlaySfx2D logs an
 * error and returns. 2D playback also needs Enabled to be true and, unless forced, the current
 * multiview slot to be hidden or to show a Table. Destroying the component unloads every asset's
 * clips and clears Enabled.
 */
using UnityEngine;

public class SoundStore : MonoBehaviour 
{
	[System.Serializable]
	public class SfxAsset
	{
		[SerializeField]
		public string Name;
		
		[SerializeField]
		private AudioClip[] Clips;

		[SerializeField]
		[Range(0, 1)]
		public float VolumeInterval;

		[SerializeField]
		[Range(0, 1)]
		public float Volume = 1f;

		[SerializeField]
		[Range(0, 1)]
		public float PitchInterval;

		[SerializeField]
		[Range(-3, 3)]
		public float Pitch = 1f;

		[SerializeField]
		public float Delay;

		[System.NonSerialized]
		private int m_LastClip;

		public AudioClip GetRandomClip()
		{
			if(null == Clips)
				return null;
			if(0 == Clips.Length)
				return null;
			// Random.Range on ints excludes its maximum, so the offset is 0..Length-2 and the
			// result skips the previous index. For example, with 3 clips and m_LastClip 1, the
			// offset is 0 or 1, giving (0+2)%3=2 or (1+2)%3=0, never 1. With a single clip the
			// result is always index 0.
			int clip = ((Random.Range(0, Clips.Length - 1) + m_LastClip + 1) % Clips.Length);
			m_LastClip = clip;
			return Clips[clip];
		}

		/// <param name="_Volume">If greater than or equal 0 then play sound with this volume, otherwise with default one.</param>
		public void PlaySfx2D(float _Volume = -1)
		{
			AudioClip clip = GetRandomClip();
			if(clip != null)
			{
				// Delay is passed on, so SoundManager receives the asset's start delay with every
				// 2D play.
				SoundManager.instance.PlaySfx2D(clip, (_Volume < 0) ? GetRandomVolume() : _Volume, GetRandomPitch(), Delay);
			}
		}

		public void Unload()
		{
			if(null != Clips)
			{
				Clips = null;
			}
		}

		public float GetRandomVolume()
		{
			// The interval is a fraction of the base value; for Volume 0.8 and VolumeInterval 0.25
			// the result lies in 0.6..1.0.
			return Random.Range(Volume - VolumeInterval * Volume, Volume + VolumeInterval * Volume);
		}

		public float GetRandomPitch()
		{
			return Random.Range(Pitch - PitchInterval * Pitch, Pitch + PitchInterval * Pitch);
		}
	}

	private bool m_Initialized = false;

	[SerializeField]
	private SfxAsset[] m_SfxList = null;

	public bool Enabled { get; set; }

	#region MONOBEHAVIOUR

	private void OnDestroy()
	{
		DoDestroy();
	}

	private void Awake()
	{
		Enabled = true;
	}

	#endregion

	public void Initialize()
	{
		m_Initialized = true;
	}

	/// <summary>
	/// Linear search by Name that returns the first match, so a duplicated name hides later
	/// entries. It returns null when no asset has that name.
	/// </summary>
	public virtual SfxAsset GetSfx(string _Name)
	{
		foreach(SfxAsset asset in m_SfxList)
		{
			if(asset.Name == _Name)
				return asset;
		}
		return null;
	}


	public void PlaySfx3D(GameObject _Go, string _Track, bool _DestroyObject = false)
	{
		SfxAsset asset = GetSfx(_Track);
		// A GameObject flagged for destruction is still destroyed when the sound is missing, so
		// temporary point emitters don't remain in the scene.
		if(asset == null)
		{
			Print.LogWarning("Can't find sound: "+_Track);
			if(_DestroyObject && _Go != null)
				Destroy(_Go);
			return;
		}

		SoundManager.instance.PlaySfx3D(_Go
		                                            , asset.GetRandomClip()
		                                            , (AudioSource _Src) => SettingSource(_Src,asset)
													, asset.Delay
		                                            , _DestroyObject
		                                            );
	}
	
	public void PlaySfx3D(Vector3 _Point, string _Track)
	{
		// This temporary object only carries the position; passing true hands its destruction over
		// to the 3D overload.
		GameObject name = new GameObject("PlaySoundAtPoint");
		name.transform.position = _Point;
		
		PlaySfx3D(name,_Track,true);
	}

	/// <param name="_PlayAlways">If true play sound always, otherwise check UI to early closed.</param>
	public virtual void PlaySfx2D(string _Sfx, float _Volume = -1, bool _PlayAlways = false)
	{
		// The checks run in order: initialization, then the view check unless _PlayAlways is set,
		// then Enabled.
		if(false == IsInitialized())
			return;
		if(false == _PlayAlways && false == ShouldPlaySounds())
			return;

		if(Enabled == false)
			return;

		SfxAsset asset = GetSfx(_Sfx);
		if(asset != null)
			asset.PlaySfx2D(_Volume);
		else
			Print.LogWarning( "Can't find sound effect: " + _Sfx );
	}

	protected virtual void DoDestroy()
	{
		foreach(SfxAsset asset in m_SfxList)
			asset.Unload();
		m_SfxList = null;

		Enabled = false;
	}

	protected bool IsInitialized()
	{
		if(false == m_Initialized)
		{
			Print.LogError("The SoundStore should be first initialized (call method Initialize) before use.");
		}
		return m_Initialized;
	}

	protected bool ShouldPlaySounds()
	{
		if(false == IsInitialized())
			return false;

		// Sounds play when there is no MultiviewManager or its slot is Hidden; otherwise only when
		// the visible view is a Table.
		if(ExtensionUINode.IsNULL(MultiviewManager.instance))
			return true;
		MultiviewSlot slot = MultiviewManager.instance.CurrentSlot;
		if(MultiviewSlot.Hidden == slot)
			return true;
		return MultiviewManager.instance.CurrentView is Table;
	}

	protected virtual void SettingSource(AudioSource _Source, SfxAsset _Asset)
	{
		_Source.volume = _Asset.GetRandomVolume();
		_Source.pitch = _Asset.GetRandomPitch();
	}
}

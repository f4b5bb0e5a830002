using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects: 2D effects on its own sources, 3D effects on the object that
/// makes them. Named effects are the audio resources Sounds/&lt;name&gt;. The volume is the
/// player's effects volume.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string SOUNDS_FOLDER = "Sounds/";

    public static SoundManager instance;

    /// <summary>
    /// 2D sources by channel; a named effect on a channel replaces what the channel plays.
    /// </summary>
    private readonly Dictionary<int, AudioSource> m_Channels = new Dictionary<int, AudioSource>();
    /// <summary>
    /// Every source this manager started, so they can all be stopped at once.
    /// </summary>
    private readonly List<AudioSource> m_Voices = new List<AudioSource>();

    static SoundManager()
    {
        PluginUtility.CreateSinglton<SoundManager>();
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Plays the named effect. Channel -1 plays it on a new source, alongside anything else;
    /// another channel plays it on that channel's source, cutting off its previous effect.
    /// </summary>
    public void PlaySfx2D(string _Name, int _Channel = -1)
    {
        AudioClip clip = Resources.Load(SOUNDS_FOLDER + _Name) as AudioClip;
        if (clip == null)
        {
            Print.LogWarning("Can't find sound: " + _Name);
            return;
        }
        AudioSource source;
        if (_Channel < 0 || !m_Channels.TryGetValue(_Channel, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            if (_Channel >= 0)
            {
                m_Channels[_Channel] = source;
            }
        }
        Play(source, clip, Volume, 1f, 0f);
    }

    /// <summary>
    /// Plays a clip on a new 2D source at this volume and pitch, after _Delay seconds.
    /// </summary>
    public void PlaySfx2D(AudioClip _Clip, float _Volume, float _Pitch, float _Delay)
    {
        Play(gameObject.AddComponent<AudioSource>(), _Clip, _Volume * Volume, _Pitch, _Delay);
    }

    /// <summary>
    /// Plays a clip on a new source of _Object, set up by _Setup, after _Delay seconds; with
    /// _DestroyObject the object is destroyed once the clip has played.
    /// </summary>
    public void PlaySfx3D(GameObject _Object, AudioClip _Clip, Action<AudioSource> _Setup, float _Delay, bool _DestroyObject)
    {
        AudioSource source = _Object.AddComponent<AudioSource>();
        source.volume = Volume;
        if (_Setup != null)
        {
            _Setup(source);
        }
        source.clip = _Clip;
        source.PlayDelayed(_Delay);
        m_Voices.Add(source);
        if (_DestroyObject)
        {
            Destroy(_Object, _Delay + (_Clip != null ? _Clip.length : 0f));
        }
    }

    /// <summary>
    /// Stops every effect this manager plays or has waiting.
    /// </summary>
    public void StopAllVoicesAndCleanQueue()
    {
        foreach (AudioSource source in m_Voices)
        {
            if (source != null)
            {
                source.Stop();
            }
        }
        m_Voices.Clear();
    }

    private float Volume
    {
        get { return MutualPlayerPrefs.GetVolume(1f); }
    }

    private void Play(AudioSource _Source, AudioClip _Clip, float _Volume, float _Pitch, float _Delay)
    {
        _Source.clip = _Clip;
        _Source.volume = _Volume;
        _Source.pitch = _Pitch;
        _Source.PlayDelayed(_Delay);
        m_Voices.Remove(_Source);
        m_Voices.Add(_Source);
    }
}

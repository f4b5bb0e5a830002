/*
 * Sets up each audio source as the base store does, then swaps its distance falloff for an
 * inspector-set curve.
 */
using UnityEngine;

public class BlackjackSoundStore : SoundStore
{
	[SerializeField] private AnimationCurve m_VolumeCurve;
	
	protected override void SettingSource(AudioSource _Source, SfxAsset _Asset)
	{
		base.SettingSource(_Source, _Asset);

		// The custom rolloff curve below only takes effect when the rolloff mode is Custom.
		_Source.rolloffMode = AudioRolloffMode.Custom;
		_Source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_VolumeCurve);
	}
}

/*
 * Shows debug statistics on the attached GUIText. It counts frames, and once more than
 * m_updateInterval seconds of real time have passed it works out the average frame rate. The text
 * also shows atlas, font and managed memory sizes, stencil support, charge level, prerender share
 * and init time.
 */
using UnityEngine;
using System.Globalization;

[AddComponentMenu("Scripts/Debug/FPSCounter")]
public class FPSCounter : MonoBehaviour
{
	public float m_updateInterval = 0.5f;
	private float m_lastInterval;
	private int m_frames = 0;
	private float m_fps;
	
	void Start()
	{
		m_lastInterval = Time.realtimeSinceStartup;
		m_frames = 0;
	}
	
	void Update()
	{
		m_frames++;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > m_lastInterval + m_updateInterval)
		{
			// Average over the window. For example, 30 frames in 0.5 seconds gives 60. The counter
			// and window start then reset.
			m_fps = (float)m_frames / (timeNow - m_lastInterval);
			m_frames = 0;
			m_lastInterval = timeNow;
			
			string info = string.Empty;
			// The prerender line appears only when PrerenderSystem exists and has counted frames,
			// which also keeps the division below from using zero.
			if (PrerenderSystem.instance != null && PrerenderSystem.instance.TotalFrames > 0)
			{
				int prerenderFrames = PrerenderSystem.instance.PrerenderFrames;
				int totalFrames = PrerenderSystem.instance.TotalFrames;
				// Share of prerendered frames as a whole percent; for example, 15 of 60 gives
				// "25%".
				info = "Prerender: " + (100f * prerenderFrames/totalFrames).ToString("0") + "%\n";
			}

			GetComponent<GUIText>().text = string.Format("FPS: {0}\nTotal UI atlases: {1}\nTotal UI fonts: {2}\nTotal memoty: {3}\nSupport stencil: {4}\nCharge level: {5}\n{6}Init time: {7}", m_fps.ToString("f2", CultureInfo.CurrentCulture), Utility.FormatMemSizeString(AtlasManager.instance.TotalAtlasSize / 1024), Utility.FormatMemSizeString(UIRender.TotalFontSize / 1024), Utility.FormatMemSizeString(System.GC.GetTotalMemory(false) / 1024), GameSettings.IsSupportStencilBuffer, HWUtils.getChargeLevel(), info, MenuLogin.InitTime );
		}
	}
}

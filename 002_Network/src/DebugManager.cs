/*
 * Watches for a hidden tap sequence: two taps in the middle area, then a third in the bottom area.
 * Each tap must fall within 0.3 seconds of the last middle tap. ProcessSecretCode returns true on
 * the call where the count first reaches three. ToggleLanguageKeys resets the count, flips
 * language-key display and restarts the app.
 */
using UnityEngine;


public class DebugManager : MonoBehaviour
{
	private const float DEBUG_TOUCH_AREA_WIDTH = 200;
	private const float DEBUG_TOUCH_AREA_HEIGHT = 150;

	private const float WAITING_FOR_NEXT_TOUCH_SEC = 0.3f;
	private const int SECRET_CODE_TOUCH_COUNT = 3;

	private int m_RightTouchCount = 0;
	private float m_previousTouchTime;
	private Rect m_middleTouchArea;
	private Rect m_bottomTouchArea;

	bool ProcessSecretCode()
	{
		float now = Time.time;
		float timeSinceLastTouch = now - m_previousTouchTime;
		// A gap longer than 0.3 s since the last counted middle tap restarts the sequence. The
		// bottom tap does not refresh this time.
		if(m_RightTouchCount > 0 && timeSinceLastTouch > WAITING_FOR_NEXT_TOUCH_SEC) 
		{
			m_RightTouchCount = 0;
		}

		// Once three is reached, later calls return false until the timeout above resets the
		// count.
		if(m_RightTouchCount >= SECRET_CODE_TOUCH_COUNT)
			return false;

		// The pointer is converted to UI camera world space, so both areas are in those units.
		Vector2 point = UICamera.instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

		if(Input.GetMouseButtonDown(0)) 
		{
			switch(m_RightTouchCount)
			{
				case 0:
				case 1:
					if(m_middleTouchArea.Contains(point)) 
					{
						m_previousTouchTime = Time.time;
						m_RightTouchCount++;
					}
					break;
				case 2:
					if(m_bottomTouchArea.Contains(point)) 
					{
						m_RightTouchCount++;
					}
					break;
			}
		}

		return m_RightTouchCount == SECRET_CODE_TOUCH_COUNT;
	}

	void ToggleLanguageKeys()
	{
		m_RightTouchCount = 0;
		Language.ShowLanguageKeys = !Language.ShowLanguageKeys;
		GameManager.instance.RestartApp();
	}
}

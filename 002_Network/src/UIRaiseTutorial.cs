using UnityEngine;

/// <summary>
/// One-time hint shown the first time the raise control opens: a hand pointing from the raise
/// button up the slider, with the range of the bet. Any use of the control ends it.
/// </summary>
public static class UIRaiseTutorial
{
	private static UINode m_Tutorial;

	public static bool InProgress
	{
		get { return m_Tutorial.IsNotNULL(); }
	}

	public static void Create(UIRaiseBet _Raise, double _Default, double _Max, Rect _RaiseButtonRect)
	{
		KillTutorial();
		// Beside the slider, which stays closed while the tutorial shows.
		Rect rect = _Raise.Rect;
		m_Tutorial = UINode.Create(_Raise.Parent, "raise_tutorial", rect);
		UIImage.Create(m_Tutorial, "hand", new Rect(rect.center.x - 20f, rect.yMax - 60f, 40f, 40f), UIRender.GetStyle("raise_tutorial_hand"));
		UIText.Create(m_Tutorial, "hint", new Rect(rect.x, rect.center.y - 20f, rect.width, 40f),
			string.Format(Language.Get("RAISE_TUTORIAL_HINT"), _Default.ToDisplayCurrencyString(), _Max.ToDisplayCurrencyString()), UIRender.GetStyle("raise_tutorial_text"));
	}

	public static void KillTutorial()
	{
		if (m_Tutorial.IsNotNULL())
			m_Tutorial.Remove();
		m_Tutorial = null;
	}
}

using UnityEngine;

/// <summary>
/// Hint balloon pointing at the Play Now button for new players (level 3 or lower on their
/// first login, Account); shown once.
/// </summary>
public class UIPlayNowTutorial : UINode
{
	private const float WIDTH = 260f;
	private const float HEIGHT = 70f;

	/// <summary>The hint is still to be shown.</summary>
	public static bool NeedToShow { get; set; }

	public static UIPlayNowTutorial Create(UINode _Group, UIButton _PlayNowButton)
	{
		UIPlayNowTutorial tutorial = UITools.CreateObject<UIPlayNowTutorial>(_Group, "PlayNowTutorial");
		Rect button = _PlayNowButton.Rect;
		tutorial.Create(new Rect(button.center.x - WIDTH * 0.5f, button.y - HEIGHT, WIDTH, HEIGHT));
		UIImage.Create(tutorial, "baloon", tutorial.RectInLCS, UIRender.GetStyle("tooltip_baloon"));
		UIText.Create(tutorial, "text", tutorial.RectInLCS, Language.Get("PLAY_NOW_TUTORIAL"), UIRender.GetStyle("tooltip_text"));
		return tutorial;
	}
}

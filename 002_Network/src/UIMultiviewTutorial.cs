using UnityEngine;

/// <summary>
/// The multiview tutorial: a screen over the grid of views that explains it, shown until the
/// player closes it once. Restore shows it again after a login while it is not done.
/// </summary>
public class UIMultiviewTutorial : UINode
{
    /// <summary>
    /// Preference key that remembers the tutorial was closed.
    /// </summary>
    public const string DONE_KEY = "MultiviewTutorialDone";

    private static UIMultiviewTutorial m_Instance = null;

    /// <summary>
    /// Shows the tutorial when multiview is on and the player has not closed it yet.
    /// </summary>
    public static void Restore()
    {
        if (m_Instance.IsNotNULL() || !Account.instance.EnableMultiview || PlayerPrefsController.GetInt(DONE_KEY, 0) != 0)
            return;
        m_Instance = Utility.CreateObject<UIMultiviewTutorial>(null, "multiview_tutorial");
        m_Instance.Create(UICamera.viewPort);
    }

    /// <summary>
    /// Removes the tutorial; _Immediate removes it in this frame rather than at the frame's end.
    /// It shows again at the next Restore.
    /// </summary>
    public static void KillTutorial(bool _Immediate)
    {
        if (m_Instance.IsNotNULL())
            m_Instance.Remove(_Immediate ? -1f : 0f);
        m_Instance = null;
    }

    public static bool TutorialInProgress()
    {
        return m_Instance.IsNotNULL();
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.MultiviewTutorial);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UIImage.Create(this, "shade", RectInLCS, UIRender.GetStyle("multiview_tutorial_shade"));
        UIText.Create(this, "text", new Rect(RectInLCS.width * 0.1f, RectInLCS.height * 0.3f, RectInLCS.width * 0.8f, RectInLCS.height * 0.3f), Language.Get("MULTIVIEW_TUTORIAL_TEXT"),
            UIRender.GetStyle("multiview_tutorial_text"));
        UIButton.Create(this, "button_ok", new Rect(RectInLCS.width * 0.5f - 100f, RectInLCS.height * 0.65f, 200f, 70f), Language.Get("MULTIVIEW_TUTORIAL_OK"),
            UIRender.GetStyle("multiview_tutorial_button"), Finish);
    }

    /// <summary>
    /// The player closed the tutorial: it is done for good.
    /// </summary>
    private void Finish()
    {
        PlayerPrefsController.SetInt(DONE_KEY, 1);
        PlayerPrefsController.Save();
        KillTutorial(false);
    }
}

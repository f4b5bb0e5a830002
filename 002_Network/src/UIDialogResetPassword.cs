/*
 * Builds the forgotten-password dialog and posts the entered address to the support host.
 * Instantiate wraps the content in a modal window frame and hands it a close action that removes
 * the modal. Create lays out four rows: title, e-mail field, error line and send button. Send
 * checks the address locally and shows a processing overlay; the HTTP callback then either closes
 * the dialog and opens a confirmation, or shows an error.
 */
using System;
using UnityEngine;

/// <summary>
/// The forgotten-password dialog: the player enters the account's e-mail and the support host
/// sends a link to set a new password there. The dialog stays open until the host answers.
/// </summary>
public class UIDialogResetPassword : UINode
{
    private const float LINE_HEIGHT = 60f;

    public static string ID
    {
        get { return "UIDialogResetPassword"; }
    }

    /// <summary>
    /// The support host's address that takes reset requests.
    /// </summary>
    public static string ResetUrl
    {
        get { return string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/password/reset", AppConfig.SUPPORT_DOMAIN_NAME); }
    }

    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;
        // The closure reads dialog only when it runs, so it sees the modal assigned below.
        Action close = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(ID, new UISize(700f, 340f), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) =>
            {
                UIDialogResetPassword content = UITools.CreateObject<UIDialogResetPassword>(_Frame, "reset_password");
                content.Create(_FrameRect, close);
                return content.Rect;
            }, close);
        });
        return dialog;
    }

    private UITextField m_EMail;
    private UIText m_Error;
    private Action m_Close;

    public void Create(Rect _Rect, Action _Close)
    {
        // The height is fixed at four rows whatever _Rect asks for; 4 × 60 gives 240, and only the
        // width is kept.
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, LINE_HEIGHT * 4f));
        m_Close = _Close;
        UIText.Create(this, "title", new Rect(0f, 0f, RectInLCS.width, LINE_HEIGHT), Language.Get("LOGIN_FORGOT_PASSWORD"), UIRender.GetStyle("dialog_title"));
        m_EMail = UITextField.Create(this, "email", new Rect(0f, LINE_HEIGHT, RectInLCS.width, LINE_HEIGHT), string.Empty, Language.Get("LOGIN_EMAIL"),
            UIRender.GetStyle("text_field"), 64, false, UIKeyboardType.Email);
        m_Error = UIText.Create(this, "error", new Rect(0f, LINE_HEIGHT * 2f, RectInLCS.width, LINE_HEIGHT), string.Empty, UIRender.GetStyle("login_error_label"));
        // Centres the button area horizontally: x is half the width minus half the area width.
        Rect area = new Rect(RectInLCS.width * 0.5f - UIContentButton.DEFAULT_AREA_WIDTH * 0.5f, LINE_HEIGHT * 3f, UIContentButton.DEFAULT_AREA_WIDTH, LINE_HEIGHT);
        UIButton.Create(this, "button_send", UIContentButton.GetButtonRect(area), Language.Get("RESET_PASSWORD_SEND"), UIContentButton.ButtonType.Positive.ToStyle(), Send,
            UIButtonHoverModificator.AppearingEffect);
    }

    /// <summary>
    /// An address without '@' is refused at once; otherwise the request is posted and the host's
    /// answer closes the dialog (success) or shows why it failed.
    /// </summary>
    private void Send()
    {
        string email = (m_EMail.Text ?? string.Empty).Trim();
        // A result of -1 (no '@') or 0 (a leading '@') is refused, so "@x.com" fails while "a@b"
        // passes.
        if (email.IndexOf('@') <= 0)
        {
            m_Error.Text = Language.Get("RESET_PASSWORD_BAD_EMAIL");
            return;
        }
        // Clears any error left by an earlier attempt.
        m_Error.Text = string.Empty;
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("project", AppConfig.GAME_ID.ToString());
        UIProcessing.Instantiate();
        HttpManager.POST("reset password", ResetUrl, form, (HttpManager.Request _Request) =>
        {
            // The overlay is removed before the null check, so it also goes away when the dialog
            // was destroyed while waiting.
            UIProcessing.DestroyInstance();
            // The answer can arrive after the node is gone; returning here keeps the callback off
            // removed fields.
            if (this.IsNULL())
                return;
            if (_Request.isSuccess)
            {
                m_Close();
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("LOGIN_FORGOT_PASSWORD"), Language.Get("RESET_PASSWORD_SENT"), true, UIDialog.BehaviourType.HideIfHidden);
            }
            else
            {
                m_Error.Text = Language.Get("RESET_PASSWORD_FAILED");
            }
        });
    }
}

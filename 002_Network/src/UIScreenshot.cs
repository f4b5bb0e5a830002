using System;
using UnityEngine;

/// <summary>
/// The screenshot dialog's content: the picture and, when the social network can post pictures
/// (IScreenshotPublisher), a button that posts it there; the dialog closes once it is posted.
/// </summary>
public class UIScreenshot : UINode
{
    private const float BUTTON_HEIGHT = 72f;

    public static UIScreenshot Create(UINode _Group, string _ID, Rect _Rect, Texture2D _Screenshot, Action _Close)
    {
        UIScreenshot view = UITools.CreateObject<UIScreenshot>(_Group, _ID);
        view.Create(_Rect, _Screenshot, _Close);
        return view;
    }

    public void Create(Rect _Rect, Texture2D _Screenshot, Action _Close)
    {
        base.Create(_Rect);
        IScreenshotPublisher publisher = SocialManager.Instance as IScreenshotPublisher;
        float pictureHeight = publisher != null ? _Rect.height - BUTTON_HEIGHT : _Rect.height;
        UITextureImage.Create(this, "picture", new Rect(0f, 0f, _Rect.width, pictureHeight), _Screenshot, UIScaleMode.ScaleToFit);
        if (publisher == null)
            return;
        UIButton.Create(this, "button_post", new Rect(0f, pictureHeight, _Rect.width, BUTTON_HEIGHT), publisher.UploadScreenshotLabel, UIContentButton.ButtonType.Positive.ToStyle(), () =>
        {
            UIProcessing.Instantiate();
            publisher.UploadScreenshot(_Screenshot).OnResolved(() => UIProcessing.DestroyInstance());
            if (_Close != null)
                _Close();
        });
    }
}

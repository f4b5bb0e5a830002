using Promises;
using UnityEngine;

/// <summary>
/// A social network that can post a screenshot; the promise gives the posted picture's link.
/// </summary>
public interface IScreenshotPublisher
{
    Promise<string> UploadScreenshot(Texture2D _Screenshot);

    string UploadScreenshotLabel { get; }
}

// Stand-in for UnityEngine.ScaleMode: how an image is scaled into a rectangle.
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2
    }
}

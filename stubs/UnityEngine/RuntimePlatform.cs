// Stand-in for UnityEngine.RuntimePlatform: the platform the app runs on (Unity's numbers).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        Android = 11
    }
}

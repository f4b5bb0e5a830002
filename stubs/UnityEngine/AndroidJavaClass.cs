// Stand-in for UnityEngine.AndroidJavaClass: a Java class, for its static methods and fields (see
// AndroidJavaObject for what this device answers).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

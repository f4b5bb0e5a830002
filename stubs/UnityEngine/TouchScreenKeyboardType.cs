// Stand-in for UnityEngine.TouchScreenKeyboardType: the layout of the on-screen keyboard.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        EmailAddress = 7
    }
}

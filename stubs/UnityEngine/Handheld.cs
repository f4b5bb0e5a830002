// Stand-in for UnityEngine.Handheld: device feedback; vibration is written to the log.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }
    }
}

// Stand-in for UnityEngine.LocationServiceStatus: the state of the location service (the Java side's integers follow this order).
namespace UnityEngine
{
    public enum LocationServiceStatus
    {
        Stopped = 0,
        Initializing = 1,
        Running = 2,
        Failed = 3
    }
}

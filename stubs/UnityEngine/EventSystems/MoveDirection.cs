// Stand-in for UnityEngine.EventSystems.MoveDirection: the direction of a UI move event. The tree only
// imports the namespace; this type keeps it defined.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        None = 4
    }
}

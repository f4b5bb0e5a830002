/// <summary>
/// A node watched by a UINodeObserver; it is told when its holder is destroyed.
/// </summary>
public interface INodeObservable
{
    void OnDestroyObserver();
}

using System.Collections;

/// <summary>
/// The clock a table runs on, so a table can be driven by another time source than the engine's.
/// </summary>
public interface ITimeProvider
{
    float deltaTime { get; }
    float time { get; }
    IEnumerator WaitForNewFrame();
    IEnumerator WaitForSeconds(float _Duration);
}

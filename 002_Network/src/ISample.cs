/// <summary>
/// Something that takes the time at each sample.
/// </summary>
public interface ISample
{
    void Sample(float _Time);
}

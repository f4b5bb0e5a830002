/// <summary>
/// A mini button and its base weight.
/// </summary>
public class MiniButtonDesc
{
    public MiniButtonDesc(MiniButtonType _Type, int _Weight)
    {
        Type = _Type;
        Weight = _Weight;
    }

    public MiniButtonType Type { get; private set; }
    public int Weight { get; private set; }
}

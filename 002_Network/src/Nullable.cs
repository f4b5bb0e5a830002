/// <summary>
/// Implicitly converts a Nullable to bool: true when not null.
/// </summary>
public class Nullable
{
    public static implicit operator bool(Nullable o)
    {
        return !(o == null);
    }
}

/// <summary>
/// The send-chips mode under its older name; Hide shows no send-chips button.
/// </summary>
public static class SendChipsMode
{
    public const Project.SendChipsMode Hide = Project.SendChipsMode.Hide;
}

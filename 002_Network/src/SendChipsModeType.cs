/// <summary>
/// The send-chips mode under its oldest name; None is the mode without a send-chips button.
/// </summary>
public static class SendChipsModeType
{
    public const Project.SendChipsMode None = Project.SendChipsMode.Hide;
}

/// <summary>
/// The TYPE of the project's region settings.
/// </summary>
public enum RegionSettingsType
{
    Default,
}

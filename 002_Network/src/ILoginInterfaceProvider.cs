/// <summary>
/// A social network that signs in from the login screen: the label and icon of its button (the
/// icon is a style name of the login skin) and the button's style.
/// </summary>
public interface ILoginInterfaceProvider
{
    string LoginLabel { get; }

    string LoginIcon { get; }

    UIStyle LoginButton { get; }
}

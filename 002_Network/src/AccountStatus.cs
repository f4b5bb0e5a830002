/// <summary>
/// Whether the account has finished logging in; only a logged account with a connected client
/// counts as online.
/// </summary>
public enum AccountStatus
{
    Disconnect,
    Logged,
}

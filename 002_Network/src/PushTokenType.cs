/// <summary>
/// Which push service the account's token was registered with.
/// </summary>
public enum PushTokenType
{
    None,
    /// <summary>Google Cloud Messaging (Android).</summary>
    GCM
}

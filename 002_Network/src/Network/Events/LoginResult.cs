namespace Network.Events
{
    /// <summary>
    /// The VALUE of a login reply's CODE node (LoginBase reads it into ResponseArgs.Value; a missing
    /// VALUE counts as 1).
    /// </summary>
    public enum LoginResult
    {
        /// <summary>
        /// The player belongs on another server: the client connects to the reply's SERVERID and
        /// logs in again there.
        /// </summary>
        CHANGE_SERVER = 3
    }
}

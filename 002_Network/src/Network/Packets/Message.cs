namespace Network.Packets
{
    /// <summary>
    /// Texts with a meaning of their own inside players' messages.
    /// </summary>
    public static class Message
    {
        /// <summary>
        /// The support service's question whether a problem was solved. A message whose text
        /// contains it is not shown to the player (UIMessage.ReceiveMessage).
        /// </summary>
        public const string SUPPORT_PROBLEM_SOLVED_QUESTION = "SUPPORT_PROBLEM_SOLVED_QUESTION";
    }
}

/// <summary>
/// The topic of a support question; it picks the support server's report topic the question is
/// filed under.
/// </summary>
public enum SupportQuestionType
{
    Payment,
    Game,
    Account,
    Other
}

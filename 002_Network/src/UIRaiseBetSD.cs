/// <summary>
/// Raise control of the phone layout: each game names its own label keys and layout
/// (e.g. UIRaiseBetSDBlackjack).
/// </summary>
public abstract class UIRaiseBetSD : UIRaiseBet
{
}

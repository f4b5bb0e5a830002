/// <summary>
/// Layer of a table's gift animations (Table.GUIGiftAnim); the blackjack table shows gifts in
/// the seats' gift views (Table.GetGiftView) instead.
/// </summary>
public class GUIGiftAnimator : UINode
{
}

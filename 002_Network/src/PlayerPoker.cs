/// <summary>
/// Abstract poker player exposing stake, dealer flag, state text and chat view.
/// </summary>
public abstract class PlayerPoker : PlayerBase
{
	public abstract double Stake { get; set; }

	public abstract bool IsDealer { get; set; }

	public abstract string State { get; set; }

    public abstract GUIChatView ChatView { get; }
};

/// <summary>
/// A roulette seat. Opponents' chips are drawn in the seat's colour (ChipColor, the index of the
/// opponent chip meshes in ChipStore), which is the seat index.
/// </summary>
public class PlayerRoulette : PlayerBase
{
	private PlayerInfo m_Info;

	public override PlayerType Type { get { return PlayerType.Host; } }
	public override PlayerInfo Info { get { return m_Info; } }

	public int ChipColor
	{
		get { return PlaceIndex; }
	}

	public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		m_Info = _Info;
		Leave = false;
		Gift = _Info.Gift;
		Money = _Info.DAmount;
	}

	public override void Unitialize()
	{
		Leave = true;
	}
}

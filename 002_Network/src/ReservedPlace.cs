/// <summary>
/// Pairs a player ID with a reserved place ID; Clone returns a new instance with the same two
/// values.
/// </summary>
public class ReservedPlace
{
    public ulong PlayerID;
    public int PlaceID;

    public ReservedPlace()
    {
    }

    public ReservedPlace(ulong _PlayerID, int _PlaceID)
    {
        PlayerID = _PlayerID;
        PlaceID = _PlaceID;
    }

    public ReservedPlace Clone()
    {
        return new ReservedPlace(PlayerID, PlaceID);
    }
}

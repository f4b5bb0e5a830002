/// <summary>
/// Who drives a seat: the local player (Manual), a remote player mirrored from server events
/// (Host), or a scripted tutorial seat.
/// </summary>
public enum PlayerType
{
	Manual,
	Host,
	Tutorial
}

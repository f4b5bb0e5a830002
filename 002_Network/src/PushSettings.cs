/*
 * Five on/off flags, one for each kind of push notification the player may receive.
 */
using UnityEngine;

public class PushSettings
{
	public bool ReceiveDailyBonus { get; set; }
	public bool ReceiveFriendsActivity { get; set; }
	public bool ReceiveGifts { get; set; }
	public bool ReceiveInvites { get; set; }
	public bool ReceiveMessages { get; set; }
}

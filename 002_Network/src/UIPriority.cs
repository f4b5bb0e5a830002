/// <summary>
/// Ordered UI priority levels, where the hex entries are 900, 950, 1000 and 1500, and Infinity is
/// int.MaxValue.
/// </summary>
public enum UIPriority
{
	Normal = 0,
	Chat = 700,
	MultiviewLockButton = 750,
	Replay = 800,
	MenuPanel = 850,
	MenuBar = 0x384,
	Notifications = 0x3B6,
	Dialog = 0x3E8,
	Popup = 0x5DC,
	MultiviewTutorial = 5000,
	Processing = 10000,
	Splash = 20000,
	Screenshot = 30000,
	BatteryWarning = 40000,
	Infinity = 0x7FFFFFFF
}

/*
 * Shows a battery icon in its own render group that survives scene loads and ignores input:
 * full-viewport when low, half-size and centred when critical, blinking once a second.
 */
using UnityEngine;

public class UIBatteryWarning : UINode
{
	private const float ANIMATION_PERIOD = 1f;

	private const float VISIBILITY_TIME = 0.3f;

	public static UIBatteryWarning Instantiate(bool _Critical)
	{
		UIBatteryWarning obj = Utility.CreateObject<UIBatteryWarning>(null, "battery_warning");
		obj.Create(_Critical);
		obj.IgnoreEvents = true;
		return obj;
	}

	private void Create(bool _Critical)
	{
		// The critical rect is half the viewport's width and height, centred: a 1920x1080 viewport
		// at the origin gives (480, 270, 960, 540).
		UIImage.Create(this, "battery_icon", _Critical ? new Rect(UICamera.viewPort.center.x - UICamera.viewPort.width / 4f, UICamera.viewPort.center.y - UICamera.viewPort.height / 4f, UICamera.viewPort.width / 2f, UICamera.viewPort.height / 2f) : UICamera.viewPort, UIRender.GetStyle(_Critical ? "battery_critical" : "battery_low"));
	}

	private void Update()
	{
		// Visible for the first 0.3 s of each second: at Time.time 12.2 the remainder 0.2 passes,
		// while at 12.5 it fails and alpha drops to 0.
		if (Time.time % 1f <= 0.3f)
		{
			SetAlpha(1);
		}
		else
		{
			SetAlpha(0);
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.BatteryWarning);
		Object.DontDestroyOnLoad(this);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return UIEventType.Invalid;
		}
	}

	private void CreateView()
	{
	}
}

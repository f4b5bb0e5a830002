/*
 * Manages a single screen-wide UI node whose four quadrant slots (TopLeft, TopRight, BottomLeft,
 * BottomRight) each hold at most one MultiviewNode, plus an All mode that shows every slot shrunk
 * into a 2x2 grid. Init builds one bucket per slot, the black separator lines and the lock button,
 * and it must run before input or Update reach this node. AttachViewToSlot places a view, and
 * SwitchToView changes the active slot and calls OnShow/OnHide on the views. RepositionViews
 * computes the target positions and scale, Update animates toward them, and LateUpdate narrows the
 * UI camera's culling mask to the active slot. Gestures in OnProcessEvent and warnings queued by
 * WarningViewSlot drive the switching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


//Description: managing of every UI's object, also managing of views and animations interface
[AddComponentMenu("Scripts/Managers/MultiviewManager")]
public class MultiviewManager : UINode
{
	#region Constants

	/// <summary>
	/// Length of the scale and position animation in seconds, measured with Time.time from
	/// m_RepositionStartTime.
	/// </summary>
	private const float VIEW_TRANSITION_TIME = 0.25f;
	/// <summary>
	/// Passed to the progress callback as a progress value of 0.3, not as a duration.
	/// </summary>
	private const float VIEW_CHANGE_TIME = 0.3f;

	#endregion

	#region Static Fields

	/// <summary>
	/// Assigned in DoAwake and cleared in DoDestroy, so it holds the last awakened manager.
	/// </summary>
	public static MultiviewManager instance;

	#endregion

	#region Fields

	//Animation
	private Vector2 m_FromScale;
	private Vector2 m_ToScale;
	/// <summary>
	/// Written only through IsSwitching, which also toggles IgnoreEvents.
	/// </summary>
	private bool m_IsSwitching;
	/// <summary>
	/// Time at which the current animated reposition began; Update derives the animation fraction
	/// from it.
	/// </summary>
	private float m_RepositionStartTime;

	//Views & Positions
	private readonly Dictionary<MultiviewSlot, UIMultiviewBucket> m_SlotBuckets = new Dictionary<MultiviewSlot, UIMultiviewBucket>();
	/// <summary>
	/// Slot to view map; a detached slot keeps its key with a null value, so readers check each
	/// value with IsNotNULL.
	/// </summary>
	private readonly Dictionary<MultiviewSlot, MultiviewNode> m_Views = new Dictionary<MultiviewSlot, MultiviewNode>();
	private readonly Dictionary<MultiviewSlot, Vector2> m_FromPositions = new Dictionary<MultiviewSlot, Vector2>();
	private readonly Dictionary<MultiviewSlot, Vector2> m_ToPositions = new Dictionary<MultiviewSlot, Vector2>();

	//Slots
	private UINode m_BucketsNode;
	/// <summary>
	/// MultiviewSlot.All means the grid is showing; any other value is the single slot filling the
	/// screen.
	/// </summary>
	private MultiviewSlot m_Slot = MultiviewSlot.TopLeft;

	//Warnings
	private UIMultiScreenLockButton m_LockButton;
	/// <summary>
	/// Slots whose views asked for attention; duplicates can be added, and GetWarningSlot prunes
	/// stale entries.
	/// </summary>
	private List<MultiviewSlot> m_WarningList = new List<MultiviewSlot>();
	/// <summary>
	/// Start of the current warning period; UpdateWarnings acts once WarningTime has passed since
	/// this moment.
	/// </summary>
	private float m_WarningPhaseStartTime;

	//BlackLines
	private UINode m_BlackLines;

	//Untils
	private bool m_Pressed = false;
	/// <summary>
	/// Single slot to return to when Escape or SwitchToWarningOrAllView leaves the grid.
	/// </summary>
	private MultiviewSlot m_LastSingleView = MultiviewSlot.TopLeft;

	#endregion


	#region Events

	//call this each trun multiview(include multiview monde)
	public event Action<MultiviewSlot> OnMultiviewChanged;
	public event Action<MultiviewSlot> OnMultiviewWarning;
	public event Action<Boolean> OnMultiviewLockedChanged;

	#endregion


	#region Properties

	/// <summary>
	/// Quadrant under the last check-phase TouchDown in All mode; it is set nowhere else.
	/// </summary>
	public MultiviewSlot CheckedSlot { get; private set; }

	/// <summary>
	/// Gap around each shrunken view in grid mode: (0.5 - scale) / 2 of the viewport per axis.
	/// Worked example: x = 0.5 * (0.5 - 0.498) = 0.001, so a 1024-wide viewport gives 1.024 units;
	/// y = 0.0015 times the height, minus the top bar in HD.
	/// </summary>
	public Vector2 MultiviewPadding
	{
		get
		{
			// The z component of the Vector3 is dropped when the result is assigned to a Vector2.
			Vector2 padding = (0.5f * (0.5f * Vector3.one - MultiviewScale));

			padding.x *= UICamera.viewPort.width;
			padding.y *= AppConfig.IS_HD ? UICamera.viewPort.height - TopBarHeight : UICamera.viewPort.height;

			return padding;
		}
	}

	public MultiviewNode   CurrentView { get { return GetViewInSlot(m_Slot); } }
	public MultiviewSlot   CurrentSlot { get { return m_Slot; } }
	public MultiviewNode[] Views       { get { return m_Views.Values.ToArray(); } }

	/// <summary>
	/// Reading this property also overwrites m_ToScale with the grid scale.
	/// </summary>
	private Vector3 MultiviewScale
	{
		get { return m_ToScale = new Vector3(0.498f, 0.497f, 1f);   }
	}
	/// <summary>
	/// Setting this also sets IgnoreEvents to the same value, so this node ignores input while an
	/// animation runs.
	/// </summary>
	public bool IsSwitching
	{
		get { return m_IsSwitching; }
		private set
		{
			m_IsSwitching = value;
			IgnoreEvents  = value;
		}
	}

	private bool LockMultiviewSupported
	{
		get { return AppConfig.IS_HD; }
	}
	/// <summary>
	/// Seconds a warning must wait before UpdateWarnings may switch to its slot.
	/// </summary>
	private float WarningTime
	{
		get { return 3.0f; }
	}
	/// <summary>
	/// Height of the strip reserved at the top in HD; slot rects and offsets start below it.
	/// </summary>
	private float TopBarHeight
	{
		get { return 59.0f; }
	}

	#endregion
	/// <summary>
	/// Adds the gestures OnProcessEvent handles to the base node's event set.
	/// </summary>
	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.Input; }
	}
	/// <summary>
	/// False when no lock button exists, so it is safe to read before Init.
	/// </summary>
	public bool Locked
	{
		get { return ExtensionUINode.IsNotNULL(m_LockButton) && m_LockButton.ScreenLocked; }
	}
	public UIMultiScreenLockButton LockButton
	{
		get { return m_LockButton; }
	}

	#region MonoBehaviour API

	protected override void DoAwake()
	{
		base.DoAwake();

		instance = this;
	}

	/// <summary>
	/// Clears the singleton and render group, then, only while a UICamera instance exists, XORs the
	/// four slot layer bits of the camera's culling mask.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();

		instance = null;
		UIRender.UnregisterGroup(this);

		if (UICamera.instance != null)
		{
			UICamera.Camera.cullingMask ^= Layers.GetFlags(new int[] {
				Layers.LT_UI, Layers.RT_UI,
				Layers.LB_UI, Layers.RB_UI,

			});
		}
	}

	#endregion

	#region Event Processing
	//called in UINode.Process every update in update loop
	public override void OnProcessEvent(UIEvent _Event)
	{
		// The lock button sees every event first, before the lock state is checked below.
		m_LockButton.ProcessEvent(_Event);

		if (Account.instance.EnableMultiview && !m_LockButton.ScreenLocked)
		{
			//Process events in single mode
			if (m_Slot == MultiviewSlot.All)
			{
				// In grid mode a tap picks a quadrant: the check phase records CheckedSlot, and
				// the real TouchDown arms m_Pressed and takes hot control.
				switch (_Event.Type)
				{
					case UIEventType.TouchDown:
					case UIEventType.TouchDown | UIEventType.Check:
									   {
										   if (_Event.IsCheck)
										   {
											   CheckedSlot = PosToSlot(_Event.Position);
										   }
										   else
										   {
											   m_Pressed = true;
										   }

										   UIRender.HotControl = UniqueID;
										   UseEvent(_Event);
									   }
									   break;

					// Switches only if this node still holds hot control and saw the press, so a
					// touch that began on another control does not switch.
					case UIEventType.TouchUp:
									   {
										   if (UIRender.HotControl == UniqueID && m_Pressed)
										   {
											   SwitchToTouchedView(_Event.Position);
										   }

										   m_Pressed = false;
									   }
									   break;

					case UIEventType.TwoFingerTap:
					case UIEventType.TwoFingerTap | UIEventType.Check:
									   {
										   if (_Event.IsCheck)
										   {
											   UIRender.HotControl = UniqueID;
										   }
										   else
										   {
											   SwitchToTouchedView(_Event.Position);
										   }

										   UseEvent(_Event);
									   }
									   break;

					// Escape in grid mode returns to the last single slot.
					case UIEventType.Input:
									   {
										   if (_Event.KeyCode == KeyCode.Escape)
										   {
											   SwitchToView(m_LastSingleView);
											   UseEvent(_Event);
										   }
									   }
									   break;
				}
			}
			//Process events in multiview
			else
			{
				// In single-slot mode a two-finger swipe moves to the adjacent quadrant, and a
				// two-finger tap opens the grid.
				switch (_Event.Type)
				{
					case UIEventType.TwoFingerSwipe:
									   {
										   SwitchToNeighbourView(_Event.Direction);
										   UseEvent(_Event);
									   }
									   break;
					case UIEventType.TwoFingerTap:
					case UIEventType.TwoFingerTap | UIEventType.Check:
									   {
										   if (_Event.IsCheck)
										   {
											   UIRender.HotControl = UniqueID;
											   UseEvent(_Event);
										   }
										   else
										   {
											   //some slots are hot
											   bool hot = false;
											   // The grid opens only if some other slot holds a
											   // view; with one view the tap is consumed and
											   // nothing else happens.
											   foreach (MultiviewSlot slot in Enum.GetValues(typeof(MultiviewSlot)))
											   {
												   if (slot != m_Slot && ExtensionUINode.IsNotNULL(GetViewInSlot(slot)))
												   {
													   hot = true;
													   break;
												   }
											   }

											   if (hot)
											   {
												   SwitchToView(MultiviewSlot.All);
											   }

											   UseEvent(_Event);
										   }
									   }
									   break;
				}

			}

			base.OnProcessEvent(_Event);
		}
		else if (Account.instance.EnableMultiview && m_LockButton.ScreenLocked && _Event.KeyCode == KeyCode.Escape)
		{
			//skipping event
			base.OnProcessEvent(_Event);

			// While locked, Escape still reaches the base node, but only an Input event triggers
			// the app-exit prompt.
			if (_Event.Type == UIEventType.Input)
			{
				MenuUtils.TryExitFromApp();

				UseEvent(_Event);
			}
		}
		else
		{
			base.OnProcessEvent(_Event);
		}
	}
	#endregion

	#region first Frame logic (processed before other objects Update)

	/// <summary>
	/// Runs the switch animation; the lock button stays hidden while it runs.
	/// </summary>
	private void Update()
	{
		if (IsSwitching)
		{
			m_LockButton.Visible = false;

			if (Time.time - m_RepositionStartTime < VIEW_TRANSITION_TIME)
			{
				// Linear interpolation. Worked example: 0.1 s into 0.25 s gives 0.4, so a scale
				// moving from 1 to 0.498 becomes 1 + (0.498 - 1) * 0.4 = 0.7992.
				float    normalizedAnimation = ((Time.time - m_RepositionStartTime) / VIEW_TRANSITION_TIME);
				Vector2 offset              = (m_ToScale - m_FromScale) * normalizedAnimation;

				foreach (KeyValuePair<MultiviewSlot, MultiviewNode> kvp in m_Views)
				{
					UINode view = kvp.Value;

					if (ExtensionUINode.IsNotNULL(view))
					{
						view.transform.parent.localScale = ExtensionVector.SetXY(view.transform.parent.localScale, m_FromScale + offset);

						Vector2 offsetPose = (m_ToPositions[kvp.Key] - m_FromPositions[kvp.Key]) * normalizedAnimation;
						view.transform.parent.localPosition = ExtensionVector.SetXY(view.transform.parent.localPosition, m_FromPositions[kvp.Key] + offsetPose);
					}
				}
			}
			else
			{
				// Past the duration, every view snaps to its exact target so rounding from the
				// last frame does not remain, and input is accepted again.
				IsSwitching = false;

				m_LockButton.Visible = LockMultiviewSupported && m_Slot == MultiviewSlot.All;

				foreach (KeyValuePair<MultiviewSlot, MultiviewNode> kvp in m_Views)
				{
					UINode view = kvp.Value;

					if (ExtensionUINode.IsNotNULL(view))
					{
						view.transform.parent.localPosition = ExtensionVector.SetXY(view.transform.parent.localPosition, m_ToPositions[kvp.Key]);
						view.transform.parent.localScale = ExtensionVector.SetXY(view.transform.parent.localScale, m_ToScale);
					}
				}

				//show black-lines
				if (m_Slot == MultiviewSlot.All) {
					m_BlackLines.gameObject.SetActive(true);
				}
			}

			// Fires on every animated frame, including the final snap.
			EventSink.InvokeMultiviewAnimated();
		}

		UpdateWarnings();
	}

	/// <summary>
	/// In single mode, only the active slot's layer stays in the culling mask, so views in the
	/// other slots are not drawn; during a switch and in the grid, all four layers are drawn.
	/// </summary>
	private void LateUpdate()
	{
		//Set the layer with offset in single-mode
		if (Account.instance.EnableMultiview)
		{
			if (!IsSwitching && m_Slot != MultiviewSlot.All)
			{
				Int32 mask = UICamera.Camera.cullingMask;
				mask &= ~Layers.GetFlags(new int[] { Layers.LT_UI, Layers.RT_UI, Layers.LB_UI, Layers.RB_UI });
				mask |= 1 << GetLayerBySlot(m_Slot);

				UICamera.Camera.cullingMask = mask;
			}
			else
			{
				UICamera.Camera.cullingMask |= Layers.GetFlags(new int[] { Layers.LT_UI, Layers.RT_UI, Layers.LB_UI, Layers.RB_UI });
			}
		}
	}

	#endregion

	#region API

	/// <summary>
	/// Center of a slot's bucket in world coordinates; for All or a missing bucket it returns the
	/// full camera width and height as a vector.
	/// </summary>
	public Vector2 SlotCenter(MultiviewSlot _Slot)
	{
		if (m_SlotBuckets.ContainsKey(_Slot))
		{
			return m_SlotBuckets[_Slot].RectInWCS.center;
		}

		return new Vector2(UICamera.width, UICamera.height);
	}
	public void ResetLockButton()
	{
		if (ExtensionUINode.IsNotNULL(m_LockButton))
		{
			m_LockButton.ScreenLocked = false;
		}
	}

	/// <summary>
	/// Must run before events and Update reach this node, since OnProcessEvent, Update and
	/// RepositionViews use m_LockButton and the buckets without null checks.
	/// </summary>
	public void Init()
	{
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Normal);

		InitViewBuckets();

		// Re-raises the button's lock changes through OnMultiviewLockedChanged.
		m_LockButton = UIMultiScreenLockButton.Create(this, "lock_button", RectInLCS);
		m_LockButton.OnLockedChanged += delegate (Boolean _State) {
			if (OnMultiviewLockedChanged != null)
			{
				OnMultiviewLockedChanged.Invoke(_State);
			}
		};
	}

	/// <summary>
	/// All is not a storage key, so it logs a warning and yields null; an empty slot also yields
	/// null.
	/// </summary>
	public MultiviewNode GetViewInSlot(MultiviewSlot _Slot)
	{
		if (_Slot == MultiviewSlot.All)
		{
			Print.LogWarning("Can't return view in slot " + _Slot);

			return null;
		}

		MultiviewNode mViewInSlot = null;
		m_Views.TryGetValue(_Slot, out mViewInSlot);

		return mViewInSlot;
	}

	/// <summary>
	/// Linear search by IsEqual; FirstOrDefault returns a default pair when nothing matches, which
	/// is mapped to null.
	/// </summary>
	public MultiviewSlot? GetSlotByView(MultiviewNode _View)
	{
		KeyValuePair<MultiviewSlot, MultiviewNode> pair = m_Views.FirstOrDefault(delegate (KeyValuePair<MultiviewSlot, MultiviewNode> slot)
		{
			return ExtensionUINode.IsEqual(slot.Value, _View);
		});

		return pair.Equals(default(KeyValuePair<MultiviewSlot, MultiviewNode>)) ? null : (MultiviewSlot?)pair.Key;
	}

	/// <summary>
	/// Falls back to the whole viewport when the view is not attached to any slot.
	/// </summary>
	public Rect GetBucketRect(MultiviewNode _Node)
	{
		var idx = GetSlotByView(_Node);

		if (idx.HasValue && m_SlotBuckets.ContainsKey(idx.Value))
		{
			return m_SlotBuckets[idx.Value].RectInWCS;
		}

		return UICamera.viewPort;
	}
	/// <summary>
	/// Replaces any view already in the slot, then snaps all views into place without animation.
	/// </summary>
	public void AttachViewToSlot(MultiviewSlot _Slot, MultiviewNode _View, bool _Animated = false)
	{
		if (_Slot == MultiviewSlot.All)
		{
			Print.LogError("Invalid slot");

			return;
		}

		DetachViewFromSlot(_Slot);

		// For MenuLobby in a bottom slot whose bucket Order is higher than the other bottom
		// bucket's, all buckets are relinked: the target bucket first, then the other bottom one,
		// then both top ones, with the black lines last.
		if (_View is MenuLobby)
		{
			if (_Slot == MultiviewSlot.BottomLeft || _Slot == MultiviewSlot.BottomRight)
			{
				int leftOrder  = m_SlotBuckets[MultiviewSlot.BottomLeft].Order;
				int rightOrder = m_SlotBuckets[MultiviewSlot.BottomRight].Order;

				if ((rightOrder < leftOrder && _Slot == MultiviewSlot.BottomLeft)
					||
					(leftOrder < rightOrder && _Slot == MultiviewSlot.BottomRight))
				{
					foreach (UIMultiviewBucket bucket in m_SlotBuckets.Values)
					{
						m_BucketsNode.UnlinkChild(bucket);
					}
					m_BucketsNode.UnlinkChild(m_BlackLines);

					m_BucketsNode.LinkChild(m_SlotBuckets[_Slot]);
					m_BucketsNode.LinkChild(m_SlotBuckets[_Slot == MultiviewSlot.BottomLeft ? MultiviewSlot.BottomRight : MultiviewSlot.BottomLeft]);
					m_BucketsNode.LinkChild(m_SlotBuckets[MultiviewSlot.TopLeft]);
					m_BucketsNode.LinkChild(m_SlotBuckets[MultiviewSlot.TopRight]);

					// IMPORTANT: we should keep this hings last, or it will be covered up by all the panels with higher slot order.
					m_BucketsNode.LinkChild(m_BlackLines);

					Print.Log("Reorder multiview slots");
				}
			}
		}

		// The bucket becomes the view's container; positions and scale are then set on the view's
		// parent transform.
		_View.OnAttachView(_Slot, m_SlotBuckets[_Slot]);

		// OnShow is called only when the slot is visible now, meaning it is the active slot or the
		// grid is showing.
		if (_Slot == m_Slot || m_Slot == MultiviewSlot.All)
		{
			_View.OnShow();
		}

		// In HD the view is shifted up by the top bar height.
		_View.Offset = AppConfig.IS_HD ? new Vector2(0, -TopBarHeight) : new Vector2(0, 0);

		//Set the layer with offset
		if (Account.instance.EnableMultiview)
		{
			// The per-slot layer is what LateUpdate's culling mask uses to hide the other slots.
			_View.gameObject.SetLayer(GetLayerBySlot(_Slot), true);
		}

		m_Views[_Slot] = _View;
		Print.Log(string.Format("Multiview: {0} attached to {1}", _View.name, _Slot));

		//Reposition views
		RepositionViews(false);
	}

	/// <summary>
	/// If a warning is queued for a slot other than the current one, the phase start is moved back
	/// by WarningTime so UpdateWarnings can act at once; otherwise this toggles between the grid
	/// and the last single slot.
	/// </summary>
	public void SwitchToWarningOrAllView()
	{
		if (m_WarningList.Count > 0 && GetWarningSlot() != CurrentSlot)
		{
			m_WarningPhaseStartTime = Time.time - WarningTime;

			UpdateWarnings();
		}
		else
		{
			if (CurrentSlot != MultiviewSlot.All)
			{
				SwitchToView(MultiviewSlot.All);
			}
			else
			{
				SwitchToView(m_LastSingleView);
			}
		}
	}

	/// <summary>
	/// Ignored for an empty single slot; when locked in grid mode, picking a single slot calls
	/// Spell on that bucket and does not switch.
	/// </summary>
	public void SwitchToView(MultiviewSlot _Slot)
	{
		if (_Slot != MultiviewSlot.All && ExtensionUINode.IsNULL(GetViewInSlot(_Slot)))
		{
			Print.LogWarning("There is no any view in " + _Slot + " slot");

			return;
		}

		if (Account.instance.EnableMultiview && m_LockButton.ScreenLocked && m_Slot == MultiviewSlot.All && _Slot != MultiviewSlot.All)
		{
			m_SlotBuckets[_Slot].Spell();

			return;
		}

		UIKeyboard.Instance.Hide();
		// Shows the lock button only in HD with multiview enabled, and in effect only when the
		// target is the grid.
		m_LockButton.Visible = Account.instance.EnableMultiview && LockMultiviewSupported && (_Slot == MultiviewSlot.All || m_Slot == MultiviewSlot.All && m_LockButton.ScreenLocked);

		MultiviewSlot prevSlot = m_Slot;

		//Swap
		m_Slot = _Slot;

		// Leaving one single slot for another hides the previous view; leaving the grid hides
		// every view except the target.
		if (_Slot != MultiviewSlot.All)
		{
			if (prevSlot != m_Slot && prevSlot != MultiviewSlot.All)
			{
				CallOnHideForViewInSlot(prevSlot);
			}

			if (prevSlot == MultiviewSlot.All)
			{
				if (m_Slot != MultiviewSlot.TopLeft)
				{
					CallOnHideForViewInSlot(MultiviewSlot.TopLeft);
				}

				if (m_Slot != MultiviewSlot.TopRight)
				{
					CallOnHideForViewInSlot(MultiviewSlot.TopRight);
				}

				if (m_Slot != MultiviewSlot.BottomLeft)
				{
					CallOnHideForViewInSlot(MultiviewSlot.BottomLeft);
				}

				if (m_Slot != MultiviewSlot.BottomRight)
				{
					CallOnHideForViewInSlot(MultiviewSlot.BottomRight);
				}
			}

			MultiviewNode view = GetViewInSlot(_Slot);

			if (ExtensionUINode.IsNotNULL(view))
			{
				// Animates only when the slot actually changes; reselecting the same slot snaps
				// the views immediately.
				Boolean animated = Account.instance.EnableMultiview && m_Slot != prevSlot;
				ShowSingleView(view, m_Slot, animated);

				if (prevSlot != m_Slot && prevSlot != MultiviewSlot.All)
				{
					// Coming from the grid, the target view is already shown, so OnShow is called
					// only when coming from another single slot.
					CallOnShowForViewInSlot(m_Slot);
				}

			}

			m_LastSingleView = _Slot;
		}
		else
		{
			// OnShow goes to every slot except the previous one, whose view was already visible.
			ShowMultiview();
			if (prevSlot != MultiviewSlot.TopLeft)
			{
				CallOnShowForViewInSlot(MultiviewSlot.TopLeft);
			}

			if (prevSlot != MultiviewSlot.TopRight)
			{
				CallOnShowForViewInSlot(MultiviewSlot.TopRight);
			}

			if (prevSlot != MultiviewSlot.BottomLeft)
			{
				CallOnShowForViewInSlot(MultiviewSlot.BottomLeft);
			}

			if (prevSlot != MultiviewSlot.BottomRight)
			{
				CallOnShowForViewInSlot(MultiviewSlot.BottomRight);
			}

		}

		if (OnMultiviewChanged != null)
		{
			OnMultiviewChanged.Invoke(m_Slot);
		}
	}

	private void CallOnShowForViewInSlot(MultiviewSlot _Slot)
	{
		var viewInSlot = GetViewInSlot(_Slot);
		if (ExtensionUINode.IsNotNULL(viewInSlot))
		{
			viewInSlot.OnShow();
		}
	}

	private void CallOnHideForViewInSlot(MultiviewSlot _Slot)
	{
		var viewInSlot = GetViewInSlot(_Slot);
		if (ExtensionUINode.IsNotNULL(viewInSlot))
		{
			viewInSlot.OnHide();
		}
	}
	/// <summary>
	/// OnHide is called only if the view is visible now; OnDetachView is always called, and the key
	/// then keeps a null value.
	/// </summary>
	public void DetachViewFromSlot(MultiviewSlot _Slot)
	{
		if (_Slot == MultiviewSlot.All)
		{
			Print.LogError("Invalid slot");
			return;
		}

		MultiviewNode view = GetViewInSlot(_Slot);

		if (ExtensionUINode.IsNotNULL(view))
		{
			if (_Slot == m_Slot || m_Slot == MultiviewSlot.All)
			{
				view.OnHide();
			}

			view.OnDetachView();

			m_Views[_Slot] = null;
		}
	}

	public void DetachAllViews()
	{
		// Iterates over a copy because DetachViewFromSlot assigns into m_Views, which would
		// invalidate a live enumerator.
		var views = new Dictionary<MultiviewSlot, MultiviewNode>(m_Views);

		foreach (var item in views)
		{
			DetachViewFromSlot(item.Key);
		}
	}

	/// <summary>
	/// Picks the startup sequence by multiview support and HD; every path ends with the optional
	/// callback.
	/// </summary>
	public void InstantiateDefaultViews(Func<float, YieldInstruction> _Progress, Action _OnInstantiationEnd)
	{
		if (Account.instance.EnableMultiview)
		{
			if (AppConfig.IS_HD)
			{
				StartCoroutine(InstantiateDefaultViewsHDCoroutine(_Progress, _OnInstantiationEnd));
			}
			else
			{
				StartCoroutine(InstantiateDefaultViewsSDCoroutine(_Progress, _OnInstantiationEnd));
			}
		}
		else
		{
			StartCoroutine(InstantiateDefaultViewsCoroutine(_Progress, _OnInstantiationEnd));
		}
	}

	/// <summary>
	/// Ignores the request in grid mode unless locking is supported and active, and ignores a view
	/// already in the current slot.
	/// </summary>
	public void WarningViewSlot(MultiviewNode _View)
	{
		if (CurrentSlot == MultiviewSlot.All)
		{
			if (!LockMultiviewSupported || !m_LockButton.ScreenLocked)
				return;
		}

		if (CurrentSlot == GetSlotByView(_View))
		{
			return;
		}

		foreach (var item in m_Views)
		{
			if (ExtensionUINode.IsNotNULL(_View) && ExtensionUINode.IsEqual(_View, item.Value) && OnMultiviewWarning != null)
			{
				OnMultiviewWarning.Invoke(item.Key);
			}
		}

		if (ExtensionUINode.IsNotNULL(_View))
		{
			var slot = GetSlotByView(_View);

			if (slot != null && slot != MultiviewSlot.All)
			{
				// The timer starts only when the queue was empty, so later warnings share the
				// first one's delay.
				if (m_WarningList.Count == 0)
				{
					m_WarningPhaseStartTime = Time.time;
				}

				m_WarningList.Add(slot.Value);
			}
		}
	}

	#endregion

	#region Routines

	/// <summary>
	/// Each yield waits on whatever the progress callback returns, with values from 0 to 1.
	/// </summary>
	private IEnumerator InstantiateDefaultViewsCoroutine(Func<float, YieldInstruction> _Progress, Action _OnInstantiationEnd)
	{
		if (AppConfig.IS_HD)
		{
			UIMenuBarHD.Instantiate();
			yield return _Progress.Invoke(0.5f);
		}
		else
		{
			MenuLobby.Instantiate();
			yield return _Progress.Invoke(1.0f);
		}

		MenuMain.Instantiate();

		if (_OnInstantiationEnd != null)
		{
			_OnInstantiationEnd.Invoke();
		}
	}

	private IEnumerator InstantiateDefaultViewsSDCoroutine(Func<float, YieldInstruction> _Progress, Action _OnInstantiationEnd)
	{
		MenuSignals.Instantiate(UISignals.PageType.Messages, null, false, false);

		yield return _Progress.Invoke(0.1f);

		// A Table already current at startup is moved into a bottom slot, its old entry under
		// m_Slot is cleared, and the view switches to the slot the table reports.
		MultiviewNode curView = CurrentView;

		if (curView is Table)
		{
			Boolean attachLobby = false;

			if (attachLobby)
			{
				AttachViewToSlot(MultiviewSlot.BottomLeft, curView);

				MenuLobby.Instantiate();
				yield return _Progress.Invoke(0.2f);

				//Delete dummy
				m_Views[m_Slot] = null;

				SwitchToView(curView.Slot);
			}
			else
			{
				AttachViewToSlot(MultiviewSlot.BottomRight, curView);

				MenuTournaments.Instantiate();
				yield return _Progress.Invoke(0.2f);

				//Delete dummy
				m_Views[m_Slot] = null;

				SwitchToView(curView.Slot);
			}
		}
		else
		{
			MenuLobby.Instantiate();

			MenuTournaments.Instantiate();
		}

		yield return _Progress.Invoke(VIEW_CHANGE_TIME);

		// MenuMain is created only if TopLeft does not already hold one.
		if (!(GetViewInSlot(MultiviewSlot.TopLeft) is MenuMain))
		{
			MenuMain.Instantiate(true);
			yield return _Progress.Invoke(1.0f);
		}

		if (_OnInstantiationEnd != null)
		{
			_OnInstantiationEnd.Invoke();
		}
	}

	/// <summary>
	/// HD counterpart of the SD sequence: it also creates the HD menu bar and reports progress in
	/// steps of 0.2.
	/// </summary>
	private IEnumerator InstantiateDefaultViewsHDCoroutine(Func<float, YieldInstruction> _Progress, Action _OnInstantiationEnd)
	{
		MenuSignals.Instantiate(UISignals.PageType.Messages, null, false, true);

		yield return _Progress.Invoke(0.20f);

		UIMenuBarHD.Instantiate();

		yield return _Progress.Invoke(0.40f);

		MultiviewNode curView = CurrentView;

		if (curView is Table)
		{
			bool attachTutorial = false;

			if (!attachTutorial)
			{
				AttachViewToSlot(MultiviewSlot.BottomRight, curView);
				MenuTournaments.Instantiate();
			}

			//Delete dummy
			m_Views[m_Slot] = null;

			SwitchToView(curView.Slot);
		}
		else
		{
			yield return _Progress.Invoke(0.6f);

			MenuTournaments.Instantiate();
		}

		yield return _Progress.Invoke(0.80f);

		if (!(GetViewInSlot(MultiviewSlot.TopLeft) is MenuMain))
		{
			MenuMain.Instantiate(true);
		}

		if (_OnInstantiationEnd != null)
		{
			_OnInstantiationEnd.Invoke();
		}
	}

	#endregion

	#region Implementation

	/// <summary>
	/// Runs every frame from Update; it does nothing until a warning has waited WarningTime
	/// seconds.
	/// </summary>
	private void UpdateWarnings()
	{
		if (!Account.instance.EnableMultiview)
			return;

		bool warningsDelay = m_WarningList.Count > 0 && (Time.time - m_WarningPhaseStartTime) >= WarningTime;

		if (warningsDelay)
		{
			MultiviewNode currentView = CurrentView;

			// In grid mode, warnings switch away only while the lock button is visible and locked.
			if (CurrentSlot == MultiviewSlot.All)
			{
				if (!m_LockButton.Visible || !m_LockButton.ScreenLocked) //in this case we don't want to switch out of lobby view
				{
					return;
				}
			}

			//forbidden to switch to other slot if view in current slot has time to expire it warnings
			if (CurrentSlot != MultiviewSlot.All && (ExtensionUINode.IsNULL(currentView) || currentView.TimeToEndOfWarningPhase() > 0)) //in this case we don't want to switch quickly
			{
				return;
			}

			// Removes the chosen slot from the queue before switching, so it is not handled twice.
			MultiviewSlot? warningSlot = GetWarningSlot();

			if (warningSlot.HasValue)
			{
				m_WarningList.Remove(warningSlot.Value);

				SwitchToView(warningSlot.Value);
			}
		}
	}

	/// <summary>
	/// Picks the queued slot whose view has the least warning time left. Worked example: remaining
	/// times 1.5 and 0.5 choose the 0.5 slot. Returns null when nothing remains or when an
	/// exception is thrown.
	/// </summary>
	private MultiviewSlot? GetWarningSlot()
	{
		try
		{
			MultiviewSlot? slot = null;
			MultiviewNode view = null;
			// Iterates over a copy so stale entries can be removed from m_WarningList during the
			// loop.
			List<MultiviewSlot> list = new List<MultiviewSlot>(m_WarningList);

			foreach (MultiviewSlot warning in list)
			{
				MultiviewNode warningView = GetViewInSlot(warning);

				// Drops entries whose view is gone or whose warning phase has already ended
				// (negative remaining time).
				if (ExtensionUINode.IsNULL(warningView) || warningView.TimeToEndOfWarningPhase() < 0)
				{
					m_WarningList.Remove(warning);
				}
				else
				{
					if (slot == null || ExtensionUINode.IsNULL(view) || warningView.TimeToEndOfWarningPhase() < view.TimeToEndOfWarningPhase())
					{
						slot = warning;
						view = warningView;
					}
				}
			}

			return slot;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Recomputes the target position and scale for every occupied slot, then either snaps to them
	/// or arms Update's animation.
	/// </summary>
	private void RepositionViews(Boolean _Animated)
	{
		// The black lines stay hidden unless a condition below shows them now; otherwise Update
		// shows them when an animation into the grid ends.
		m_BlackLines.gameObject.SetActive(false);

		if (!Account.instance.EnableMultiview && !_Animated)
		{
			IsSwitching = false;

			if (m_Slot == MultiviewSlot.All)
			{
				m_BlackLines.gameObject.SetActive(true);
			}
		}

		if (Account.instance.EnableMultiview && Locked)
		{
			m_BlackLines.gameObject.SetActive(true);
		}

		m_ToPositions.Clear();
		m_FromPositions.Clear();

		// Grid mode uses the shrunken scale, and single mode uses full scale.
		m_ToScale = m_Slot == MultiviewSlot.All ? MultiviewScale : Vector3.one;

		Vector2 multiviewPadding = MultiviewPadding;

		foreach (KeyValuePair<MultiviewSlot, MultiviewNode> kvp in m_Views)
		{
			if (ExtensionUINode.IsNotNULL(kvp.Value))
			{
				Vector2 pos = m_Slot == MultiviewSlot.All ? GetSlotOffsetInMultiview(kvp.Key) : GetSlotOffsetInDefaultMode(kvp.Key);

				// Top-row slots get horizontal padding only.
				if (kvp.Key != MultiviewSlot.BottomLeft && kvp.Key != MultiviewSlot.BottomRight)
				{
					multiviewPadding.y = 0;
				}

				if (m_Slot == MultiviewSlot.All)
				{
					pos += multiviewPadding;
				}

				UINode view = kvp.Value;

				// Current parent transforms are the animation start values.
				m_FromScale = view.transform.parent.localScale;

				m_FromPositions.Add(kvp.Key, view.transform.parent.localPosition);
				m_ToPositions.Add(kvp.Key, pos);

				if (_Animated)
				{
					// Every occupied slot shares one start time and one IsSwitching flag.
					m_RepositionStartTime = Time.time;
					IsSwitching = true;

					m_LockButton.Visible = false;
				}
				else
				{
					view.transform.parent.localPosition = ExtensionVector.SetXY(view.transform.parent.localPosition, pos);
					view.transform.parent.localScale = ExtensionVector.SetXY(view.transform.parent.localScale, m_ToScale);
				}

				EventSink.InvokeMultiviewAnimated();
			}
		}
	}

	/// <summary>
	/// Guard: only valid when a single slot is active.
	/// </summary>
	private void ShowSingleView(MultiviewNode _View, MultiviewSlot _Slot, Boolean _Animated)
	{
		if (m_Slot == MultiviewSlot.All)
		{
			Print.LogError("ShowSingleView function should be used to show single view only. For multiview ShowMultiview function should be used.");
			return;
		}

		RepositionViews(_Animated);
	}

	/// <summary>
	/// Guard: only valid in grid mode; the move into the grid is always animated.
	/// </summary>
	private void ShowMultiview()
	{
		if (m_Slot != MultiviewSlot.All)
		{
			Print.LogError("ShowMultiview function should be used to show all views only. For single view ShowSingleView function should be used.");
			return;
		}

		RepositionViews(true);
	}

	/// <summary>
	/// Maps a screen point to a quadrant. The horizontal split is shifted down by half the top bar
	/// in HD. Worked example: halfHeight 384 gives a split at 384 + 29.5 = 413.5, so (100, 400) is
	/// TopLeft and (100, 420) is BottomLeft. Points outside the camera give All.
	/// </summary>
	private MultiviewSlot PosToSlot(Vector2 _TouchPos)
	{
		float mHCenter = UICamera.halfHeight + (AppConfig.IS_HD ? TopBarHeight * (1.0f / 2.0f) : 0);

		if (_TouchPos.x >= 0 && _TouchPos.x < UICamera.halfWidth)
		{
			if (_TouchPos.y >= 0 && _TouchPos.y < mHCenter)
			{
				return MultiviewSlot.TopLeft;
			}
			else if (_TouchPos.y >= mHCenter && _TouchPos.y <= UICamera.height)
			{
				return MultiviewSlot.BottomLeft;
			}
		}
		else if (_TouchPos.x >= UICamera.halfWidth && _TouchPos.x <= UICamera.width)
		{
			if (_TouchPos.y >= 0 && _TouchPos.y < mHCenter)
			{
				return MultiviewSlot.TopRight;
			}
			else if (_TouchPos.y >= mHCenter && _TouchPos.y <= UICamera.height)
			{
				return MultiviewSlot.BottomRight;
			}
		}

		return MultiviewSlot.All;
	}
	/// <summary>
	/// All from PosToSlot falls through without switching.
	/// </summary>
	private void SwitchToTouchedView(Vector2 _TouchPos)
	{
		switch (PosToSlot(_TouchPos))
		{
			case MultiviewSlot.TopLeft:
				SwitchToView(MultiviewSlot.TopLeft);
				break;
			case MultiviewSlot.BottomLeft:
				SwitchToView(MultiviewSlot.BottomLeft);
				break;
			case MultiviewSlot.TopRight:
				SwitchToView(MultiviewSlot.TopRight);
				break;
			case MultiviewSlot.BottomRight:
				SwitchToView(MultiviewSlot.BottomRight);
				break;
		}
	}
	/// <summary>
	/// Swiping up from a top slot goes to the slot below it, and swiping right from a right slot
	/// goes to its left neighbour; the other directions are the mirror cases. Swipes that would
	/// leave the 2x2 grid do nothing.
	/// </summary>
	private void SwitchToNeighbourView(UIEventDirection _Direction)
	{
		switch (_Direction)
		{
			case UIEventDirection.Up:
				if (m_Slot == MultiviewSlot.TopLeft)
				{
					SwitchToView(MultiviewSlot.BottomLeft);
				}
				if (m_Slot == MultiviewSlot.TopRight)
				{
					SwitchToView(MultiviewSlot.BottomRight);
				}
				break;

			case UIEventDirection.Down:
				if (m_Slot == MultiviewSlot.BottomLeft)
				{
					SwitchToView(MultiviewSlot.TopLeft);
				}
				if (m_Slot == MultiviewSlot.BottomRight)
				{
					SwitchToView(MultiviewSlot.TopRight);
				}
				break;

			case UIEventDirection.Right:
				if (m_Slot == MultiviewSlot.TopRight)
				{
					SwitchToView(MultiviewSlot.TopLeft);
				}
				if (m_Slot == MultiviewSlot.BottomRight)
				{
					SwitchToView(MultiviewSlot.BottomLeft);
				}
				break;

			case UIEventDirection.Left:
				if (m_Slot == MultiviewSlot.TopLeft)
				{
					SwitchToView(MultiviewSlot.TopRight);
				}
				if (m_Slot == MultiviewSlot.BottomLeft)
				{
					SwitchToView(MultiviewSlot.BottomRight);
				}
				break;
		}
	}
	/// <summary>
	/// Creates the four buckets, each covering the full slot rect, and then the black line node, so
	/// the lines are linked after the buckets.
	/// </summary>
	private void InitViewBuckets()
	{
		m_BucketsNode = UINode.Create(this, "Bucket", UICamera.viewPort);

		UIMultiviewBucket bRightNode = UIMultiviewBucket.Create(m_BucketsNode, "bottomrightbucket", GetSlotRect());
		m_SlotBuckets.Add(MultiviewSlot.BottomRight, bRightNode);

		UIMultiviewBucket bLeftNode = UIMultiviewBucket.Create(m_BucketsNode, "bottomleftbutcket", GetSlotRect());
		m_SlotBuckets.Add(MultiviewSlot.BottomLeft, bLeftNode);

		UIMultiviewBucket tLeftNode = UIMultiviewBucket.Create(m_BucketsNode, "topleftbucket", GetSlotRect());
		m_SlotBuckets.Add(MultiviewSlot.TopLeft, tLeftNode);

		UIMultiviewBucket tRightNode = UIMultiviewBucket.Create(m_BucketsNode, "toprightbucket", GetSlotRect());
		m_SlotBuckets.Add(MultiviewSlot.TopRight, tRightNode);

		m_BlackLines = UINode.Create(m_BucketsNode, "black_lines", m_BucketsNode.RectInLCS);
		// Separator between the rows: it starts 2 * padding.y above the bottom row and is widened
		// by a ceiling remainder to cover fractional pixels. Worked example: with an HD height of
		// 768, y = 413.5 - 2.127 = 411.373, and height = 2.127 + ceil(412 - 411.373) = 3.127.
		UIImage.Create(m_BlackLines, "horizontal_line", new Rect(
			0.0f,
			GetSlotOffsetInMultiview(MultiviewSlot.BottomLeft).y - 2.0f * MultiviewPadding.y,
			UICamera.width,
			2.0f * MultiviewPadding.y + Mathf.Ceil(Mathf.Ceil(GetSlotOffsetInMultiview(MultiviewSlot.BottomLeft).y - 2.0f * MultiviewPadding.y) - GetSlotOffsetInMultiview(MultiviewSlot.BottomLeft).y + 2.0f * MultiviewPadding.y)
		), UIRender.GetStyle("blank_image"));

		// Vertical separator built the same way from the TopRight offset and padding.x.
		UIImage.Create(m_BlackLines, "vertical_line", new Rect(
			GetSlotOffsetInMultiview(MultiviewSlot.TopRight).x - MultiviewPadding.x,
			0.0f,
			MultiviewPadding.x + Mathf.Ceil(Mathf.Ceil(GetSlotOffsetInMultiview(MultiviewSlot.TopRight).x - MultiviewPadding.x) - GetSlotOffsetInMultiview(MultiviewSlot.TopRight).x + MultiviewPadding.x),
			UICamera.height
		), UIRender.GetStyle("blank_image"));

		// left line
		UIImage.Create(m_BlackLines, "left_line", new Rect(
			0.0f,
			0.0f,
			Mathf.Ceil(MultiviewPadding.x),
			UICamera.height),
			UIRender.GetStyle("blank_image"));

		// right line
		UIImage.Create(m_BlackLines, "right_line", new Rect(
			UICamera.width - Mathf.Ceil(MultiviewPadding.x),
			0.0f,
			Mathf.Ceil(MultiviewPadding.x),
			UICamera.height),
			UIRender.GetStyle("blank_image"));

		// bottom line
		UIImage.Create(m_BlackLines, "bottom_line", new Rect(
			0.0f,
			UICamera.height - Mathf.Ceil(MultiviewPadding.y),
			UICamera.width,
			Mathf.Ceil(MultiviewPadding.y)),
			UIRender.GetStyle("blank_image"));

		// Hidden until RepositionViews or Update shows the grid.
		m_BlackLines.gameObject.SetActive(false);
	}
	/// <summary>
	/// In HD the slot area starts below the top bar.
	/// </summary>
	private Rect GetSlotRect()
	{
		if (AppConfig.IS_HD)
		{
			return new Rect(0, TopBarHeight, UICamera.width, UICamera.height - TopBarHeight);
		}

		return new Rect(0, 0, UICamera.width, UICamera.height);
	}
	/// <summary>
	/// Places the active slot at the screen origin and its neighbours one screen away. Worked
	/// example: with TopRight active and a width of 1024, TopLeft goes to x = -1024 and TopRight to
	/// x = 0. This also resets m_ToScale to 1.
	/// </summary>
	private Vector2 GetSlotOffsetInDefaultMode(MultiviewSlot _Slot)
	{
		m_ToScale = new Vector3(1.0f, 1.0f, 1.0f);

		Vector2   actualPos      = new Vector2(); //TopLeft
		Vector2   topRight       = new Vector2();
		Vector2   botLeft        = new Vector2();
		Vector2   botRight       = new Vector2();

		float viewPortW = UICamera.width;
		float viewPortH = UICamera.height;
		float topBarHeight = AppConfig.IS_HD ? TopBarHeight : 0.0f;


		actualPos = new Vector2(0, topBarHeight);

		if (m_Slot == MultiviewSlot.TopRight)
		{
			actualPos = new Vector2(-viewPortW, topBarHeight);
		}
		else if (m_Slot == MultiviewSlot.BottomLeft)
		{
			actualPos = new Vector2(0, -viewPortH + topBarHeight);
		}
		else if (m_Slot == MultiviewSlot.BottomRight)
		{
			actualPos = new Vector2(-viewPortW, -viewPortH + topBarHeight);
		}

		topRight = actualPos + new Vector2(viewPortW, 0);
		botLeft = actualPos + new Vector2(0, viewPortH);
		botRight = actualPos + new Vector2(viewPortW, viewPortH);

		switch (_Slot)
		{
			case MultiviewSlot.TopLeft: return actualPos;
			case MultiviewSlot.TopRight: return topRight;
			case MultiviewSlot.BottomLeft: return botLeft;
			case MultiviewSlot.BottomRight: return botRight;
		}

		return actualPos;
	}
	/// <summary>
	/// Each grid cell is half the width and half the usable height. Worked example: in HD with a
	/// height of 768, the cell height is (768 - 59) / 2 = 354.5, so the bottom row starts at 59 +
	/// 354.5 = 413.5, which matches PosToSlot's split.
	/// </summary>
	private Vector2 GetSlotOffsetInMultiview(MultiviewSlot _Slot)
	{
		m_ToScale = MultiviewScale;

		float viewPortW = UICamera.halfWidth;
		float viewPortH = AppConfig.IS_HD ? (1.0f / 2.0f) * (UICamera.height - TopBarHeight) : UICamera.halfHeight;

		Vector2 topLeft  = AppConfig.IS_HD ? new Vector2(0, TopBarHeight) : new Vector2(0, 0);
		Vector2 topRight = AppConfig.IS_HD ? new Vector2(viewPortW, TopBarHeight) : new Vector2(viewPortW, 0);

		Vector2 botLeft;
		Vector2 botRight;

		botLeft = new Vector2(0, topLeft.y + viewPortH);
		botRight = new Vector2(viewPortW, topRight.y + viewPortH);

		switch (_Slot)
		{
			case MultiviewSlot.TopLeft: return new Vector2(topLeft.x, topLeft.y);
			case MultiviewSlot.TopRight: return new Vector2(topRight.x, topRight.y);
			case MultiviewSlot.BottomLeft: return new Vector2(botLeft.x, botLeft.y);
			case MultiviewSlot.BottomRight: return new Vector2(botRight.x, botRight.y);
		}

		return new Vector2(topLeft.x, topLeft.y);
	}
	/// <summary>
	/// Layer assigned to a slot's view; All falls back to the TopLeft layer.
	/// </summary>
	private int GetLayerBySlot(MultiviewSlot _Slot)
	{
		switch (_Slot)
		{
			case MultiviewSlot.TopLeft:     return Layers.LT_UI;
			case MultiviewSlot.TopRight:    return Layers.RT_UI;
			case MultiviewSlot.BottomLeft:  return Layers.LB_UI;
			case MultiviewSlot.BottomRight: return Layers.RB_UI;
		}

		return Layers.LT_UI;
	}

	#endregion
}

/*
 * Lays out and animates the controls of a blackjack control bar for several screen modes, which
 * mostly differ in where the chat sits. Create fills ButtonRect with one layout function per
 * ButtonType. Each function maps a mode to a rect, or to null when that control is hidden in the
 * mode, and many functions build on another type's rect. Controls are registered per type with
 * AddControl. ChangedMode queues animations that carry every registered node from its rect in the
 * old mode to its rect in the new one. Update plays the queue one animation at a time, and
 * ChatOpened is raised when an animation into OpenChat finishes.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;


/// <summary>
/// Buttons and ButtonRect are only assigned in Create, so Create (which Instantiate calls) has to
/// run before AddControl, ChangedMode or GetRectForCurrentMode.
/// </summary>
public class GUIBlackjackControlBarAnimatorHD: UINode
{
	const float MISC_BTNS_OFFSET_HORIZONTAL = 0f;
	const float CHAT_LEFT_OFFSET = 5f;
	const float LEFT_CONTROL_BUTTON_OFFSET = 0;
	const float RIGHT_CONTROL_BUTTON_OFFSET = 0;
	const float CONTROL_BUTTONS_CHAT_OFFSET = 1;
	/// <summary>
	/// Negative spacing: each control button starts 8 units left of the previous button's right
	/// edge, so neighbours overlap.
	/// </summary>
	const float CONTROL_BTN_OFFSET_HORIZONTAL = -8f;
	const float CONTROL_BTN_OFFSET_Y = 2f;
	/// <summary>
	/// Same idea for the toggle row, which overlaps neighbours by 7 units.
	/// </summary>
	const float TOGGLE_BUTTONS_OFFSET_HORIZONTAL = -7f;
	/// <summary>
	/// Gaps between the chat rect and the misc button columns; the LeftMiscButtons and
	/// RightMiscButtons layouts pick one by mode.
	/// </summary>
	const float MISC_BUTTONS_CHAT_OFFSET_CENTER_CHAT = 2;
	const float MISC_BUTTONS_CHAT_OFFSET_LEFT_CHAT = 3;
	const float MISC_BUTTONS_CHAT_OFFSET_RIGHT_CHAT = 2;
	const float CONTROL_BAR_BOTTOM_PADDING = 0f;
#pragma warning disable 162

	#region Vars

	/// <summary>
	/// The mode the layout is heading to. ChangedMode sets it at once, before the queued animations
	/// play, so readers see the target mode during a transition.
	/// </summary>
	BlackjackScreenMode m_CurrentMode;

	/// <summary>
	/// Pending transitions, played strictly in order; one ChangedMode call may add two.
	/// </summary>
	readonly Queue<AnimationBase> m_AnimationQueue = new Queue<AnimationBase>();

	/// <summary>
	/// The transition being played, or null when idle.
	/// </summary>
	AnimationBase m_CurrentAnimation = null;

	const float ANIMATION_TIME = 0.3f;

	#endregion

	#region Events
	/// <summary>
	/// Raised by the end action of an animation whose target is OpenChat, so it fires once that
	/// slide has finished, not when ChangedMode is called.
	/// </summary>
	public event Action ChatOpened;
	#endregion
	#region Properties

	/// <summary>
	/// Creates the node under _Group and runs Create with the whole viewport rect, which builds the
	/// layout table.
	/// </summary>
	public static GUIBlackjackControlBarAnimatorHD Instantiate(UINode _Group)
	{
		GUIBlackjackControlBarAnimatorHD lControlBar = UITools.CreateObject<GUIBlackjackControlBarAnimatorHD>(_Group, "ControlBarAnimator");
		lControlBar.Create(UICamera.viewPort);

		return lControlBar;
	}

	public BlackjackScreenMode CurrentMode
	{
		get { return m_CurrentMode; }
	}

	/// <summary>
	/// Per-type layout functions. A null result means the control has no place in that mode, so
	/// animations fade it out or leave it hidden.
	/// </summary>
	public Dictionary<ButtonType, Func<BlackjackScreenMode, Rect?>> ButtonRect { get; private set; }

	/// <summary>
	/// Nodes registered per type; all nodes of one type receive the same rect.
	/// </summary>
	public Dictionary<ButtonType, List<UINode>> Buttons { get; private set; }

	static float ButtonsPanelWidth
	{
		// 55 % of the viewport width, truncated to whole units; a 1024-wide viewport gives
		// (int)563.2 = 563.
		get { return (int)(UICamera.viewPort.width * 0.55f); }
	}

	static float MiscButtonWidth
	{
		// A third of a control button, truncated, plus 6. With a 563 panel the control button is
		// 146.75 wide, so this is 48 + 6 = 54.
		get { return (int)(ControlButtonRect.width / 3f) + 6; }
	}

	static float MiscButtonsHeight
	{
		// The height from the top of the bar to the bottom of the viewport, always 104 given
		// ControlBarOffsetY.
		get { return UICamera.viewPort.height - ControlBarOffsetY; }
	}

	public static Rect ChatRect
	{
		get
		{
			// The chat gets the width left after the control panel, two misc columns and the left
			// margin: 1024 - (563 + 108 + 5) = 348. On a 768-high viewport it starts at 664 + 6 =
			// 670 and is 104 - 12 = 92 high.
			return new Rect(CHAT_LEFT_OFFSET,
			                ControlBarOffsetY + 6f,
			                UICamera.viewPort.width - (ButtonsPanelWidth + MiscButtonWidth * 2 + CHAT_LEFT_OFFSET),
			                UICamera.viewPort.height - ControlBarOffsetY - 12f);
		}
	}

	public static Rect OpenChatRect
	{
		// Fills the viewport below the menu bar, with a 5 unit margin at the left and top and
		// small margins at the right and bottom.
		get { return new Rect(5f, UIMenuBarHD.ViewHeight + 5f, UICamera.viewPort.width - 10f, UICamera.viewPort.height - UIMenuBarHD.ViewHeight - 11f); }
	}

	public static Rect ControlButtonRect
	{
		get
		{
			// Width is a quarter of the panel plus 24, which cancels the three 8-unit overlaps of
			// four adjacent buttons. (563 + 24) * .25 = 146.75, and 4 * 146.75 - 3 * 8 = 563, so
			// the row spans the panel exactly.
			return new Rect(LEFT_CONTROL_BUTTON_OFFSET, 0, (ButtonsPanelWidth - 8 * -3) * .25f, 56);
		}
	}

	public static float ControlBarOffsetY
	{
		// Top of the control bar, a fixed 104 units above the viewport bottom; 664 on a 768-high
		// viewport.
		get { return UICamera.viewPort.height - 104; }
	}

	public static UISize RaiseControlSize
	{
		// 12 units narrower than a control button, so the raise panel sits 6 units in from each
		// side of ControlButton3.
		get { return new UISize(ControlButtonRect.width - 12, 312); }
	}

	public bool IgnoreFreeChatNotification
	{
		get
		{
			// Reads the target mode, so this is already true while the slide towards DownChat or
			// OpenChat is still running.
			return m_CurrentMode == BlackjackScreenMode.DownChat || m_CurrentMode == BlackjackScreenMode.OpenChat;
		}
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Does nothing when the mode is unchanged. With _Instant the queued animations have zero
	/// duration and finish on their first step, but they still wait their turn in the queue.
	/// </summary>
	public void ChangedMode(BlackjackScreenMode _NewMode, bool _Instant = false)
	{
		if (m_CurrentMode == _NewMode)
		{
			return;
		}

		float lTime = _Instant ? 0 : ANIMATION_TIME;

		// Any move into or out of OpenChat goes through DownChat in two queued steps. For example,
		// LeftChat to OpenChat becomes LeftChat to DownChat, where every control except the chat
		// has a null rect and fades, and then DownChat to OpenChat.
		if (_NewMode == BlackjackScreenMode.OpenChat || m_CurrentMode == BlackjackScreenMode.OpenChat)
		{
			AddAnimation(m_CurrentMode, BlackjackScreenMode.DownChat, lTime);
			AddAnimation(BlackjackScreenMode.DownChat, _NewMode, lTime);
		}
		else
		{
			AddAnimation(m_CurrentMode, _NewMode, lTime);
		}
		// Assigned only after queuing, so the AddAnimation calls above received the old mode as
		// their source.
		m_CurrentMode = _NewMode;
	}

	public void AddControl(ButtonType _Type, UINode _Control)
	{
		if (!Buttons.ContainsKey(_Type))
		{
			Buttons.Add(_Type, new List<UINode>());
		}

		// Nodes added after a ChangedMode call are not part of animations already queued, because
		// AddAnimation copies the node lists when it runs.
		Buttons[_Type].Add(_Control);
	}

	public Rect GetRectForCurrentMode(ButtonType _ButtonType)
	{
		// Returns an all-zero Rect when the type has no function or is hidden in the current mode.
		// The function is evaluated twice, once for the test and once for the value.
		if (ButtonRect.ContainsKey(_ButtonType) && ButtonRect[_ButtonType](CurrentMode) != null)
		{
			return ButtonRect[_ButtonType](CurrentMode).Value;
		}

		return new Rect();
	}
	#endregion

	
	#region Private methods
	/// <summary>
	/// Steps the running animation first, then swaps in the next one if it finished. A freshly
	/// dequeued animation therefore gets its first step, and its start time, on the following call.
	/// </summary>
	void Update()
	{
		if (m_CurrentAnimation != null)
		{
			m_CurrentAnimation.Update();
		}

		//Check if current ani is done and if there another one awaiting
		if ((m_CurrentAnimation != null && m_CurrentAnimation.Done) || m_CurrentAnimation == null)
		{
			if (m_AnimationQueue.Count > 0)
			{
				m_CurrentAnimation = m_AnimationQueue.Dequeue();
			}
			else
			{
				m_CurrentAnimation = null;
			}
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		// The functions below chain through one another (ControlButton3 reads ControlButton2,
		// RaiseControl reads ControlButton3, and so on). Any type read inside a function needs an
		// entry; every ButtonType member gets one here.
		Buttons = new Dictionary<ButtonType, List<UINode>>();

		ButtonRect = new Dictionary<ButtonType, Func<BlackjackScreenMode, Rect?>>();

		// RightChat puts the chat 1 unit right of the control panel (564 with a 563 panel). The
		// centre modes centre it: (1024 - 348) / 2 = 338. DownChat keeps the bar's y and height
		// but takes the open chat's x and width.
		ButtonRect[ButtonType.Chat] = _ScreenMode =>
									  {
										  switch (_ScreenMode)
										  {
											  case BlackjackScreenMode.LeftChat:
												  return ChatRect;
											  case BlackjackScreenMode.RightChat:
												  return new Rect(ButtonsPanelWidth + CONTROL_BUTTONS_CHAT_OFFSET, ChatRect.y, ChatRect.width, ChatRect.height);
											  case BlackjackScreenMode.OpenChat:
												  return OpenChatRect;
											  case BlackjackScreenMode.DownChat:
												  return new Rect(OpenChatRect.x, ChatRect.y, OpenChatRect.width, ChatRect.height);
											  case BlackjackScreenMode.CenterChat:
											  case BlackjackScreenMode.CenterChatReflect:
												  return new Rect(((UICamera.viewPort.width - ChatRect.width) * 0.5f), ChatRect.y, ChatRect.width, ChatRect.height);
										  }
										  return null;
									  };

		ButtonRect[ButtonType.MenuButtons] = _ScreenMode =>
											 {
												 // Hidden in both full-width chat modes; otherwise a
												 // 140-wide column 3 units in from this node's right
												 // edge, 6 units below the menu bar.
												 if (_ScreenMode == BlackjackScreenMode.DownChat || _ScreenMode == BlackjackScreenMode.OpenChat)
												 {
													 return null;
												 }

												 return new Rect(RectInLCS.width - 140 - 3, UIMenuBarHD.ViewHeight + 6, 140, RectInLCS.height);
											 };

		// LeftChat aligns the row to the right edge (1024 - 563 = 461), RightChat to the left
		// edge. In the centre modes x comes from ControlButton2 and y is the viewport height minus
		// a button height plus 3, e.g. 768 - 56 + 3 = 715. ControlButton1 and ControlButton4 thus
		// form a second row at a larger y than ControlButton2 and ControlButton3.
		ButtonRect[ButtonType.ControlButton1] = _ScreenMode =>
												{
													switch (_ScreenMode)
													{
														case BlackjackScreenMode.LeftChat:
															return new Rect(UICamera.viewPort.width - ButtonsPanelWidth + LEFT_CONTROL_BUTTON_OFFSET,
															                ControlBarOffsetY + CONTROL_BTN_OFFSET_Y,
															                ControlButtonRect.width,
															                ControlButtonRect.height);

														case BlackjackScreenMode.RightChat:
															return new Rect(0 + LEFT_CONTROL_BUTTON_OFFSET, ControlBarOffsetY + CONTROL_BTN_OFFSET_Y, ControlButtonRect.width, ControlButtonRect.height);

														case BlackjackScreenMode.CenterChat:
														case BlackjackScreenMode.CenterChatReflect:
															// Relies on ControlButton2 returning a rect in both
															// centre modes, which its function does.
															Rect lRectCenterChat = ButtonRect[ButtonType.ControlButton2](_ScreenMode).Value;
															return new Rect(lRectCenterChat.x, UICamera.viewPort.height - ControlButtonRect.height + 3, ControlButtonRect.width, ControlButtonRect.height);
													}

													return null;
												};
		// In side modes it follows ControlButton1 with the 8-unit overlap: 461 + 146.75 - 8 =
		// 599.75 in LeftChat. CenterChat puts it at the left edge; CenterChatReflect puts it half
		// a panel from the right edge minus 2 (1024 - 281.5 - 2 = 740.5).
		ButtonRect[ButtonType.ControlButton2] = _ScreenMode =>
												{
													switch (_ScreenMode)
													{
														case BlackjackScreenMode.LeftChat:
														case BlackjackScreenMode.RightChat:
															if (ButtonRect[ButtonType.ControlButton1](_ScreenMode) == null)
															{
																return null;
															}

															var lRectEarly = ButtonRect[ButtonType.ControlButton1](_ScreenMode).Value;
															return new Rect(lRectEarly.xMax + CONTROL_BTN_OFFSET_HORIZONTAL, lRectEarly.y, ControlButtonRect.width, ControlButtonRect.height);
														case BlackjackScreenMode.CenterChat:
															return new Rect(LEFT_CONTROL_BUTTON_OFFSET, ControlBarOffsetY + CONTROL_BTN_OFFSET_Y, ControlButtonRect.width, ControlButtonRect.height);
														case BlackjackScreenMode.CenterChatReflect:
															return new Rect(UICamera.viewPort.width - ButtonsPanelWidth * .5f - 2,
															                ControlBarOffsetY + CONTROL_BTN_OFFSET_Y,
															                ControlButtonRect.width,
															                ControlButtonRect.height);
													}

													return null;
												};
		// Always right of ControlButton2 with the same overlap, so it exists exactly in the modes
		// where ControlButton2 does.
		ButtonRect[ButtonType.ControlButton3] = _ScreenMode =>
												{
													if (ButtonRect[ButtonType.ControlButton2](_ScreenMode) == null)
													{
														return null;
													}

													var lRectEarlyEarly = ButtonRect[ButtonType.ControlButton2](_ScreenMode).Value;

													return new Rect(lRectEarlyEarly.xMax + CONTROL_BTN_OFFSET_HORIZONTAL, lRectEarlyEarly.y, ControlButtonRect.width, ControlButtonRect.height);
												};
		// In side modes it continues the single row after ControlButton3, ending at 877.25 +
		// 146.75 = 1024 in LeftChat. In the centre modes it sits right of ControlButton1 on the
		// second row.
		ButtonRect[ButtonType.ControlButton4] = _ScreenMode =>
												{
													ButtonType lPlacer;
													if (_ScreenMode == BlackjackScreenMode.RightChat || _ScreenMode == BlackjackScreenMode.LeftChat)
													{
														lPlacer = ButtonType.ControlButton3;
													}
													else
													{
														lPlacer = ButtonType.ControlButton1;
													}

													if (ButtonRect[lPlacer](_ScreenMode) == null)
													{
														return null;
													}

													var lRectEarlyEarlyEarly = ButtonRect[lPlacer](_ScreenMode).Value;

													return new Rect(lRectEarlyEarlyEarly.xMax + CONTROL_BTN_OFFSET_HORIZONTAL, lRectEarlyEarlyEarly.y, ControlButtonRect.width, ControlButtonRect.height);
												};

		// Returns the bounding box of ControlButton3 and a raise panel standing on top of it,
		// extended upwards by UIRaiseBet.AllinButtonExtension. The panel is centred on the button
		// at x + 6, so the box keeps the button's x and width. Its height is 312 + 56 + the
		// extension, starting at the button's y - 312 - the extension.
		ButtonRect[ButtonType.RaiseControl] = _ScreenMode =>
											  {
												  if (ButtonRect[ButtonType.ControlButton3](_ScreenMode) == null)
												  {
													  return null;
												  }
												  var lRectLate = ButtonRect[ButtonType.ControlButton3](_ScreenMode).Value;

												  var lRect = new Rect(lRectLate.x + .5f * (lRectLate.width - RaiseControlSize.width),
												                       lRectLate.y - RaiseControlSize.height,
												                       RaiseControlSize.width,
												                       RaiseControlSize.height);

												  float lExtendedWidth = Mathf.Max(lRect.xMax, lRectLate.xMax) - Mathf.Min(lRect.x, lRectLate.x);
												  float lExtendedHeight = Mathf.Max(lRect.yMax, lRectLate.yMax) - Mathf.Min(lRect.y, lRectLate.y) + UIRaiseBet.AllinButtonExtension;

												  var lPosition = new Vector2(Mathf.Min(lRect.x, lRectLate.x), Mathf.Min(lRect.y, lRectLate.y) - UIRaiseBet.AllinButtonExtension);

												  return new Rect(lPosition.x, lPosition.y, lExtendedWidth, lExtendedHeight);
											  };

		// Side modes get a panel-wide strip one button high at the viewport bottom, on the same
		// side as the control buttons. The centre modes get half the panel plus 5 units, from the
		// bar top to the bottom: CenterChat at the right edge, CenterChatReflect at the left edge.
		ButtonRect[ButtonType.DeferedActionsButtons] = _ScreenMode =>
													   {
														   switch (_ScreenMode)
														   {
															   case BlackjackScreenMode.LeftChat:
																   return new Rect(UICamera.viewPort.width - ButtonsPanelWidth,
																                   UICamera.viewPort.height - ControlButtonRect.height + CONTROL_BAR_BOTTOM_PADDING,
																                   ButtonsPanelWidth,
																                   ControlButtonRect.height);
															   case BlackjackScreenMode.RightChat:
																   return new Rect(LEFT_CONTROL_BUTTON_OFFSET,
																                   UICamera.viewPort.height - ControlButtonRect.height + CONTROL_BAR_BOTTOM_PADDING,
																                   ButtonsPanelWidth,
																                   ControlButtonRect.height);
															   case BlackjackScreenMode.CenterChat:
																   return new Rect(UICamera.viewPort.width - ButtonsPanelWidth * .5f - 5, ControlBarOffsetY, ButtonsPanelWidth * .5f + 5, UICamera.viewPort.height - ControlBarOffsetY);
															   case BlackjackScreenMode.CenterChatReflect:
																   return new Rect(0, ControlBarOffsetY, ButtonsPanelWidth * .5f + 5, UICamera.viewPort.height - ControlBarOffsetY);
														   }
														   return null;
													   };

		// The toggle row starts at (0, 0) in every mode except the two full-width chat modes,
		// where it is hidden.
		ButtonRect[ButtonType.AutoSplitToggle] = _ScreenMode =>
												 {
													 if (_ScreenMode == BlackjackScreenMode.OpenChat || _ScreenMode == BlackjackScreenMode.DownChat)
													 {
														 return null;
													 }

													 return new Rect(LEFT_CONTROL_BUTTON_OFFSET, 0, ControlButtonRect.width, ControlButtonRect.height);
												 };
		// Follows AutoSplitToggle, overlapping it by 7 units.
		ButtonRect[ButtonType.AutoInsuranceToggle] = _ScreenMode =>
													 {
														 if (ButtonRect[ButtonType.AutoSplitToggle](_ScreenMode) == null)
														 {
															 return null;
														 }

														 var lRectEarlyEarly = ButtonRect[ButtonType.AutoSplitToggle](_ScreenMode).Value;

														 return new Rect(lRectEarlyEarly.xMax + TOGGLE_BUTTONS_OFFSET_HORIZONTAL, lRectEarlyEarly.y, ControlButtonRect.width, ControlButtonRect.height);
													 };
		// In the centre modes it drops to x 0, one button height above the bottom of the
		// DeferedActionsButtons height: 104 - 56 = 48. In side modes it continues the row after
		// AutoInsuranceToggle. The .Value read needs DeferedActionsButtons to have a rect in both
		// centre modes, which its function gives.
		ButtonRect[ButtonType.AutoBetToggle] = _ScreenMode =>
											   {
												   if (ButtonRect[ButtonType.AutoSplitToggle](_ScreenMode) == null)
												   {
													   return null;
												   }
												   if (_ScreenMode == BlackjackScreenMode.CenterChat || _ScreenMode == BlackjackScreenMode.CenterChatReflect)
												   {
													   var lRectDeferedActions = ButtonRect[ButtonType.DeferedActionsButtons](_ScreenMode).Value;
													   return new Rect(0, lRectDeferedActions.height - ControlButtonRect.height, ControlButtonRect.width, ControlButtonRect.height);
												   }

												   if (_ScreenMode == BlackjackScreenMode.RightChat || _ScreenMode == BlackjackScreenMode.LeftChat)
												   {
													   var lLate = ButtonRect[ButtonType.AutoInsuranceToggle](_ScreenMode).Value;
													   return new Rect(lLate.xMax + TOGGLE_BUTTONS_OFFSET_HORIZONTAL, lLate.y, ControlButtonRect.width, ControlButtonRect.height);
												   }

												   return null;
											   };
		// Right of AutoBetToggle with the toggle overlap, so in the centre modes it joins
		// AutoBetToggle's lower position.
		ButtonRect[ButtonType.CameraAnimationToggle] = _ScreenMode =>
													   {
														   if (ButtonRect[ButtonType.AutoBetToggle](_ScreenMode) == null)
														   {
															   return null;
														   }

														   var lRectEarlyEarly = ButtonRect[ButtonType.AutoBetToggle](_ScreenMode).Value;

														   return new Rect(lRectEarlyEarly.xMax + TOGGLE_BUTTONS_OFFSET_HORIZONTAL, lRectEarlyEarly.y, ControlButtonRect.width, ControlButtonRect.height);
													   };

		// Centre modes put the column left of the chat with a 2 unit gap (338 - 54 - 2 = 282).
		// Side modes put it right after the chat, 3 units away in LeftChat and 2 in RightChat.
		// Every misc column spans from the bar top to the viewport bottom.
		ButtonRect[ButtonType.LeftMiscButtons] = _ScreenMode =>
												 {
													 switch (_ScreenMode)
													 {
														 case BlackjackScreenMode.CenterChat:
														 case BlackjackScreenMode.CenterChatReflect:
															 if (ButtonRect[ButtonType.Chat](_ScreenMode) == null)
															 {
																 return null;
															 }

															 var lRectWide = ButtonRect[ButtonType.Chat](_ScreenMode).Value;
															 return new Rect(lRectWide.x - MiscButtonWidth - MISC_BUTTONS_CHAT_OFFSET_CENTER_CHAT, ControlBarOffsetY, MiscButtonWidth, MiscButtonsHeight);
														 case BlackjackScreenMode.LeftChat:
														 case BlackjackScreenMode.RightChat:
															 if (ButtonRect[ButtonType.Chat](_ScreenMode) == null)
															 {
																 return null;
															 }

															 var lLate = ButtonRect[ButtonType.Chat](_ScreenMode).Value;

															 float lOffsetChat = _ScreenMode == BlackjackScreenMode.LeftChat ? MISC_BUTTONS_CHAT_OFFSET_LEFT_CHAT :MISC_BUTTONS_CHAT_OFFSET_RIGHT_CHAT;

															 return new Rect(lLate.xMax + lOffsetChat, ControlBarOffsetY, MiscButtonWidth, MiscButtonsHeight);
													 }
													 return null;
												 };
		// Centre modes mirror the left column on the chat's right side (338 + 348 + 2 = 688); side
		// modes place it flush against LeftMiscButtons.
		ButtonRect[ButtonType.RightMiscButtons] = _ScreenMode =>
												  {
													  switch (_ScreenMode)
													  {
														  case BlackjackScreenMode.CenterChat:
														  case BlackjackScreenMode.CenterChatReflect:
															  if (ButtonRect[ButtonType.Chat](_ScreenMode) == null)
															  {
																  return null;
															  }

															  var lRectWide = ButtonRect[ButtonType.Chat](_ScreenMode).Value;
															  return new Rect(lRectWide.xMax + MISC_BUTTONS_CHAT_OFFSET_CENTER_CHAT, ControlBarOffsetY, MiscButtonWidth, MiscButtonsHeight);
														  case BlackjackScreenMode.LeftChat:
														  case BlackjackScreenMode.RightChat:
															  if (ButtonRect[ButtonType.LeftMiscButtons](_ScreenMode) == null)
															  {
																  return null;
															  }

															  var lLate = ButtonRect[ButtonType.LeftMiscButtons](_ScreenMode).Value;
															  return new Rect(lLate.xMax, lLate.y, MiscButtonWidth, MiscButtonsHeight);
													  }

													  return null;
												  };
	}

	/// <summary>
	/// Snapshots the rect of every registered node in both modes when the animation is queued.
	/// Viewport size and the node set are therefore fixed for that animation, even if it only
	/// starts later.
	/// </summary>
	void AddAnimation(BlackjackScreenMode _SourceMode, BlackjackScreenMode _TargetMode, float _Duration)
	{
		var lSourceRects = new Dictionary<UINode, Rect?>();
		var lTargetRects = new Dictionary<UINode, Rect?>();
		var lNodes = new List<UINode>();

		foreach (var lPair in Buttons)
		{
			// Lists here come from AddControl, which never stores a null one.
			if (lPair.Value == null)
			{
				continue;
			}

			var lButtonType = lPair.Key;

			foreach (var lButton in lPair.Value)
			{
				// Throws if a type in Buttons has no function in ButtonRect, so any new ButtonType
				// needs one in Create.
				lSourceRects[lButton] = ButtonRect[lButtonType](_SourceMode);
				lTargetRects[lButton] = ButtonRect[lButtonType](_TargetMode);
				lNodes.Add(lButton);
			}
		}

		//NOTE: Hack for callback
		if (_TargetMode == BlackjackScreenMode.OpenChat)
		{
			// The end action raises ChatOpened when this step completes. Because DownChat to
			// OpenChat is the second queued step, the event comes after the whole two-step slide.
			m_AnimationQueue.Enqueue(new AnimationBase(lSourceRects,
			                                           lTargetRects,
			                                           lNodes,
			                                           _Duration,
			                                           () =>
			                                           {
				                                           if (ChatOpened != null)
				                                           {
					                                           ChatOpened();
				                                           }
				                                           return;
			                                           }));
		}
		else
		{
			m_AnimationQueue.Enqueue(new AnimationBase(lSourceRects,
			                                           lTargetRects,
			                                           lNodes,
			                                           _Duration));
		}
	}
	#endregion

	
	#region NestedTypes

	/// <summary>
	/// Moves a fixed set of nodes from source to target rects over a duration. Its clock starts on
	/// the first Update, not at construction, so time spent waiting in the queue does not count.
	/// </summary>
	class AnimationBase
	{
		Dictionary<UINode, Rect?> m_SourceRects;
		Dictionary<UINode, Rect?> m_TargetRects;
		List<UINode> m_Nodes;
		/// <summary>
		/// Null until the first Update; Phase reads 0 until then.
		/// </summary>
		float? m_StartTime;
		float m_Duration;
		Action m_EndAction;

		public AnimationBase(Dictionary<UINode, Rect?> _SourceRects, Dictionary<UINode, Rect?> _TargetRects, List<UINode> _Nodes, float _Duration, Action _EndAction = null)
		{
			m_Duration = _Duration;
			m_SourceRects = _SourceRects;
			m_TargetRects = _TargetRects;
			m_Nodes = _Nodes;
			m_EndAction = _EndAction;
		}

		public bool Done
		{
			// Clamp01 makes Phase exactly 1 once the duration has passed, so this check reliably
			// turns true.
			get { return Mathf.Approximately(Phase, 1); }
		}

		float Phase
		{
			get
			{
				if (m_StartTime == null)
				{
					return 0;
				}
				// Zero duration counts as already complete, which also avoids dividing by zero.
				if (Mathf.Approximately(m_Duration, 0))
				{
					return 1;
				}

				// With a 0.3 s duration, Phase is 0.5 at 0.15 s after the start and stays 1 from
				// 0.3 s on.
				return Mathf.Clamp01((Time.time - m_StartTime.Value) / m_Duration);
			}
		}


		public void Update()
		{
			if (m_StartTime == null)
			{
				m_StartTime = Time.time;
			}

			foreach (var lNode in m_Nodes)
			{
				// A is the node's target rect and B its source rect.
				var lRectA = m_TargetRects[lNode];
				var lRectB = m_SourceRects[lNode];

				if (lRectA == null && lRectB != null)
				{
					// Only alpha is animated when fading out; the rect is left where it was. A
					// fading-in node is placed at its target rect.
					lNode.Color = new Color(1, 1, 1, 1 - Phase);
				}
				else if (lRectB == null && lRectA != null)
				{
					lNode.Rect = lRectA.Value;
					lNode.Color = new Color(1, 1, 1, Phase);
				}
				else
				{
					// Hidden in both modes: the node is left as it is, keeping its rect and alpha.
					if (lRectB == null && lRectA == null)
					{
						continue;
					}
					// Shown in both modes: each rect component is interpolated and the colour is
					// left alone. At Phase 0.5 an x moving from 461 to 0 is at 230.5.
					lNode.Rect = new Rect(Mathf.Lerp(lRectB.Value.x, lRectA.Value.x, Phase),
					                      Mathf.Lerp(lRectB.Value.y, lRectA.Value.y, Phase),
					                      Mathf.Lerp(lRectB.Value.width, lRectA.Value.width, Phase),
					                      Mathf.Lerp(lRectB.Value.height, lRectA.Value.height, Phase));
				}
			}
			// The end action runs on the step where Done first holds. The outer Update then
			// replaces this animation in the same call, so it is not stepped again.
			if (Done)
			{
				if (m_EndAction != null)
				{
					m_EndAction();
				}
			}
		}
	}

	/// <summary>
	/// Every member has a layout function in Create.
	/// </summary>
	public enum ButtonType
	{
		MenuButtons,
		ControlButton1,
		ControlButton2,
		ControlButton3,
		ControlButton4,
		RaiseControl,
		LeftMiscButtons,
		RightMiscButtons,
		AutoSplitToggle,
		AutoInsuranceToggle,
		AutoBetToggle,
		CameraAnimationToggle,
		DeferedActionsButtons,
		Chat
	}

	#endregion
}

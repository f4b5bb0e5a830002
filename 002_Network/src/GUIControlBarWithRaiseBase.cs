/*
 * Handles the touch gesture for a raise button that opens a bet slider, for abstract control bars
 * that supply the rects, limits and button. CreateRaiseControl builds one root node that covers
 * the button and the slider, with extra room above them. It places the button and a UIRaiseBet
 * slider inside that root and routes the slider's value to RaiseOrBet and its hiding to
 * OnHideRaiseControl. OnProcessEvent runs the gesture: a touch down on the button takes hot
 * control and opens the slider, or the tutorial the first time. A touch up on the button commits
 * the slider's rounded amount or a prepared bet. Dragging off the button switches the slider to
 * Fast, and tapping outside an open slider closes it.
 */
using UnityEngine;

using System;

public abstract class GUIControlBarWithRaiseBase : UINode
{
	public override UIEventType SupportEvents
	{
		// Touch down, move and up are added so that the node receives the full sequence that
		// OnProcessEvent tracks.
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp; }
	}

	public virtual UIButton ButtonRaise { get; set; }

    public Vector2 RaiseRootOffset { get; private set; }
    public UISize RaiseRectSize { get; private set; }
	/// <summary>
	/// Holds the negated corner of the root node as computed in CreateRaiseControl.
	/// </summary>
	protected Vector2 RaiseSliderOffset { get; private set; }
	public virtual UINode RaiseMovingNode { get; set; }

	public UIRaiseBet RaiseControlSlider { get; set; }
	public abstract Rect RaiseControlRect { get; }


	private bool m_DisableRaiseControl;
	/// <summary>
	/// Set to Min when the range collapses, so that a tap still bets; committed and cleared on
	/// touch up over the button, or cleared when the touch leaves the button while no slider
	/// exists.
	/// </summary>
	private double? m_PreparedBet;

	/// <summary>
	/// Setting true closes an open slider and ends the hover look; any assignment, true or false,
	/// kills a running tutorial.
	/// </summary>
	protected virtual bool DisableRaiseControl
	{
		get 
		{
			return m_DisableRaiseControl; 
		}
		set 
		{ 
			m_DisableRaiseControl = value;
			if(value && RaiseControlSlider.IsActiveSelf)
				HideRaiseControl();

            if(value)
                ButtonRaise.AreaHoverEnded();

			if(UIRaiseTutorial.InProgress)
				UIRaiseTutorial.KillTutorial();
		}
	}

    protected virtual bool HasTutorial
    {
        get { return true; }
    }

	protected abstract double Min { get; }
	protected abstract double Max { get; }

	/// <summary>
	/// The slider therefore opens at the minimum amount.
	/// </summary>
	protected double Default { get { return Min; } }

	protected virtual bool MaxIsAllMoney { get { return true; } }

	public abstract UINode RaiseButtonNode { get; }
	protected abstract Rect RaiseRect { get; }
	

	protected virtual void CreateScreenButtons()
	{
		CreateRaiseControl();
        
	}

	/// <summary>
	/// Worked example with AllinButtonExtension E = 30, controlRect (10,0,50,200) and buttonRect
	/// (0,210,80,40): Width = 80 and Height = 250 + 30 = 280. Offset = (0,-30), the button sits at
	/// (0,240) inside the root, and the slider sits at (10,0,50,230), so the slider grows upward
	/// into the reserved strip.
	/// </summary>
	protected void CreateRaiseControl()
	{		
		Rect controlRect	= RaiseControlRect;
		Rect buttonRect		= RaiseRect;

        // The union of both rects, plus the extension on top, becomes the root's size.
        float Width = Mathf.Max(controlRect.xMax, buttonRect.xMax) - Mathf.Min(controlRect.x, buttonRect.x);
        float Height = Mathf.Max(controlRect.yMax, buttonRect.yMax) - Mathf.Min(controlRect.y, buttonRect.y) + UIRaiseBet.AllinButtonExtension;
        
        Vector2 Offset = new Vector2(
            Mathf.Min(controlRect.x, buttonRect.x)
        ,   Mathf.Min(controlRect.y, buttonRect.y) - UIRaiseBet.AllinButtonExtension
        );

        Rect raiseRootRect = new Rect(0, 0, Width, Height);

        Rect buttonRectIncludedOffset = new Rect(buttonRect.x - Offset.x, buttonRect.y - Offset.y, buttonRect.width, buttonRect.height);

        RaiseSliderOffset = new Vector2(-Offset.x, -Offset.y);
        RaiseRectSize = new UISize(raiseRootRect.width, raiseRootRect.height);

        Rect raiseControlRectIncludedOffset = new Rect(controlRect.x - Offset.x, controlRect.y - Offset.y - UIRaiseBet.AllinButtonExtension, controlRect.width, controlRect.height + UIRaiseBet.AllinButtonExtension);



        RaiseMovingNode = UINode.Create(this.RaiseButtonNode, "raise_root", raiseRootRect);
        RaiseMovingNode.Offset = Offset;

        // The root's corner relative to the button's corner; in the example this is (0,-240).
        this.RaiseRootOffset = new Vector2(Offset.x - buttonRect.x, Offset.y - buttonRect.y);

        ButtonRaise = CreateCustomRaiseButton(buttonRectIncludedOffset, RaiseMovingNode);
        // The slider's value callback and RaiseOrBet from a touch up both end in the same commit
        // path.
        RaiseControlSlider = UIRaiseBet.Create(this.RaiseMovingNode, "RaiseBet", raiseControlRectIncludedOffset, (double value) => { RaiseOrBet(value); }, () => { OnHideRaiseControl(); }, ButtonRaise);
	}

	/// <summary>
	/// Returns true only when the slider or tutorial is newly opened; with Min &gt;= Max it just
	/// prepares Min and opens nothing.
	/// </summary>
	protected virtual bool ShowRaiseControl()
	{
		double defaultValue = Default;
		if(Min >= Max)
		{
			m_PreparedBet = Min;
			defaultValue = m_PreparedBet.Value;
			return false;
		}

		if (!RaiseControlSlider.IsActiveSelf)
		{
			if (Account.instance.RaiseTutorialSeen || !HasTutorial)
			{
                ButtonRaise.AreaHovered();
				RaiseControlSlider.Show(Min, Max, defaultValue, MaxIsAllMoney);
			}
			else
			{
				// The tutorial path marks RaiseTutorialSeen, so it appears once per account unless
				// HasTutorial is false.
				TimeoutForTutorial();
				UIRaiseTutorial.Create(RaiseControlSlider, defaultValue, Max, ButtonRaise.RectInWCS);
				Account.instance.RaiseTutorialSeen = true;
			}

			return true;
		}

		return false;
	}

	protected virtual void HideRaiseControl()
	{
		// The hover look is ended even when the slider was already hidden.
		if (RaiseControlSlider.IsActiveSelf)
			RaiseControlSlider.Hide();

        ButtonRaise.AreaHoverEnded();
	}

	protected virtual void OnHideRaiseControl()
	{

	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 eventPosition = _Event.Position;

		if (RaiseButtonIsActive() && !DisableRaiseControl)
		{
			if (ButtonRaise.RectInWCS.Contains(eventPosition))
			{
                switch (_Event.Type)
                {
                    case UIEventType.TouchDown:
                    // A Check touch claims hot control without opening the slider.
                    case UIEventType.TouchDown | UIEventType.Check:
                        {
                            // A repeated touch down while already hot logs an error and returns
                            // without reaching base.OnProcessEvent.
                            if (UIRender.HotControl == UniqueID)
                            {
                                Debug.LogError("Invalid state of event processing. ScreenPanel shouldn't be HotControl on TouchDown");
                                return;
                            }

                            UIRender.HotControl = UniqueID;

                            if (_Event.IsCheck)
                            {
                                UseEvent(_Event);
                            }
                            else
                            {
                                ShowRaiseControl();
                                UseEvent(_Event);
                            }
                        }
                        break;
                    case UIEventType.TouchUp:
                        {
                            if (UIRender.HotControl == UniqueID)
                            {
                                UIRender.HotControl = 0;

                                ButtonRaise.AreaHoverEnded();

                                if (RaiseControlSlider.IsActiveSelf)
                                {
                                    // A slider left in a non-Normal state, such as Fast after a
                                    // drag off the button, is only reset to Normal instead of
                                    // committing.
                                    if (RaiseControlSlider.CurrentState == UIRaiseBet.State.Normal)
                                        RaiseOrBet(RaiseControlSlider.RoundedAmount);
                                    else
                                        RaiseControlSlider.CurrentState = UIRaiseBet.State.Normal;
                                }
                                else if(m_PreparedBet != null)
                                {
                                    RaiseOrBet(m_PreparedBet.Value);
                                    m_PreparedBet = null;
                                }
                            }
                        }
                        break;
                }
			}
			else if (UIRender.HotControl == UniqueID)
			{
				switch (_Event.Type)
				{
					case UIEventType.TouchDown:
					case UIEventType.TouchUp:
					case UIEventType.TouchMove:
						{
							// A touch leaving the button while hot gives up hot control.
							UIRender.HotControl = 0;

                            if (ExtensionUINode.IsNotNULL(RaiseControlSlider))
                                RaiseControlSlider.CurrentState = UIRaiseBet.State.Fast;
                            else
                                m_PreparedBet = null;
						}
						break;
				}
			}
			else if(_Event.Type == UIEventType.TouchDown && ExtensionUINode.IsNotNULL(RaiseControlSlider) && RaiseControlSlider.IsActiveSelf && RaiseControlSlider.CurrentState == UIRaiseBet.State.Normal)
			{
                if (!RaiseControlSlider.RectInWCS.Contains(eventPosition) && RaiseControlSlider.isActiveAndEnabled)
				{
					HideRaiseControl();						
					base.OnProcessEvent(_Event);
					UseEvent(_Event);
				}
			}

            // Every touch up ends the hover look.
            if (_Event.Type == UIEventType.TouchUp)
                ButtonRaise.AreaHoverEnded();
        }
		
		base.OnProcessEvent(_Event);
	}

	/// <summary>
	/// The base version only hides the slider; it is the single sink for slider values and touch-up
	/// commits.
	/// </summary>
	protected virtual void RaiseOrBet(double _Amount)
	{
		HideRaiseControl();
	}

	protected abstract UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node);
    
    protected abstract bool RaiseButtonIsActive();

    protected abstract void TimeoutForTutorial();
}

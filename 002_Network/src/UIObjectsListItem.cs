/*
 * A base class for list items that turns touch input into a selection callback. A touch-down
 * inside the item claims UIRender.HotControl and marks it pressed, which adds TouchUp to its
 * supported events. The matching touch-up releases the hot control and clears pressed. It calls
 * Selector only when the pointer is still inside the item. Changing Enabled calls OnUpdateItem.
 */
using System;

using UnityEngine;

/// <summary>
/// UI list item.
/// </summary>
public abstract class UIObjectsListItem : UINode
{
	#region Property

	private System.Action<UIObjectsListItem> m_Selector;
	public bool Enabled
	{
		get
		{
			return m_Enabled;
		}
		set
		{
			// Returning early on equal values keeps OnUpdateItem from running when nothing
			// changed.
			if (m_Enabled == value) {
				return;
			}

			m_Enabled = value;
			this.OnUpdateItem();
		}
	}
	public System.Action<UIObjectsListItem> Selector
	{
		get
		{
			return m_Selector;
		}
		set
		{
			m_Selector = value;
		}
	}

	private bool m_Pressed;
	public bool Pressed
	{
		get
		{
			return m_Pressed;
		}
		private set
		{
			if (m_Pressed == value)
			{
				return;
			}

			m_Pressed = value;
			// This re-queries SupportEvents so that TouchUp is added or dropped along with the
			// pressed state.
			InvalidateSupportEvents();
		}
	}

	private int m_QueryID;
	public int QueryID
	{
		get
		{
			return m_QueryID;
		}
		set
		{
			m_QueryID = value;
		}
	}
	private int m_Index;
	public virtual int Index
	{
		get
		{
			return m_Index;
		}
		set
		{
			m_Index = value;
		}
	}
	private bool m_Enabled;

	#endregion

	protected virtual void OnUpdateItem()
	{}
	protected override void DoDisable()
	{
		base.DoDisable();

		//指针未按下
		this.Pressed = false;
	}
	public override UIEventType SupportEvents
	{
		get
		{
			//指针按下
			UIEventType supportEvents = base.SupportEvents | UIEventType.TouchDown;
			if (this.Pressed)
			{
				//指针弹起
				supportEvents |= UIEventType.TouchUp;
			}
			return supportEvents;
		}
	}

	public override void OnProcessEvent( UIEvent _Event )
	{
		// With no selector, the item ignores touches and only passes events to the base.
		if (m_Selector != null)
		{
			//指针按下
			if (_Event.ClearType == UIEventType.TouchDown)
			{
				//查询列表项目是否包含指针按下位置
				if (this.RectInLCS.Contains(_Event.GetLocalPosition(this.transform)))
				{
					UIRender.HotControl = this.UniqueID;
					// For events with IsCheck set, hot control is claimed and the event is used,
					// but the item is not marked pressed.
					if (false == _Event.IsCheck)
					{
						//指针按下
						this.Pressed = true;
					}
					//使用事件
					this.UseEvent(_Event);
				}
			}

			//指针弹起
			if (_Event.Type == UIEventType.TouchUp &&
				UIRender.HotControl == this.UniqueID )
			{
				UIRender.HotControl = 0;

				//指针未按下
				this.Pressed = false;

				// A release outside the rectangle cancels the selection.
				if (this.RectInLCS.Contains(_Event.GetLocalPosition(this.transform)) &&
					m_Selector != null)
				{
					m_Selector(this);
				}
			}
		}

		base.OnProcessEvent(_Event);
	}
}

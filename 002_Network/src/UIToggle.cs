/*
 * A button that flips between the Normal and Select style states on each click. The static Create
 * builds the node through UITools and then configures it. The click handler inverts Toggled and
 * passes the new value to the Changed callback.
 */
using System;
using UnityEngine;

public class UIToggle : UIButton
{
	public const float DEFAULT_TOGGLE_WIDTH = 144f;

	public const float DEFAULT_TOGGLE_HEIGHT = 44f;

	private Action<bool> m_Changed;

	private bool m_Toggled;

	/// <summary>
	/// The value passed as _Enabled becomes the initial toggled state.
	/// </summary>
	public static UIToggle Create(UINode _Group, string _ID, Rect _Rect, bool _Enabled, string _Text, bool _Condition, UIStyle _Style, Action<bool> _Changed, UIButtonHoverModificator _HoverModificator = null)
	{
		UIToggle uIToggle = UITools.CreateObject<UIToggle>(_Group, _ID);
		uIToggle.Create(_Rect, _Enabled, _Text, _Condition, _Style, _Changed, _HoverModificator);
		return uIToggle;
	}

	/// <summary>
	/// Same as the overload above, with the condition set to true.
	/// </summary>
	public static UIToggle Create(UINode _Group, string _ID, Rect _Rect, bool _Enabled, string _Text, UIStyle _Style, Action<bool> _Changed, UIButtonHoverModificator _HoverModificator = null)
	{
		return Create(_Group, _ID, _Rect, _Enabled, _Text, _Condition: true, _Style, _Changed, _HoverModificator);
	}

	/// <summary>
	/// Setting Toggled from code updates the visual state but does not call Changed; only
	/// OnChangeValue does that.
	/// </summary>
	public bool Toggled
	{
		get
		{
			return m_Toggled;
		}
		set
		{
			m_Toggled = value;
			State = ((!m_Toggled) ? UIStyleStateType.Normal : UIStyleStateType.Select);
		}
	}

	public Action<bool> Changed
	{
		get
		{
			return m_Changed;
		}
		set
		{
			m_Changed = value;
		}
	}

	/// <summary>
	/// Stores the field directly and passes the matching state into the base Create, along with
	/// OnChangeValue as the button's action.
	/// </summary>
	public void Create(Rect _Rect, bool _Toggled, string _Text, bool _Condition, UIStyle _Style, Action<bool> _Changed, UIButtonHoverModificator _HoverModificator)
	{
		m_Changed = _Changed;
		m_Toggled = _Toggled;
		Create(_Rect, null, _Text, null, (!_Toggled) ? UIStyleStateType.Normal : UIStyleStateType.Select, _Condition, _Style, OnChangeValue, KeyCode.None, _HoverModificator);
	}

	private void OnChangeValue()
	{
		Toggled = !Toggled;
		if (m_Changed != null)
		{
			m_Changed(Toggled);
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// An editable line of text. A tap begins editing: the platform keyboard opens with the text, and
/// what is typed there is shown in the field. Return (or the keyboard's done) confirms and moves
/// to the next control; Escape (or a cancelled keyboard) puts the text back as it was. Committed
/// text reaches OnCommitChanges: on every change for a committing field, else when editing ends.
/// </summary>
[UIPool.PoolType]
public class UITextField : UINode
{
	/// <summary>
	/// Alpha of the placeholder shown while the text is empty.
	/// </summary>
	const float PLACEHOLDER_ALPHA = 0.5f;

	private string m_Text = string.Empty;
	private string m_Placeholder = string.Empty;
	private string m_TextBeforeEditing = string.Empty;
	private string m_KeyboardText = string.Empty;
	private UIStyle m_Style = UIStyle.none;
	private int m_MaxLength;
	private bool m_Commit;
	private UIKeyboardType m_KeyboardType;
	private bool m_IsEditing = false;
	private bool m_Pressed = false;
	private UILabel m_Label = null;

	/// <summary>
	/// The committed text, each time it is committed.
	/// </summary>
	public event Action<string> OnCommitChanges;

	/// <summary>
	/// The text as it was before editing, when an edit is cancelled.
	/// </summary>
	public event Action<string> OnRevertChanges;

	/// <summary>
	/// Editing begins.
	/// </summary>
	public event Action BeginChanges;

	/// <summary>
	/// The edit is confirmed with Return or the keyboard's done.
	/// </summary>
	public event Action ConfirmChanges;

	/// <summary>
	/// Runs after a confirmed edit, typically to begin editing the next field.
	/// </summary>
	public Action GotoNextControl { get; set; }

	public static UITextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit,
		UIKeyboardType _KeyboardType, bool _CutInitialString = true)
	{
		UITextField field = UITools.CreateObject<UITextField>(_Group, _ID);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _Commit, _KeyboardType, _CutInitialString);
		return field;
	}

	/// <summary>
	/// With _CutInitialString a starting text longer than _MaxLength is cut to it; typed text is
	/// always cut. A _MaxLength of 0 or less sets no limit.
	/// </summary>
	public virtual void Create(Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit, UIKeyboardType _KeyboardType, bool _CutInitialString)
	{
		base.Create(_Rect);
		BecomeFocusController();
		m_Style = _Style ?? UIStyle.none;
		m_Placeholder = _Placeholder ?? string.Empty;
		m_MaxLength = _MaxLength;
		m_Commit = _Commit;
		m_KeyboardType = _KeyboardType;
		m_Text = _CutInitialString ? Cut(_Text ?? string.Empty) : (_Text ?? string.Empty);
		m_Label = UILabel.Create(this, "label", RectInLCS, string.Empty, m_Style);
		UpdateLabel();
	}

	public string Text
	{
		get { return m_Text; }
		set
		{
			m_Text = Cut(value ?? string.Empty);
			UpdateLabel();
		}
	}

	/// <summary>
	/// The text shown, faded, while the field is empty.
	/// </summary>
	protected string Placeholder
	{
		get { return m_Placeholder; }
	}

	public bool IsEditing
	{
		get { return m_IsEditing; }
	}

	/// <summary>
	/// The style the text is drawn with. Setting it makes the label anew in that style.
	/// </summary>
	public UIStyle TextStyle
	{
		get { return m_Label.IsNotNULL() ? m_Label.TextStyle : m_Style; }
		set
		{
			m_Style = value ?? UIStyle.none;
			if (m_Label.IsNULL())
				return;
			m_Label.Remove();
			m_Label = UILabel.Create(this, "label", RectInLCS, string.Empty, m_Style);
			UpdateLabel();
		}
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.Input; }
	}

	/// <summary>
	/// Opens the keyboard on this field's text; does nothing while already editing.
	/// </summary>
	public void BeginEditing()
	{
		if (m_IsEditing)
			return;
		m_IsEditing = true;
		m_TextBeforeEditing = m_Text;
		SetFocusControl();
		if (BeginChanges != null)
			BeginChanges();
		UIKeyboard.Instance.Text = m_Text;
		UIKeyboard.Instance.Show(this, m_KeyboardType, m_Text, m_Placeholder, m_MaxLength);
		m_KeyboardText = UIKeyboard.Instance.Text;
	}

	/// <summary>
	/// Ends editing and commits the text as it stands.
	/// </summary>
	public void StopEditing()
	{
		if (!m_IsEditing)
			return;
		CommitChanges(false);
	}

	/// <summary>
	/// Passes the text to OnCommitChanges; unless _KeepEditing, editing ends and the keyboard is
	/// closed.
	/// </summary>
	protected virtual void CommitChanges(bool _KeepEditing)
	{
		if (!_KeepEditing)
			EndEditing();
		if (OnCommitChanges != null)
			OnCommitChanges(m_Text);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 point = _Event.GetLocalPosition(transform);
		bool inside = TouchOffset.Add(RectInLCS).Contains(point);
		if (_Event.ClearType == UIEventType.TouchDown && inside && !_Event.IsCheck)
		{
			SetHotControlAndFocusControl();
			m_Pressed = true;
			UseEvent(_Event);
		}
		else if (_Event.Type == UIEventType.TouchUp && m_Pressed && UIRender.HotControl == UniqueID)
		{
			m_Pressed = false;
			UIRender.HotControl = 0;
			UseEvent(_Event);
			if (inside)
				BeginEditing();
		}
		else if (_Event.Type == UIEventType.Input && m_IsEditing)
		{
			if (_Event.KeyCode == KeyCode.Return)
			{
				UseEvent(_Event);
				Confirm();
			}
			else if (_Event.KeyCode == KeyCode.Escape)
			{
				UseEvent(_Event);
				Revert();
			}
		}

		if (_Event.Type != UIEventType.Used)
			base.OnProcessEvent(_Event);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Label.IsNotNULL())
			m_Label.Rect = RectInLCS;
	}

	protected override void DoDestroy()
	{
		if (m_IsEditing)
			EndEditing();
		base.DoDestroy();
	}

	/// <summary>
	/// While editing, text typed on the keyboard (its text changed since the last frame) is taken
	/// over, and a keyboard that closed confirms or cancels the edit.
	/// </summary>
	private void Update()
	{
		if (!m_IsEditing)
			return;
		UIKeyboard keyboard = UIKeyboard.Instance;
		if (!keyboard.NodeIsOwnerOrKbOrphan(ControlFocusID))
			return;

		string typed = keyboard.Text ?? string.Empty;
		if (typed != m_KeyboardText)
		{
			m_KeyboardText = typed;
			Text = typed;
			if (m_Commit)
				CommitChanges(true);
		}
		if (keyboard.Done)
		{
			if (keyboard.WasCancelled)
				Revert();
			else
				Confirm();
		}
	}

	private void Confirm()
	{
		CommitChanges(false);
		if (ConfirmChanges != null)
			ConfirmChanges();
		if (GotoNextControl != null)
			GotoNextControl();
	}

	private void Revert()
	{
		Text = m_TextBeforeEditing;
		EndEditing();
		if (OnRevertChanges != null)
			OnRevertChanges(m_TextBeforeEditing);
	}

	private void EndEditing()
	{
		if (!m_IsEditing)
			return;
		m_IsEditing = false;
		if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
			UIKeyboard.Instance.Hide();
	}

	private string Cut(string _Text)
	{
		return m_MaxLength > 0 && _Text.Length > m_MaxLength ? _Text.Substring(0, m_MaxLength) : _Text;
	}

	/// <summary>
	/// An empty field shows its placeholder, faded.
	/// </summary>
	private void UpdateLabel()
	{
		if (m_Label.IsNULL())
			return;
		bool empty = string.IsNullOrEmpty(m_Text);
		m_Label.Text = empty ? m_Placeholder : m_Text;
		m_Label.TextColor = new Color(1f, 1f, 1f, empty ? PLACEHOLDER_ALPHA : 1f);
	}
}

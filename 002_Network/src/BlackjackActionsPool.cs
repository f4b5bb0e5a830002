/*
 * Runs actions one at a time from a list whose head is current: the head is started, updated every
 * frame, and when it pops itself its children go to the front so they run before later queued
 * actions. While an action runs a callback, m_Last points to it, so any Add made during that
 * callback becomes its child instead of joining the main list. Disabling the component aborts the
 * current action and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Common/ActionsPool")]
public class BlackjackActionsPool : MonoBehaviour
{
	#region Properties

	public BlackjackAction Current { get { return m_Actions.Count > 0 ? m_Actions[0] : null; } }
	public bool IsEmpty { get { return m_Actions.Count <= 0; } }

	public bool Logging { get; set; }

	#endregion

	#region Variables

	private BlackjackAction m_Last = null;
	private List<BlackjackAction> m_Actions = new List<BlackjackAction>();

	#endregion

	#region Public methods
	
	public void Clear()
	{
		m_Actions.Clear();
	}

	public void Add(BlackjackAction _Action)
	{
		_Action.Pool = this;
		if (Logging)
			Debug.LogWarning("Add action: " + _Action.GetType() + (m_Last != null ? " in " + m_Last.GetType() : string.Empty));
		if (m_Last != null)
			m_Last.Add(_Action);
		else
		{
			// Checked before adding so that only an action entering an empty list is started at
			// once; later ones wait their turn.
			bool cur_is_empty = IsEmpty;
			m_Actions.Add(_Action);
			if (cur_is_empty)
				StartAction(m_Actions[0]);
		}
	}
	
	public void Pop(BlackjackAction _Action)
	{
		if (Logging)
			Debug.LogWarning("Pop action: " + _Action.GetType());
		if (IsEmpty)
		{
			Print.LogError("You cant pop action because actions list is empty");
			return;
		}
		if (Current != _Action)
		{
			Print.LogError("Current action does not match");
			return;
		}
		StopAction(_Action);
		m_Actions.RemoveAt(0);
		// Children keep their order ahead of the rest, e.g. list [A, B] where A has children [C,
		// D] becomes [C, D, B] and C is started.
		m_Actions.InsertRange(0, _Action.Actions);
		// When nothing is left, Current is null and StartAction does nothing.
		StartAction(Current);
	}
	
	public void Reset()
	{
		FinalizeAll();
		m_Actions.Clear();
	}
	
	public void FinalizeAll()
	{
		// Only the current action gets Abort; queued ones are dropped with no Stop or Abort.
		if (Current != null)
			Current.Abort();
		Clear();
	}
	
	#endregion
	
	#region Private virtual methods
	
	private void OnDisable()
	{
		Reset();
	}

	#endregion
	
	#region Private Update methods
	
	private void Update()
	{
		// m_Last is saved and restored so nested calls leave the outer value intact.
		var last = m_Last;
		m_Last = Current;
		if (Current != null)
			Current.Update();
		m_Last = last;
	}
	
	private void LateUpdate()
	{
		var last = m_Last;
		m_Last = Current;
		if (Current != null)
			Current.LateUpdate();
		m_Last = last;
	}
	
	#endregion
	
	#region Private methods
	
	private void StartAction(BlackjackAction _Action)
	{
		var last = m_Last;
		m_Last = _Action;
		if (_Action != null)
		{
			if (Logging)
				Debug.LogWarning("Start action: " + _Action.GetType());
			_Action.Start();
		}
		m_Last = last;
	}
	
	private void StopAction(BlackjackAction _Action)
	{
		var last = m_Last;
		m_Last = _Action;
		if (_Action != null)
		{
			if (Logging)
				Debug.LogWarning("Stop action: " + _Action.GetType());
			_Action.Stop();
		}
		m_Last = last;
	}

	#endregion
}

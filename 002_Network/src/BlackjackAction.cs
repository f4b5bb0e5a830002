/*
 * Base for a queued action: subclasses implement Start, Stop, Update and Abort, Add collects child
 * actions that share this action's pool, and Pop asks that pool to end this action.
 */
using System.Collections.Generic;

public abstract class BlackjackAction
{
	#region Properties

	public BlackjackActionsPool Pool { get; set; }
	public List<BlackjackAction> Actions { get { return m_Actions; } }

	#endregion

	#region Variables

	private List<BlackjackAction> m_Actions = new List<BlackjackAction>();

	#endregion

	#region Public methods
	
	public abstract void Start();
	public abstract void Stop();
	public abstract void Update();
	public virtual void LateUpdate() {}
	public abstract void Abort();
	
	public void Add(BlackjackAction _Action)
	{
		if (_Action != null)
		{
			// The child gets the Pool held at the moment of adding, so an action added before its
			// own Pool is set passes on null.
			_Action.Pool = Pool;
			m_Actions.Add(_Action);
		}
	}

	#endregion

	#region Protected methods

	protected void Pop()
	{
		if (Pool != null)
			Pool.Pop(this);
	}

	#endregion
}

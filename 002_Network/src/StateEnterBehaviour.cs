using UnityEngine;

public class StateEnterBehaviour : StateMachineBehaviour 
{
	// Track whether we've called StateEnter in OnStateUpdate because OnStateEnter was not called
	private bool m_Entered;
	#region Called by Unity
	override public void OnStateEnter(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
	{
		m_Entered = false;
		// During a transition the current state may still be the previous one, so the message
		// waits for OnStateUpdate.
		CheckEntered(_Animator, _StateInfo, _LayerIndex);
	}
	
	override public void OnStateExit(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
	{
		// Force the StateEnter call if we haven't processed it yet (because Unity failed to produce it!)
		CheckEntered(_Animator, _StateInfo, _LayerIndex, true);
	}
	
	override public void OnStateUpdate(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex)
	{
		if(!m_Entered) {
			CheckEntered(_Animator, _StateInfo, _LayerIndex);
		}
	}
	#endregion
	
	/// Sends the message once the animator is in this state, or when forced.
	private void CheckEntered(Animator _Animator, AnimatorStateInfo _StateInfo, int _LayerIndex, bool _Force = false)
	{
		// Already entered 
		if(m_Entered) {
			return;
		}

		// Same state?
		if(_Animator.GetCurrentAnimatorStateInfo(_LayerIndex).fullPathHash != _StateInfo.fullPathHash && !_Force) {
			return;
		}

		m_Entered = true;
	  	// Needs a parent transform, and the parent must handle StateEnterEvent, since SendMessage
	  	// here requires a receiver.
	  	_Animator.transform.parent.SendMessage("StateEnterEvent",  _StateInfo);
	}
}

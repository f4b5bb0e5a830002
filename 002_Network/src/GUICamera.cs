using UnityEngine;

/// <summary>
/// The blackjack table camera: the TableSetupAnimator rig whose states are the spectator view and,
/// for each seat, the seat view, the cards view and the bet view.
/// </summary>
public class GUICamera : TableSetupAnimator
{
	private Camera m_Camera;

	public Camera Camera
	{
		get
		{
			if (m_Camera == null)
				m_Camera = GetComponentInChildren<Camera>();
			return m_Camera;
		}
	}

	/// <summary>Looks at the table from seat _Place (0-based).</summary>
	public void ShowPlace(int _Place)
	{
		GotoState((TableState)((int)TableState.Place0 + _Place));
	}

	/// <summary>Looks down at the cards of seat _Place.</summary>
	public void ShowCards(int _Place)
	{
		GotoState((TableState)((int)TableState.TablePlace0 + _Place));
	}

	/// <summary>The spectator's view of the whole table.</summary>
	public void Spectate()
	{
		GotoState(TableState.Spectate);
	}
}

/*
 * One state of a state machine. Entering it (enabling the component) restarts its transitions, so
 * their conditions initialize afresh; while enabled it asks them each frame, in order, whether to
 * leave, and the first that fires disables this state and enables its target. Leaving disables
 * the transitions, which finalizes their conditions.
 */
using UnityEngine;

public class State : MonoBehaviour
{
	public StateTransition[] transitions = new StateTransition[0];

	void OnEnable()
	{
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i] != null)
			{
				transitions[i].enabled = false;
				transitions[i].enabled = true;
			}
		}
	}

	void OnDisable()
	{
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i] != null)
			{
				transitions[i].enabled = false;
			}
		}
	}

	void Update()
	{
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i] != null && transitions[i].IsTriggered(this))
			{
				return;
			}
		}
	}
}

/*
 * Mirrors an NGUI UIToggle onto optional visuals: Animator bools for the checked and selected
 * states, and a tick object shown only while the toggle is checked. Awake subscribes to the
 * toggle's change event and starts everything unselected and hidden. Start then syncs the tick to
 * the toggle's actual value, and OnDestroy unsubscribes.
 */
using UnityEngine;

/// <summary>
/// UI Toggle animator.
/// Animates the toggle of UI components, here we support animator
/// and simple toggle checkbox objects (also animatable ;)
/// </summary>
public class UIToggleAnimator : MonoBehaviour
{
	public UIToggle toggle;
	public GameObject tickObject;
	public Animator animator;

	public static int hashed_B_Checked = Animator.StringToHash("B_Checked");
	public static int hashed_B_Select = Animator.StringToHash("B_Select");

	void Awake ()
	{
		if(toggle != null)
		{
			EventDelegate.Add(toggle.onChange, OnToggle);
		}

		if(animator != null)
		{
			animator.SetBool(hashed_B_Select, false);
		}

		if(tickObject != null)
		{
			tickObject.SetActive(false);
		}
	}

	void Start()
	{
		if(toggle != null && tickObject != null)
		{
			tickObject.SetActive(toggle.value);
		}
	}

	void OnDestroy()
	{
		if(toggle != null)
		{
			EventDelegate.Remove(toggle.onChange, OnToggle);
		}
	}

	/// <summary>
	/// Pushes the selection state to the animator; a call without an argument means selected.
	/// </summary>
	void OnSelect(bool selected = true)
	{
		if(animator != null)
		{
			animator.SetBool(hashed_B_Select, selected);
		}
	}

	void OnToggle()
	{	
		if(animator != null && toggle != null)
		{	
			animator.SetBool(hashed_B_Checked, toggle.value);
		}

		if(toggle != null && tickObject != null)
		{	
			tickObject.SetActive(toggle.value);
		}
	}
}

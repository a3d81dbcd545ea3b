/*
 * Relays click, select and hover events to an Animator on this object or a child; hover and
 * selection write the same bool, so whichever of the two events came last decides its value.
 */
using UnityEngine;

public class ButtonAnimator : MonoBehaviour
{
	public static int hashed_B_Select = Animator.StringToHash("B_Select");
	public static int hashed_TR_Click = Animator.StringToHash("TR_Click");
	
	protected Animator animator;

	void Awake()
	{
		animator = GetComponentInChildren<Animator>();
	}

	void OnClick ()
	{
		if(animator != null)
		{
			animator.SetTrigger(hashed_TR_Click);
		}
	}

	void OnSelect (bool selected)
	{
		if(animator != null)
		{
			animator.SetBool(hashed_B_Select, selected);
		}
	}
	
	void OnHover (bool isOver)
	{
		if(animator != null)
		{
			animator.SetBool(hashed_B_Select, isOver);
		}
	}
}

/*
 * Displays one level goal as an icon and a remaining count. ShowRequisite picks the sprite from
 * the goal's item, or else its material type, and shows the amount. UpdateUI refreshes the display
 * or, once the amount reaches zero, plays the done animation, destroying the object instead when
 * there is no animator. OnAnimationEnd reports the disappearance through callOnDisappear.
 */
using UnityEngine;

// logic-less UI for level requisite
public class RequisiteUI : MonoBehaviour
{
	public UISprite requisiteSprite;
	public UILabel requisiteLabel;
	public LevelRequisites.Requisite requisite;

	public System.Action<RequisiteUI> callOnDisappear;
	public System.Action callOnUpdate;
	public Animator animator;
	
	public static int hashedTrigger_RequisiteDone = Animator.StringToHash("T_RequisiteDone");
	public static int hashedTrigger_RequisiteShown = Animator.StringToHash("T_RequisiteShown");

	void OnDestroy()
	{
		requisite = null;
	}

	public void ShowRequisite(LevelRequisites.Requisite requisite_)
	{
		requisite = requisite_;
		// The item takes priority; with neither set, the previous sprite stays.
		if(requisite.item != Piece.PieceItem.None)
		{
			requisiteSprite.spriteName = "Item_" + requisite.item.ToString();
		}
		else if(requisite.type != Piece.PieceType.None)
		{
			requisiteSprite.spriteName = "Material_" + requisite.type.ToString();
		}

		requisiteSprite.MakePixelPerfect();
		requisiteLabel.text = requisite.currentAmount.ToString();
		transform.localScale = Vector3.one;
		if(animator != null)
		{
			animator.SetTrigger(hashedTrigger_RequisiteShown);
		}
	}

	public void UpdateUI()
	{
		if(requisite.currentAmount <= 0 && animator != null)
		{
			// Clears a pending shown trigger so it can't fire after the done one.
			animator.ResetTrigger(hashedTrigger_RequisiteShown);
			animator.SetTrigger(hashedTrigger_RequisiteDone);
			return;
		}
		if(callOnUpdate != null)
		{
			callOnUpdate.Invoke();
		}
		if(requisite.currentAmount <= 0)
		{
			Destroy(gameObject);
		}
		else
		{
			ShowRequisite(requisite);
		}
	}

	public void OnAnimationEnd()
	{
		Debug.Log("Requisite done [UI]: ");
		if(callOnDisappear != null)
		{
			callOnDisappear.Invoke(this);
		}
	}
}

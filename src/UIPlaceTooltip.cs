/*
 * Places a tooltip next to a button. ConfigureToolTip moves it onto the button's world position,
 * optionally restores its original local Z, and then Reposition sets one local axis to plus or
 * minus offset for the chosen side. Enabling the object only runs the side placement.
 */
using UnityEngine;

public class UIPlaceTooltip : MonoBehaviour
{
	public PositionTooltip positionTooltip;
	public float offset;
	public bool preserveOriginalZ = true;

	void OnEnable()
	{
		Reposition();
	}
	
	private void Reposition()
	{	
		// Position tooltip
		switch(positionTooltip)
		{
			case PositionTooltip.Up:
				Up();
			break;
			
			case PositionTooltip.Right:
				Right();
				break;
				
			case PositionTooltip.Down:
				Down();
				break;
			
			case PositionTooltip.Left:
				Left();
				break;
			
			default:
				Left();
				break;
		}
	}
	
	// Parametro = boton activo
	public void ConfigureToolTip(GameObject button){
		if(button!=null)			
		{
			float oldZ = transform.localPosition.z;
			transform.position=button.transform.position;
			if(preserveOriginalZ)
			{
				// Restores the tooltip's own local depth, so copying the button's world position
				// changes only X and Y.
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, oldZ);
			}
		}
		
		Reposition();
	}
	
	void Right()
	{
		// Only the chosen axis is overwritten; the other keeps the value copied from the button.
		transform.localPosition = new Vector3(offset, transform.localPosition.y, transform.localPosition.z);
	}
	
	void Up()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, offset, transform.localPosition.z);
	}
	
	void Left()
	{
		transform.localPosition = new Vector3(-offset, transform.localPosition.y, transform.localPosition.z);
	}
	
	void Down()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, -offset, transform.localPosition.z);
	}
	
	public enum PositionTooltip
	{
		Up=0,
		Right=1,
		Down=2,		
		Left=3
	}
}

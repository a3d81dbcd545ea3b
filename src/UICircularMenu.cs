/*
 * Each time the menu is enabled, lays its child buttons out on an ellipse at the end of the frame,
 * spaced evenly and running clockwise from the top, starting at angularOffset.
 */
using UnityEngine;
using System.Collections;

public class UICircularMenu : MonoBehaviour
{
    public float angularOffset=0;
    public float xRadius=85;    
    public float yRadius=85;
	
    void OnEnable()
    {   
	    ResetPositions();
    }
    
    protected void ResetPositions()
    {	
		StopAllCoroutines();
		StartCoroutine(InternalResetPositions());
	}
	
	protected IEnumerator InternalResetPositions()
	{		
		yield return new WaitForEndOfFrame();
		
		Vector3 position = Vector3.zero;
		
		float angle = angularOffset;

		for(int i = 0; i < transform.childCount; i ++)
		{
			Transform button = transform.GetChild(i);
			
			position.x = Mathf.Sin(Mathf.Deg2Rad * angle) * xRadius;
			position.y = Mathf.Cos(Mathf.Deg2Rad * angle) * yRadius;
			
			// Four children with an offset of 0 and the default radii land at (0,85), (85,0),
			// (0,-85) and (-85,0).
			angle += (360f / transform.childCount);

			button.localPosition = position;
			button.localRotation = Quaternion.identity;
		}
    }
}

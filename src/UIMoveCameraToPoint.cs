/*
 * Casts a ray along the main camera's forward against the Default layer. On a hit, it sets the
 * spring's target to the point that same distance back from the target object along that
 * direction, then enables the spring.
 */
using UnityEngine;

public class UIMoveCameraToPoint : MonoBehaviour {

	public SpringPosition springPosition;	
	public GameObject target;
	
	public void moveCamera(){	
		Vector3 rayDirection = Camera.main.transform.forward;
		RaycastHit hitInfo;
		int layer = 1 << LayerMask.NameToLayer("Default");
		if(Physics.Raycast(Camera.main.transform.position,rayDirection, out hitInfo, float.PositiveInfinity, layer)){
			Vector3 targetPos= target.transform.position;
			Debug.Log("CameraNewPos: " + (-Camera.main.transform.forward * hitInfo.distance + targetPos));
			springPosition.target = -Camera.main.transform.forward * hitInfo.distance + targetPos;
			Debug.DrawRay(targetPos, - Camera.main.transform.forward * hitInfo.distance, Color.red, 4f);
			springPosition.enabled = true;
		}
	}
}

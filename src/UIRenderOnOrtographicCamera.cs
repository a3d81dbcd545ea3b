/*
 * Keeps an object lined up between two cameras: each frame it takes the object's viewport position
 * under the main camera and moves it to the matching spot in camera2DWorld's world space.
 */
using UnityEngine;

public class UIRenderOnOrtographicCamera : MonoBehaviour
{
	public Camera camera2DWorld;

	// Position of the rendere before moving the camera
	protected Vector3 initialPosition;

	// Use this for initialization
	void Start ()
	{
		if(camera2DWorld == null)
		{
			camera2DWorld = Camera.main;
		}

		OnEnable();
	}

	void OnEnable()
	{
		UIShowOnTop showOnTop = GetComponent<UIShowOnTop>();
		if(showOnTop != null)
		{
			showOnTop.Reposition();
		}

		initialPosition = transform.localPosition;
	}

	void OnDisable()
	{
		transform.localPosition = initialPosition;
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		// Reset first, or each frame's mapping would stack on the previous frame's result.
		transform.localPosition = initialPosition;
		Vector3 nVP = Camera.main.WorldToNormalizedViewportPoint(transform.position);
		transform.position = camera2DWorld.NormalizedViewportToWorldPoint(nVP);
	}
}

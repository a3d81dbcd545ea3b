using UnityEngine;

public class SceneTouchManager : MonoBehaviour
{
	public const string TOUCH_MANAGER_TAG = "SceneTouchManager";

    // MASK TO DETERMINE TAPS TO WHICH LAYER SHOULD WE REACT
	public LayerMask layerMask;
	// RAY LENGTH TO DETERMINE HOW FAR REACHES THE TOUCH
	public float rayDistance = 100f;

	public delegate void OnGameObjectTouched(GameObject go);
	// DELEGATE AND LISTENERS FOR TOUCHED OBJECTS IN THE GAME
	public OnGameObjectTouched touchListeners;

	public GameObject selectionCollider;

	void Start ()
	{
		gameObject.tag = TOUCH_MANAGER_TAG;
		if (selectionCollider == null)
		{
			selectionCollider = GameObject.FindGameObjectWithTag("SelectionCollider");
		}
	}

	// METHOD CALLED ON MOUSE DOWN EVENTS FOR THE HITTED OBJECT
	public void OnMouseDownOverObject(GameObject go)
	{
		if (touchListeners != null)
		{
			// INVOKE THE LISTENERS ASSOCIATED WITH THE HIT EVENTS
			touchListeners(go);
		}
	}
}

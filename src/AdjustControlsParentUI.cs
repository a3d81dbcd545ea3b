/*
 * Spawns a new control-remapping window each time this object is enabled, points it at the scene's
 * Rewired input manager found in Awake and opens it, then destroys that window when this object is
 * disabled.
 */
using UnityEngine;
using Rewired.UI.ControlMapper;
using Rewired;

public class AdjustControlsParentUI : MonoBehaviour
{
	public ControlMapper controlMapperPrefab;
	protected ControlMapper controlMapper;
	public InputManager inputManager;

	// Use this for initialization
	void Awake()
	{
		inputManager = GameObject.FindObjectOfType(typeof(InputManager)) as InputManager;
	}
	
	// Controls enabled. Initialize UI
	void OnEnable()
	{
		GameObject mapperObject = GameObjectUtils.Instantiate(controlMapperPrefab.gameObject);
		controlMapper = mapperObject.GetComponent<ControlMapper>();
		if(controlMapper != null)
		{
			controlMapper.rewiredInputManager = inputManager;
			controlMapper.Open();
		}
	}
	
	void OnDisable()
	{
		if(controlMapper != null)
		{
			Destroy(controlMapper.gameObject);
		}
	}
}

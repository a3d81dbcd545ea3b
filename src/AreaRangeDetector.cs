using System.Collections.Generic;
using UnityEngine;


public class AreaRangeDetector : MonoBehaviour {
	public delegate void EntitiesAvailableEvent (AreaRangeDetector detector, Collider lastColliderAdded);
	
	public EntitiesAvailableEvent listeners;
    [HideInInspector]
	public List<Collider> targetsAvailable = new List<Collider>();

	//Executes when other collider listened has entered in the area
	void OnTriggerEnter (Collider other)
	{
		//Other collider is already!
		if(targetsAvailable.Contains(other)) return;
		
		//Other collider is Stored
		targetsAvailable.Add(other);
		
		//Raise event
		if(listeners != null)
			listeners(this, other);
	}
	
	void OnTriggerExit (Collider other)
	{
		//Other collider is not stored
		if(!targetsAvailable.Contains(other)) return;
		
		//Removes Other collider
		targetsAvailable.Remove(other);
		
		//Raise event
		if(listeners != null)
			listeners(this, null);
	}
	
	void OnEnable()
	{
		Collider collider = GetComponent<Collider>();
		if(collider != null)
		{
			collider.enabled = true;
		}
	}
	
	void OnDisable()
	{
        targetsAvailable.Clear();
	
		Collider collider = GetComponent<Collider>();
		if(collider != null)
		{
			collider.enabled = false;
		}
	}
}

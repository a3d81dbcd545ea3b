/*
 * Spawns a pop effect for each object carrying the configured tag that is close enough to this
 * object, with a longer delay the farther away it is.
 */
using UnityEngine;

public class PopWithLevel : MonoBehaviour
{
	public GameObject popPrefab;
	public string tagName = "Poppable";
	protected GameObject[] objectsToPop = new GameObject[0];
	public int maxLevel = 5;
	public float initialOffset = 8;
	public float metersPerLevel = 8;		
	public float delayPerMeter = 0.2f;

	void Start()
	{
		objectsToPop = GameObject.FindGameObjectsWithTag(tagName);
		
		PopObjects();
	}
	
	public void PopObjects()
	{
		objectsToPop = GameObject.FindGameObjectsWithTag(tagName);
		
		for(int i = 0; i < objectsToPop.Length; i ++)
		{
			SetupObject(objectsToPop[i], maxLevel);
		}
	}

	protected void SetupObject(GameObject objectToPop, int level)
	{
		if(objectToPop == null) return;
		
		// With the defaults at level 5, an object 28 m away gives 20, below the limit of 48, so
		// the delay is 20 / 48 * 0.2 ≈ 0.083 seconds.
		float totalDistance = (objectToPop.transform.position - transform.position).magnitude - initialOffset;
		if(totalDistance > (metersPerLevel * level) + initialOffset)
		{
			return;
		}
		
		float totalDelay = (totalDistance / ((metersPerLevel * level) + initialOffset)) * delayPerMeter;
		
		GameObject newPop = GameObjectUtils.Instantiate(popPrefab);
		PopObject pop = newPop.GetComponent<PopObject>();
		pop.Pop(objectToPop, totalDelay);
	}
}

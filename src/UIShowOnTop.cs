/*
 * Lifts this object to just above the highest non-particle renderer under its root, plus
 * additionalOffset, whenever it is enabled or Reposition is called.
 */
using UnityEngine;

public class UIShowOnTop : MonoBehaviour
{
	public float additionalOffset = 0;
	protected bool isApplied;

	void OnEnable()
	{
		Reposition();
	}

	public void Reposition ()
	{
		// Undo the offset added by the last call so repeated calls don't stack it; e.g. renderer
		// tops 2 and 3.5 with offset 0.5 give y 4.0 every time.
		if(isApplied)
		{
			Vector3 appliedPos = transform.position;
			appliedPos.y -= additionalOffset;
			transform.position = appliedPos;
		}

		Vector3 myPos = transform.position;
		// setup our parent, so we can look at the top
		Transform parent = transform.root;
		// Check all renderers
		Renderer[] renderers = parent.GetComponentsInChildren<Renderer>();

		// Now store the current offset position
		for(int i = 0; i < renderers.Length; i++)
		{
			// Ignore particles
			if(renderers[i] is ParticleSystemRenderer)
			{
				continue;
			}
			myPos.y = Mathf.Max(renderers[i].bounds.max.y, myPos.y);
		}

		myPos.y += additionalOffset;
		transform.position = myPos;
		isApplied = true;
	}
}

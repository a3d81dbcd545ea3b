/*
 * Asks a Shake component on the main camera to shake at the set intensity, automatically on enable
 * if configured.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour 
{
	public bool playOnEnable = true;
	public float cameraShakeIntensity = 1.0f;

	void OnEnable()
	{
		if( playOnEnable )
			Shake();
	}

	public void Shake() 
	{
		Shake cameraShake = Camera.main.GetComponent<Shake>();
        if (cameraShake != null)
        {
            cameraShake.StartShake(cameraShakeIntensity);
        }
	}
}

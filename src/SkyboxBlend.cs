using UnityEngine;

public class SkyboxBlend : MonoBehaviour 
{

	public Material skyboxMaterial;
	public float blend = 0;
	
	// Update is called once per frame
	void Update () 
	{
		UpdateBlend();		
	}

	public void UpdateBlend()
	{
		if (skyboxMaterial != null) 
		{
			skyboxMaterial.SetFloat("_Blend", blend);
		}
	}

}

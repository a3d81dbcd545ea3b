/*
 * Keeps the camera's render texture the size of the screen: it caches the screen size, checks
 * every frame, and releases and resizes the texture whenever the size changes.
 */
using UnityEngine;

public class TargetTextureUpdater : MonoBehaviour {
	public Camera camera;
	
	protected int screenWidth;
	protected int screenHeight;
	
	void Awake()
	{
		if(camera==null)
		{
			camera= GetComponent<Camera>();
		}
		
		ResizeTexture();
	}
	
	protected void ResizeTexture()
	{
		screenWidth= Screen.width;
		screenHeight= Screen.height;
		
		if(camera==null)
		{
        	return;
		}

		RenderTexture texture= camera.targetTexture;		
		if(texture!=null)
		{
			texture.Release();
			texture.width= screenWidth;
			texture.height= screenHeight;
		}
	}
	
	void Update()
	{
		if(Screen.width != screenWidth || Screen.height != screenHeight)
		{
			ResizeTexture();
		}
	}
}

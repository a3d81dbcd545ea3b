/*
 * Scrolls the renderer's main texture offset every frame along direction, at speed units per
 * second scaled by frame time.
 */
using UnityEngine;

public class AnimatedUV : MonoBehaviour {

	public Vector2 direction;
	public float speed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		Vector2 newOffset = GetComponent<Renderer>().material.mainTextureOffset;

		newOffset += direction * speed * Time.deltaTime;

		GetComponent<Renderer>().material.mainTextureOffset = newOffset;
	}
}

/*
 * Behaviour whose Start and Update are both empty, so it does nothing.
 */
using UnityEngine;

public class BannerAnimator : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}
}

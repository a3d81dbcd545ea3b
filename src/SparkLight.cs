/*
 * Scales a light's initial range each frame by a looping curve evaluated over time since level
 * load, one cycle every duration seconds.
 */
using UnityEngine;

public class SparkLight : MonoBehaviour
{
	public Light lightToSpark;
	public float duration = 1;
    
    public AnimationCurve currentCurve = new AnimationCurve( new Keyframe( 0, 0.8f, 0, 1 ), new Keyframe( 0.5f, 1 , 1, 1 ), new Keyframe( 1, 0.8f, 1, 0 ) );
	
	protected float initialRange;
	
	void Start () 
	{
		currentCurve.postWrapMode = WrapMode.Loop;
		initialRange = lightToSpark.range;
	}
	
	void Update () 
	{
		lightToSpark.range = initialRange * currentCurve.Evaluate( Time.timeSinceLevelLoad * 1f / duration);
	}
}

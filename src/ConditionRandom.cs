/*
 * Passes with probability threshold: 0.5 passes about half the tests.
 */
using UnityEngine;

public class ConditionRandom : ICondition {

	public float threshold = 0.5f;

	public override bool Test (){
		return Random.Range(0f, 1f) < threshold;
	}
}

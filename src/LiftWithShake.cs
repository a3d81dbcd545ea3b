/*
 * Shifts a set of transforms by initialHeight when the level starts. When the level ends, it moves
 * them a further heightDifference along the same direction over liftShakeDuration, with camera
 * shake, a rumble sound and dust particles. Start subscribes to the LevelManager start event, and
 * each level start attaches the end handler, so OnDestroy detaches both. The movement runs in a
 * coroutine, which Lift can also trigger directly.
 */
using UnityEngine;
using System.Collections;

public class LiftWithShake : MonoBehaviour {
	
	protected LevelManager levelManager;
	
	public float liftShakeIntensity = 1f;
	public float liftShakeDuration = 1f;
	
	public float heightDifference = 1f;
	
	public Transform[] transformsToLift = new Transform[0];
	
	public Transform directionTransform;
	
	public float initialHeight;
	
	public ParticleSystem dustParticles;
	public AudioClip rumbleClip;

	// Use this for initialization
	void Start () {
		levelManager = FindObjectOfType<LevelManager>();
		levelManager.startListeners += OnLevelStart;
	}
	
	void OnDestroy() {
		if(levelManager != null) {
			levelManager.startListeners -= OnLevelStart;
			levelManager.levelEndListeners -= OnLevelEnd;
		}
	}
	
	protected void OnLevelStart(LevelInfo levelInfo) {
		// Removing before adding keeps the end handler registered only once, even if the level
		// starts several times.
		levelManager.levelEndListeners -= OnLevelEnd;
		levelManager.levelEndListeners += OnLevelEnd;
		
		// The offset points backward from directionTransform, or from the main camera when no
		// directionTransform is set.
		Vector3 direction = directionTransform != null ? -directionTransform.forward : -Camera.main.transform.forward;
		
		for(int i = 0; i < transformsToLift.Length; i++) {
			Transform part = transformsToLift[i];
			
			part.position += direction * initialHeight;
		}
	}
	
	protected void OnLevelEnd(LevelInfo levelInfo) {
		Lift();
	}
	
	public void Lift() {
		StartCoroutine(InternalLift());
	}
	
	protected IEnumerator InternalLift() {
		Shake.StartCameraShake(liftShakeIntensity);
		
		AudioSource audio = GetComponent<AudioSource>();
		
		if(rumbleClip != null && audio != null) {
			audio.PlayOneShot(rumbleClip);
		}
		
		if(dustParticles != null) {
			dustParticles.Stop();
			dustParticles.Play();
		}
		
		Vector3 direction = directionTransform != null ? -directionTransform.forward : -Camera.main.transform.forward;
		
		float currentTime = 0f;
		// For example, heightDifference 1 and duration 0.5 give 2 units per second. With a zero
		// duration the loop below never runs, and only the final snap moves the parts.
		float movementPerSecond = heightDifference / liftShakeDuration;
		
		Vector3[] finalPositions = new Vector3[transformsToLift.Length];
		for(int i = 0; i < transformsToLift.Length; i++) {
			Transform transformToLift = transformsToLift[i];
			
			// Targets are taken from the positions before any movement, so the end result does not
			// depend on frame timing.
			finalPositions[i] = transformToLift.position + direction * heightDifference;
		}
		
		while(currentTime < liftShakeDuration) {
			yield return null;
			
			currentTime += Time.deltaTime;
			
			for(int i = 0; i < transformsToLift.Length; i++) {
				transformsToLift[i].Translate(direction * movementPerSecond * Time.deltaTime, Space.World);
			}
		}
		
		// The last frame usually pushes currentTime past the duration, so the parts slightly
		// overshoot. Snapping to the stored targets removes that extra movement.
		for(int i = 0; i < transformsToLift.Length; i++) {
			transformsToLift[i].position = finalPositions[i];
		}
	}
}

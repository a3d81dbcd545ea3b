/*
 * Scrolls groups of objects to the left, each scaled by its speedFactor, at a speed that rises
 * over time up to a cap. A static registry lets StopMoves, ResumeMoves and RestoreMoves act on
 * every live instance at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveWithIncrement : MonoBehaviour {
	public float baseSpeed = 2;
	public float speedIncrementPerSecond = 0.001f;
	public float maximumSpeed = 18f;

	protected float currentSpeed = 2;

	[SerializeField]
	public MovementGroup[] groups = new MovementGroup[0];

	[Serializable]
	public struct MovementGroup {
		public float speedFactor;
		public GameObject parent;
		[HideInInspector]
		public Vector3 initialPosition;
	}

	protected static List<MoveWithIncrement> scripts = new List<MoveWithIncrement>();

	protected bool mIsStopped;
	public bool isStopped { get { return mIsStopped; } }

	private void Awake() {
		scripts.Add (this);
		for (int i = 0; i < groups.Length; ++i) {
			var group = groups [i];
			group.initialPosition = group.parent.transform.position;
			// MovementGroup is a struct, so the edited copy must be written back into the array.
			groups [i] = group;
		}

		Reset ();
	}

	private void OnDestroy() {
		scripts.Remove (this);
	}

	public void Reset() {
		currentSpeed = baseSpeed;
		mIsStopped = false;
	}

	void Update() {
		if (isStopped)
			return;

		var offset = currentSpeed * Time.deltaTime * Vector3.left;
		for (int i = 0; i < groups.Length; ++i) {
			var group = groups [i];
			var pos = group.parent.transform.position;
			pos += offset * group.speedFactor;
			group.parent.transform.position = pos;
		}

		// With the defaults, speed grows from 2 by 0.001 per second and reaches 18 after 16000
		// seconds. A boost from ModifySpeed above the cap is trimmed here on the next frame.
		currentSpeed += Time.deltaTime * speedIncrementPerSecond;
		currentSpeed = Mathf.Min (maximumSpeed, currentSpeed);
	}

	public static void RestoreMoves() {
		for (int i = 0; i < scripts.Count; ++i) {
			scripts [i].RestoreTranslations ();
		}
	}

	public static void StopMoves() {
		for (int i = 0; i < scripts.Count; ++i) {
			scripts [i].mIsStopped = true;
		}
	}

	public static void ResumeMoves() {
		for (int i = 0; i < scripts.Count; ++i) {
			scripts [i].mIsStopped = false;
		}
	}

	public void ModifySpeed(float amount) {
		currentSpeed += amount;
	}

	/// <summary>
	/// Moves each parent back to its start while shifting its direct children by the same distance,
	/// so the children stay where they are in the world.
	/// </summary>
	public void RestoreTranslations() {
		for (int i = 0; i < groups.Length; ++i) {
			var group = groups [i];
			var diff = group.parent.transform.position - group.initialPosition;
			var tr = group.parent.transform;
			for (int j = 0; j < tr.childCount; ++j) {
				tr.GetChild (j).position += diff;
			}
			tr.position = group.initialPosition;
		}
	}
}

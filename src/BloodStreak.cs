/*
 * Plays a blood particle burst on a target, aimed along a given direction. After the system's
 * duration it hands itself to a callback, so the caller can reclaim or reuse the object.
 */
using UnityEngine;
using System.Collections;
using System;

public class BloodStreak : MonoBehaviour {
    public ParticleSystem bloodParticleSystem;
    public Color bloodColor = Color.red;

    public void StreakOverObject (GameObject target, Vector3 direction, Action<BloodStreak> callOnEnd)
    {
        if (bloodParticleSystem == null)
            return;

        // The object is activated first, because a coroutine cannot be started on an inactive
        // object.
        gameObject.SetActive(true);

        this.transform.position = target.transform.position;
        this.transform.LookAt(this.transform.position + direction);
        bloodParticleSystem.startColor = bloodColor;
        // Calling Stop before Play restarts a burst that is still playing, rather than letting it
        // run on.
        bloodParticleSystem.Stop();
        bloodParticleSystem.Play();
        if (callOnEnd != null)
            StartCoroutine(CallAfterSeconds(bloodParticleSystem.duration, callOnEnd));
    }

    private IEnumerator CallAfterSeconds(float seconds, Action<BloodStreak> callOnEnd)
    {
        yield return new WaitForSeconds(seconds);
        if (callOnEnd != null)
            callOnEnd(this);
    }
}

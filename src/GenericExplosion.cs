/*
 * Spawns pooled explosion objects with an optional sound. It can also run a timed series of
 * explosions at random points around a centre, driven by a cloned object that returns itself to
 * the pool when the time is up.
 */
using UnityEngine;
using System.Collections;

public class GenericExplosion : MonoBehaviour {
    /// <summary>
    /// This field is static, so every GenericExplosion shares one pool, taken from whichever
    /// instance wakes first.
    /// </summary>
    protected static GameObject explosionPrefab;

    protected static EntityPool pool;

    public AudioClip clip;

    /// <summary>
    /// While this is set, DestroyExplosion does nothing, which keeps a running series alive until
    /// its timer clears the flag.
    /// </summary>
    protected bool rootExplosion;

	// Use this for initialization
	void Awake () {
        if (pool == null) {
            pool = EntityPool.GetPoolForGameObject(gameObject);
        }
	}

    void OnDisable()
    {
        // Deactivating the object, for example when it goes back to the pool, stops any series it
        // was running.
        StopAllCoroutines();
    }

    public void Explode(Vector3 position) {
        GameObject newExplosion = CreateExplosion();
        newExplosion.transform.position = position;

        if (clip != null) {
            AudioManager.instance.PlayFXAtPoint(clip, position, 1.0f);
        }
    }

    public void DestroyExplosion() {
        if (rootExplosion) return;

        if (pool != null) {
            pool.Destroy(gameObject);
        } else {
            Destroy(gameObject);    
        }
    }

	public void ExplodeContinuously (Vector3 position, Vector3 threshold, float seconds = 3.0f, float timeBetweenExplosions = 0.7f) {
        GameObject newExplosion = GameObject.Instantiate(this.gameObject);

        GenericExplosion genericExplosion = newExplosion.GetComponent<GenericExplosion>();
        genericExplosion.rootExplosion = true;

        // The loop runs on the clone, so the clone carries the series and is the object the timer
        // later destroys.
        genericExplosion.StartCoroutine(genericExplosion.InternalExplodeContinuously(position, threshold, seconds, timeBetweenExplosions));
    }

    protected IEnumerator InternalExplodeContinuously (Vector3 center, Vector3 threshold, float seconds, float timeBetweenExplosions)
    {
        rootExplosion = true;
        StartCoroutine(CancelCoroutinesAfterSeconds(seconds));

        // Each iteration waits at least 0.05 seconds. With seconds=3 and a 0.7 interval,
        // explosions occur at 0, 0.7, 1.4, 2.1 and 2.8 seconds: five in all.
        timeBetweenExplosions = Mathf.Max(0.05f, timeBetweenExplosions);

        while (true)
        {
            // The random unit-sphere point is scaled per axis, so a threshold of (2,0,2) spreads
            // explosions over a flat disc of radius 2.
            Explode(center + Vector3.Scale(Random.insideUnitSphere, threshold));
            yield return new WaitForSeconds(timeBetweenExplosions);
        }
    }

    protected IEnumerator CancelCoroutinesAfterSeconds(float seconds)
    {
        seconds = Mathf.Max(0.1f, seconds);
        yield return new WaitForSeconds(seconds);
        // The loop is stopped first, and the flag cleared, so that DestroyExplosion can pool or
        // destroy this clone.
        StopAllCoroutines();
        rootExplosion = false;
        DestroyExplosion();
    }

    protected GameObject CreateExplosion() {
        return pool.Create();

    }
}

/*
 * Shakes an object by moving a temporary parent inserted above it, leaving the object's own local
 * transform alone. Intensity adds random jitter that fades at decay per second. DirectionalShake
 * adds a force that is pulled back each frame. StopShake returns the parent to its captured
 * position, then detaches the object and destroys the parent a frame later. The main camera's
 * instance is stored statically, so any code can shake the camera.
 */
using UnityEngine;
using System.Collections;

public class Shake : MonoBehaviour {
    protected static Shake cameraShake = null;

    public bool followParent = false;
    protected float currentIntensity = 0.0f;
    protected Vector3 initialPosition;
    public bool timeScaleIndependent = false;
    protected Vector3 currentForce = Vector3.zero;

    protected Transform tempParent = null;

    public bool applyDecay = true;
    [SerializeField]
    [HideInInspector]
    protected float mIntensity = 1.0f;
    public float intensity {
        set {
            mIntensity = value;
        }
        get {
            return mIntensity;
        }
    }

    public bool shouldStopOnDisable = true;

    public float decay = 0.5f;

    void Awake() {
        if (Camera.main != null && Camera.main.gameObject == this.gameObject) {
            // Only the Shake on the main camera registers here; on other objects the static stays
            // as it is.
            Shake.cameraShake = this;
        }
    }

	// Use this for initialization
	void Start () {
        // Starting at zero intensity builds the parent and enables Update. Update then sees
        // nothing to do and calls StopShake, which tears the parent down again.
        StartShake(0.0f);
	}

    void OnEnable()
    {
        StartShake(0.0f);
    }
	
	// Update is called once per frame
	protected virtual void Update () {
        // A force counts as spent once its squared length is 0.005 or less, which is a length of
        // about 0.07.
        if (currentIntensity > 0.0f || currentForce.sqrMagnitude > 0.005f) {
            float timeScale = 1.0f;
            float deltaTime = Time.unscaledDeltaTime;
            if (!timeScaleIndependent) {
                timeScale = Time.timeScale;
                deltaTime = Time.deltaTime;
            }

            if (currentForce.sqrMagnitude > 0.005f) {
                tempParent.localPosition = currentForce * timeScale;
                if (!followParent) tempParent.position += initialPosition;

                // The force is pulled each frame by the difference between the rest position
                // (initialPosition, or zero when following the parent) and the parent's local
                // position, scaled by deltaTime and decay.
                currentForce += ((followParent ? Vector3.zero : initialPosition) - tempParent.localPosition) * deltaTime * decay;
            }

            if (currentIntensity > 0.0f) {
                // This runs after the force step, so when both are active the random jitter sets
                // the position for that frame.
                tempParent.localPosition = Random.insideUnitSphere * currentIntensity * timeScale;
                if (!followParent) tempParent.position += initialPosition;

                // With an intensity of 1 and a decay of 0.5, the jitter fades out in 2 seconds.
                currentIntensity -= decay * deltaTime;
            }

            
        }
        else {
            StopShake();
        }
	}

    public virtual void StartShake (float intensity_) {
        // A new parent is made, or the old one re-attached, when none exists or the object has
        // been moved under another transform.
        if (tempParent == null || transform.parent != tempParent) {
            tempParent = tempParent == null ? new GameObject().transform : tempParent;
            tempParent.position = transform.position;
            tempParent.parent = transform.parent;
            tempParent.localScale = Vector3.one;
            transform.parent = tempParent;
        }

        // The rest position is captured only when no jitter is running, so overlapping calls never
        // record a displaced position.
        if (currentIntensity == 0.0f) {
            initialPosition = tempParent.position;
        }

        // Overlapping shakes take the stronger value, not the sum: StartShake(0.2) during a shake
        // at 0.3 keeps 0.3.
        currentIntensity = Mathf.Max(intensity_, currentIntensity);
        this.enabled = true;
    }

    public static void StartCameraShake(float _intensity) {
        if (Shake.cameraShake == null) return;

        Shake.cameraShake.StartShake(_intensity);
    }

    public void InstanceStartCameraShake(float _intensity)
    {
        if (Shake.cameraShake == null) return;

        Shake.cameraShake.StartShake(_intensity);
    }

    public void DirectionalShake(Vector3 force) {
        if (tempParent == null || transform.parent != tempParent) {
            tempParent = tempParent == null ? new GameObject().transform : tempParent;
            tempParent.position = transform.position;
            tempParent.parent = transform.parent;
            tempParent.localScale = Vector3.one;
            transform.parent = tempParent;
        }

        if (currentForce == Vector3.zero) {
            initialPosition = tempParent.position;
        }

        currentForce += force;
        this.enabled = true;
    }

    public virtual void IncrementShake () {
        if (currentIntensity == 0.0f) {
            StartShake(intensity);
        } else {
            // Unlike StartShake, this adds: a shake at 0.3 with an intensity of 1 becomes 1.3.
            currentIntensity += intensity;
        }
    }

    void OnDisable()
    {
        if (shouldStopOnDisable)
        {
            StopShake();
        }
    }

    public virtual void StopShake () {
        // Setting enabled to false below triggers OnDisable, which calls this method again; this
        // early return ends that second call.
        if (!this.enabled) return;

        tempParent.position = initialPosition;

        currentIntensity = 0.0f;
        this.enabled = false;
        // The object is detached, and the coroutine started, only when both the object and its
        // parent are active in the hierarchy. Otherwise the object stays under tempParent, and the
        // next shake reuses that parent.
        if (gameObject.activeInHierarchy && transform.parent != null && transform.parent.gameObject.activeInHierarchy) {
            if (tempParent != null) {
                transform.parent = tempParent.parent;
            }
            StartCoroutine(WaitToDestroyParent(tempParent));
        }
    }

    protected IEnumerator WaitToDestroyParent(Transform transformToDestroy) {
        // The field is cleared at once so the next shake builds a fresh parent, while destruction
        // of the old one waits a frame.
        tempParent = null;

        yield return null;
        if (transformToDestroy != null) {
            Destroy(transformToDestroy.gameObject);
        }
    }

}

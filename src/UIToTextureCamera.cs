/*
 * Holds the first camera that registers as the static camera that UIToTexture reads in Initialize.
 * A later instance doesn't replace it, and only the registered one clears it on destroy.
 */
using UnityEngine;

public class UIToTextureCamera : MonoBehaviour {

    protected static Camera mCamera;
    public static Camera camera {
        get {
            return mCamera;
        }
        protected set {
            mCamera = value;
        }
    }

    void Awake() {
        if (camera == null) {
            camera = GetComponent<Camera>();
        }
    }

    void OnDestroy() {
        if (camera == GetComponent<Camera>()) {
            camera = null;
        }
    }
}

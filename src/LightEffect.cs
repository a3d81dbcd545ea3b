/*
 * Scales a set of lights, and optionally the ambient colour, by currentIntensity times
 * intensityFactor. The scale is applied to the values captured in Start, and every change is
 * reported to listeners. Restore puts the captured values back, and destruction calls it
 * automatically.
 */
using UnityEngine;

public class LightEffect : MonoBehaviour {
	public delegate void EffectEvent(LightEffect effect);
	public EffectEvent listeners;

    public Light[] lightsToChange = new Light[0];
    protected float[] lightsIntensity = new float[0];

    protected Color initialAmbientColor = Color.white;
    public bool updateAmbient = true;

    /// <summary>
    /// Serialized but hidden, so the value persists. In edit mode the setter only stores it and
    /// notifies listeners.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected float mCurrentIntensity = 1.0f;
    public float currentIntensity {
        get { 
            return mCurrentIntensity;
        }
        set {
            mCurrentIntensity = value;
            if (listeners != null) listeners(this);
            if (Application.isPlaying) {
                UpdateEffect();
            }
        }
    }
    public float intensityFactor = 1.0f;


    // Use this for initialization
    void Start () {
        // The cache has one slot per light; slots for null lights stay unused. Until Start runs
        // the cache is empty, so UpdateEffect and Restore change no lights.
        lightsIntensity = new float[lightsToChange.Length];
        for (int i = 0; i < lightsIntensity.Length; i++) {
            Light light = lightsToChange[i];
            if (light == null) continue;
            lightsIntensity[i] = light.intensity;
        }

        initialAmbientColor = RenderSettings.ambientLight;
    }

    void OnDestroy()
    {
        Restore();
    }

    public void UpdateEffect () {
        // With an original intensity of 2, an intensityFactor of 0.5 and a currentIntensity of
        // 0.8, a light ends at 0.8.
        float currentIntensity = intensityFactor * this.currentIntensity;
        for (int i = 0; i < lightsIntensity.Length; i++) {
            Light light = lightsToChange[i];
            if (light == null) continue;
            light.intensity = lightsIntensity[i] * currentIntensity;
        }

        if (updateAmbient) {
            // The ambient colour is scaled from the value captured in Start, not from the current
            // ambient, so repeated updates do not compound.
            RenderSettings.ambientLight = initialAmbientColor * currentIntensity;
        }
    }

    public void Restore()
    {
        for (int i = 0; i < lightsIntensity.Length; i++)
        {
            Light light = lightsToChange[i];
            if (light == null) continue;
            light.intensity = lightsIntensity[i];
        }

        if (updateAmbient)
        {
            RenderSettings.ambientLight = initialAmbientColor;
        }
    }
}

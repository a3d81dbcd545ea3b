/*
 * Drives rain or snow visuals from a weather level between 0 and 1. It reads the level from the
 * weather manager, eases toward it at changeSpeed per second, and scales particle emission, light
 * colours, light intensities, ambient colour and a looping sound from the eased value. Start
 * caches each target's original setting and subscribes to weather changes. OnDestroy restores
 * those settings and unsubscribes. The component disables itself once the eased value reaches the
 * target, and a weather change re-enables it.
 */
using UnityEngine;

public class GenericWeatherEffect : MonoBehaviour
{
    [System.Serializable]
    public class ParticleSystemValues
    {
        public ParticleSystem particleSystem;
        /// <summary>
        /// Hidden in the Inspector because Start fills it from the system's emission rate.
        /// </summary>
        [HideInInspector]
        public float initialEmissionRate;
        /// <summary>
        /// Scales this system's share of the effect: with an initial rate of 100, a proportion of
        /// 0.5 and a current value of 0.4, emission is 20.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float proportion = 1.0f;
    }

    [System.Serializable]
    public class LightsValues
    {
        public Light light;
        /// <summary>
        /// Sampled at currentValue times proportion, then multiplied component-wise into the
        /// light's original colour.
        /// </summary>
        public Gradient colorGradient;

        [HideInInspector]
        public Color initialColor;

        [Range(0.0f, 1.0f)]
        public float proportion = 1.0f;
    }

    [System.Serializable]
    public class InverseLightsValues
    {
        public Light light;

        [HideInInspector]
        public float initialLight;

        /// <summary>
        /// Multiplies intensity directly: an original intensity of 1, a factor of 2 and a current
        /// value of 0.5 give 1. At a current value of 0 the light's intensity is 0.
        /// </summary>
        [Range(1.0f, 50.0f)]
        public float inverseProportion = 1.0f;
    }


    public enum TypeOfEffect
    {
        Rain,
        Snow,
        Fog,
        Sun
    }

    protected float mValue;
    public float value
    {
        get
        {
            return mValue;
        }
        set
        {
            // In play mode the setter applies one easing step at once, so a change shows in the
            // same frame.
            mValue = value;
            if (Application.isPlaying)
            {
                UpdateEffect();
            }
        }
    }

    /// <summary>
    /// The eased level the visuals actually use. It starts at 0, so the effect always fades in from
    /// nothing.
    /// </summary>
    protected float currentValue;

    public TypeOfEffect typeOfEffect = TypeOfEffect.Rain;

    public ParticleSystemValues[] particleSystemValues = new ParticleSystemValues[0];

    public LightsValues[] lightsValues = new LightsValues[0];
    public InverseLightsValues[] inverseLightsValues = new InverseLightsValues[0];

    public float changeSpeed = 0.25f;

    public AudioClip rainClip;

    [Range(0.0f, 1.0f)]
    public float ambientProportion = 0;
    public Gradient ambientColorGradient;
    protected Color initialAmbientColor;

    protected AudioSource audio;

    // Use this for initialization
    void Start()
    {
        audio = GetComponent<AudioSource>();

        currentValue = 0;
        for (int i = 0; i < particleSystemValues.Length; i++)
        {
            ParticleSystemValues particleSystemValue = particleSystemValues[i];
            if (particleSystemValue.particleSystem == null) continue;
            particleSystemValue.initialEmissionRate = particleSystemValue.particleSystem.emissionRate;
        }

        for (int i = 0; i < lightsValues.Length; i++)
        {
            LightsValues lightValue = lightsValues[i];
            if (lightValue.light == null) continue;
            lightValue.initialColor = lightValue.light.color;
        }

        for (int i = 0; i < inverseLightsValues.Length; i++)
        {
            InverseLightsValues lightValue = inverseLightsValues[i];
            if (lightValue.light == null) continue;
            lightValue.initialLight = lightValue.light.intensity;
        }

        initialAmbientColor = RenderSettings.ambientLight;

        if (WeatherManager.instance != null)
        {
            WeatherManager.instance.weatherListeners += OnWeatherChanged;
            // The current weather is pulled once here, so the effect matches the manager without
            // waiting for its next change.
            OnWeatherChanged(WeatherManager.instance);
        }
    }

    void OnDestroy()
    {
        if (WeatherManager.instance != null)
        {
            // Unsubscribing stops the manager from calling back into this destroyed component.
            WeatherManager.instance.weatherListeners -= OnWeatherChanged;
        }

        for (int i = 0; i < particleSystemValues.Length; i++)
        {
            ParticleSystemValues particleSystemValue = particleSystemValues[i];
            if (particleSystemValue.particleSystem == null) continue;
            particleSystemValue.particleSystem.enableEmission = true;
            particleSystemValue.particleSystem.emissionRate = particleSystemValue.initialEmissionRate;
        }

        for (int i = 0; i < lightsValues.Length; i++)
        {
            LightsValues lightValue = lightsValues[i];
            if (lightValue.light == null) continue;
            lightValue.light.color = lightValue.initialColor;
        }

        for (int i = 0; i < inverseLightsValues.Length; i++)
        {
            InverseLightsValues lightValue = inverseLightsValues[i];
            if (lightValue.light == null) continue;
            lightValue.light.intensity = lightValue.initialLight;
        }

        RenderSettings.ambientLight = initialAmbientColor;
    }

    protected void OnWeatherChanged(WeatherManager weatherManager)
    {
        // Fog and Sun have no case here, so for them value is left as it is and only enabled
        // changes.
        switch (typeOfEffect)
        {
            case TypeOfEffect.Rain:
                value = weatherManager.rainValue;
                break;
            case TypeOfEffect.Snow:
                value = weatherManager.snowValue;
                break;
        }

        enabled = true;
    }

    void Update()
    {
        // This check runs before the step, so one extra frame runs after the target is reached
        // before Update stops.
        if (currentValue == value)
        {
            enabled = false;
        }

        UpdateEffect();
    }

    public void UpdateEffect()
    {
        // At a changeSpeed of 0.25, going from 0 to 1 takes 4 seconds.
        currentValue = Mathf.MoveTowards(currentValue, value, Time.deltaTime * changeSpeed);

        for (int i = 0; i < particleSystemValues.Length; i++)
        {
            ParticleSystemValues particleSystemValue = particleSystemValues[i];
            if (particleSystemValue.particleSystem == null) continue;

            // Emission is switched off exactly at zero. Play is called on every step while the
            // value is above zero, so a stopped system restarts.
            particleSystemValue.particleSystem.enableEmission = currentValue != 0.0f;
            if (currentValue > 0.0f)
            {
                particleSystemValue.particleSystem.Play();
            }
            particleSystemValue.particleSystem.emissionRate = particleSystemValue.initialEmissionRate * particleSystemValue.proportion * currentValue;
        }

        for (int i = 0; i < lightsValues.Length; i++)
        {
            LightsValues lightValue = lightsValues[i];
            if (lightValue.light == null) continue;
            lightValue.light.color = lightValue.initialColor * lightValue.colorGradient.Evaluate(currentValue * lightValue.proportion);
        }

        for (int i = 0; i < inverseLightsValues.Length; i++)
        {
            InverseLightsValues lightValue = inverseLightsValues[i];
            if (lightValue.light == null) continue;
            lightValue.light.intensity = lightValue.initialLight * (lightValue.inverseProportion * currentValue);
        }

        if (ambientProportion > 0)
        {
            RenderSettings.ambientLight = ambientColorGradient.Evaluate(currentValue * ambientProportion);
        }

        if (rainClip != null && audio != null)
        {
            // At zero the sound stops and the method returns. Otherwise the volume follows the
            // eased value, and the clip starts only if it is not already playing.
            if (currentValue == 0.0f)
            {
                audio.Stop();
                return;
            }

            audio.clip = rainClip;
            audio.volume = currentValue;
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
    }
}

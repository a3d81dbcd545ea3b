/*
 * Tile overlay that glows inversely to a LightEffect: its material emission and light scale with 1
 * minus the effect's intensity, and its child particle systems switch on above a threshold.
 * FadeAndDestroy ramps the glow down over the longest particle lifetime, then destroys the object.
 * OnDestroy puts back the light and emission values recorded at Start.
 */
using UnityEngine;

public class TwinTileEffect : MonoBehaviour {

	public LightEffect darkenEffect;
	public float lightIntensityThreshold = 0.35f;
	public float fadeSeconds = 1f;

	protected float mIntensity;
	public float intensity {
		get { return mIntensity; }
		set {
			mIntensity = value;
			UpdateEffect();
		}
	}

	public Light light;
	protected float initialLightIntensity;
	protected int initialParticlesEmission;

	public Renderer renderer;
	protected Material materialToChange;
	protected Color initialMaterialEmissive;

	protected ParticleSystem[] particles = new ParticleSystem[0];

	protected bool mFading;
	protected bool fading {
		get { return mFading; }
		set {
			mFading = value;
			if(mFading) {
				fadeStartTime = Time.time;
				// fadeSeconds is overwritten with the longest particle start lifetime. With no
				// particles it becomes 0, and the object is destroyed on a later frame.
				fadeSeconds = 0;
				for (int i = 0; i < particles.Length; ++i) {
					var part = particles [i];
					var time = part.startLifetime;
					if (time > fadeSeconds) {
						fadeSeconds = time;
					}
				}
			}
		}
	}
	protected float fadeStartTime;

	void Start() {
		if (renderer != null) {
			// Reading renderer.material gives this renderer its own material instance, so the
			// emission change does not spread to other renderers sharing the material.
			materialToChange = renderer.material;
			initialMaterialEmissive = materialToChange.GetColor("_EmissionColor");
		}

		if (darkenEffect != null) {
			darkenEffect.listeners += OnEffectChanged;
		}

		particles = GetComponentsInChildren<ParticleSystem>();

		// disable as many things as possible
		for (int i = 0; i < particles.Length; ++i) {
			var particle = particles [i];
			particle.gameObject.SetActive (false);
		}

		if (light != null) {
			initialLightIntensity = light.intensity;
		}

		OnEffectChanged(darkenEffect);
	}

	void OnDestroy() {
		if (darkenEffect != null)
			darkenEffect.listeners -= OnEffectChanged;

		if (light != null)
			light.intensity = initialLightIntensity;

		if (materialToChange != null)
			materialToChange.SetColor ("_EmissionColor", initialMaterialEmissive);
	}

	void UpdateEffect() {
		if (materialToChange != null) {
			DynamicGI.SetEmissive (renderer, initialMaterialEmissive * intensity);
			materialToChange.SetColor ("_EmissionColor", intensity * initialMaterialEmissive);
		}

		if (light != null) {
			light.intensity = initialLightIntensity * intensity;
		}
	}

	void Update() {
		if (!fading) return;

		if (fadeStartTime + fadeSeconds < Time.time) {
			Destroy (gameObject);
			return;
		}

		// Intensity can only drop while fading: with fadeSeconds 2 and 1 s elapsed, the cap is
		// 0.5.
		intensity = Mathf.Min(intensity, 1f - (Time.time - fadeStartTime) / fadeSeconds);
	}

	protected void OnEffectChanged(LightEffect effect) {
		if (effect == null) return;

		// For example, an effect intensity of 0.5 gives 0.5, above the default 0.35 threshold, so
		// particles turn on. Objects activated once stay active; only their emission is toggled
		// after that.
		intensity = Mathf.Clamp01(1f - effect.currentIntensity);

		bool enableParticles = intensity > lightIntensityThreshold;
		for (int i = 0; i < particles.Length; ++i) {
			var particle = particles [i];
			particle.enableEmission = enableParticles;
			if (enableParticles) {
				particle.gameObject.SetActive (true);
			}
		}
	}

	public void FadeAndDestroy() {
		fading = true;
	}
}

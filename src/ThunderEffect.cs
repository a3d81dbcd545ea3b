/*
 * Casts thunder at random intervals while intensity is above zero: a flash that raises a light's
 * intensity along a curve, a proportional camera shake and a sound scaled by intensity. Intensity
 * is rainToThunderFactor times the WeatherManager's rain value, recomputed with the interval loop
 * restarted on each weather change. Because of ExecuteInEditMode, its lifecycle methods also run
 * in the editor.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class ThunderEffect : MonoBehaviour 
{
	public Light thunderLight;
	protected float initialIntensity;

	public AnimationCurve lightningCurve;
	public Shake cameraShake;

	public AudioClip thunderClip;

	[Range(0,1)]
	public float intensity = 1;
	public float intensityFactor = 2;
	public float duration = 0.5f;
	public float minimumIntensityForShake = 0.5f;

	[Range(0,1)]
	public float rainToThunderFactor = 0.2f;
	public float timeBetweenThunders = 15;
	public float timeThreshold = 5;
	protected IEnumerator torment;
	protected IEnumerator flash;

	void Start()
	{
		if( thunderLight != null )
			initialIntensity = thunderLight.intensity;

		if( WeatherManager.instance != null )
		{
			WeatherManager.instance.weatherListeners += OnWeatherChanged;
			intensity = rainToThunderFactor * WeatherManager.instance.rainValue;
			StartCoroutine( torment = Torment() );
		}
	}

	void OnDestroy()
	{
		RestoreLights();

		if( WeatherManager.instance != null )
			WeatherManager.instance.weatherListeners -= OnWeatherChanged;
	}

	public void RestoreLights()
	{
		if( thunderLight != null )
			thunderLight.intensity = initialIntensity;
	}

	protected void OnWeatherChanged( WeatherManager manager )
	{
		intensity = manager.rainValue * rainToThunderFactor;
		StopCoroutine( torment );
		StartCoroutine( torment = Torment() );
	}

	protected IEnumerator Torment()
	{
		float time = 0;
		// Each wait is timeBetweenThunders plus or minus timeThreshold, e.g. 15 with 5 gives 10 to
		// 20 seconds.
		float targetTime = timeBetweenThunders + Random.Range( -timeThreshold, timeThreshold );

		// The loop ends when intensity drops to zero; only a later weather change restarts it.
		while( intensity > 0 )
		{
			time += Time.deltaTime;

			if( time >= targetTime )
			{
				CastThunder();
				time = 0;
				targetTime = timeBetweenThunders + Random.Range( -timeThreshold, timeThreshold );
			}

			yield return null;
		}
	}

	public void CastThunder()
	{
		// A new cast cancels an unfinished flash so two never drive the light at once.
		if( flash != null )
			StopCoroutine( flash );
		StartCoroutine( flash = InternalCastThunder() );
	}

	protected IEnumerator InternalCastThunder()
	{
		if( GetComponent<AudioSource>() != null && thunderClip != null )
			GetComponent<AudioSource>().PlayOneShot( thunderClip , intensity );

		if( thunderLight != null )
			thunderLight.gameObject.SetActive( true );

		if( cameraShake != null )
			cameraShake.StartShake( cameraShake.intensity* intensity );

		float currentTime = 0;

		while( currentTime < duration )
		{
			yield return null;

			currentTime += Time.deltaTime;

			if( thunderLight == null )
				continue;

			// The curve is sampled over normalized time 0 to 1 and added on top of the base
			// intensity.
			thunderLight.intensity = initialIntensity + ( lightningCurve.Evaluate( currentTime / duration) * intensity );
		}

		RestoreLights();
	}
}

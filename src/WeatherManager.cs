/*
 * Holds clamped rain and snow amounts as a scene-wide instance and notifies listeners in play mode
 * when either changes. At start and at each level end it may set rain from the current level info,
 * using the level's change probability.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour 
{
	public delegate void OnWeatherChanged( WeatherManager manager );

	protected float mRainValue = 0;
	protected float mSnowValue = 0;

	public float rainValue
	{
		get { return mRainValue ; }
		set
		{
			// Compares before clamping, so setting 1.5 when already at 1 still notifies listeners.
			if( mRainValue != value )
			{
				mRainValue = Mathf.Clamp01( value );
				if( Application.isPlaying && weatherListeners != null )
					weatherListeners( this );
			}
		}
	}

	public float snowValue
	{
		get { return mSnowValue ; }
		set
		{
			if( mSnowValue != value )
			{
				mSnowValue = Mathf.Clamp01( value );
				if( Application.isPlaying && weatherListeners != null )
					weatherListeners( this );
			}
		}
	}

	public OnWeatherChanged weatherListeners;

	//Static:
	
	//The instance:
	protected static WeatherManager mInstance;
	
	public static WeatherManager instance
	{
		get{ return mInstance; }
		protected set{ mInstance = value; }
	}

	void Awake () 
	{
		// The last instance to wake wins; OnDestroy clears it only if it is still this one.
		instance = this;
	}

	void Start()
	{
		if( LevelManager.instance != null )
		{
			LevelManager.instance.levelEndListeners += OnLevelEnded;
			UpdateWithLevelInfo( LevelManager.instance.currentLevelInfo );
		}
	}

	void OnDestroy()
	{
		if( instance == this )
			instance = null;

		if( LevelManager.instance != null )
			LevelManager.instance.levelEndListeners -= OnLevelEnded;
	}

	protected void OnLevelEnded( LevelInfo levelInfo )
	{
		UpdateWithLevelInfo( LevelManager.instance.currentLevelInfo );
	}

	public void UpdateWithLevelInfo( LevelInfo levelInfo )
	{
		if( levelInfo == null || levelInfo.changeWeatherProbability == 0 )
			return;

		// With probability 0.3 the level's rain applies when the roll is at most 0.3, about 30% of
		// the time; 0 returns early.
		float change = Random.Range( 0f, 1.0f );

		if( levelInfo.changeWeatherProbability >= change )
			rainValue = levelInfo.rainAmount;
	}

}

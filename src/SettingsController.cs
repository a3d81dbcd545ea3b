/*
 * Loads player settings from PlayerPrefs, applies them to the screen, quality, vsync and an
 * AudioMixer, and mirrors them into the menu's selectors, toggles and sliders. OnEnable loads
 * first, then fills the language, resolution and quality selectors and subscribes their change
 * handlers. OnDisable unsubscribes those handlers and saves, so each enable and disable pair adds
 * and removes exactly one handler per selector. The toggle and slider callbacks are public and
 * apply each change immediately. Volumes are stored as raw mixer parameter values and shown on
 * sliders as a 0–1 fraction between the configured minimum and maximum.
 */
using UnityEngine;
using System;
using UnityEngine.Audio;

public class SettingsController : MonoBehaviour {
	
	public enum Languages {
		English,
		Spanish,
		Français,
		Italian,
		German,
		/// <summary>
		/// Last is not a language. Its integer value, 5, is the count used to wrap selector indices
		/// in OnLanguageChanged.
		/// </summary>
		Last,
	}

	/// <summary>
	/// These strings are the PlayerPrefs keys. Renaming any of them means values saved under the
	/// old key are no longer read.
	/// </summary>
	public const string OPTIONS_SOUND_VOL= "OPT_FX_VOL";
	public const string OPTIONS_MUSIC_VOL= "OPT_M_VOL";
	public const string OPTIONS_QUALITY= "OPT_QUALITY";
	public const string OPTIONS_FULLSCREEN= "OPT_FULLS";
	public const string OPTIONS_MARKTILES= "OPT_MARKTILES";
	public const string OPTIONS_VSYNC= "OPT_VSYNC";
	public const string OPTIONS_SCREEN_H= "OPT_SCREEN_H";
	public const string OPTIONS_SCREEN_V= "OPT_SCREEN_V";

	public UIOptionsSelector languageSelector;
	public UILabel languageLabel;

	public UIToggle markTilesToggle;

	protected bool markTiles= true;
	
	public UIOptionsSelector resolutionSelector;
	/// <summary>
	/// Starts empty so that the resolutionIndex setter returns early if it is used before OnEnable
	/// fills the list.
	/// </summary>
	protected Resolution[] resolutions= new Resolution[0];

	protected Resolution mCurrentResolution;
	public Resolution currentResolution {
		get {
			return mCurrentResolution;
		}
		set {
			mCurrentResolution= value;
			// The current fullscreen flag is passed through, so changing resolution never toggles
			// fullscreen.
			Screen.SetResolution(value.width, value.height, Screen.fullScreen);
			if(resolutionLabel!=null)
			{
				resolutionLabel.text= value.ToString();
			}
		}
	}

	protected int mResolutionIndex;
	public int resolutionIndex {
		get {
			return mResolutionIndex;
		}
		set {
			if(resolutions.Length==0)
			{
				return;
			}

			// Indices past the end wrap around. For example, 6 with 4 resolutions gives 2.
			mResolutionIndex= value % resolutions.Length;
			currentResolution= resolutions[mResolutionIndex];
		}
	}

	public UILabel resolutionLabel;

	public UILocalize qualityLabelLocalizator;
	
	public UIToggle fullScreenToggle;
	public UIToggle vSyncToggle;

	public UIOptionsSelector qualitySelector;
	protected int numberOfQualityLevels= 1;

	public UISlider soundSlider;
	public UISlider musicSlider;

	public AudioMixer audioMixer;
	public string soundParameterName;
	public string musicParameterName;

	/// <summary>
	/// These ranges are in the mixer parameter's own units. They drive both the slider fraction in
	/// OnEnable and the Lerp in UpdateSoundVolume and UpdateMusicVolume.
	/// </summary>
	public float minSound= -80f;
	public float maxSound= 20f;

	public float minMusic= -80f;
	public float maxMusic= 20f;

	protected float soundVolume;
	protected float musicVolume;

	protected Languages mLanguage;
	public Languages language {
		get {
			return mLanguage;
		}
		set {
			mLanguage= value;
			if(languageLabel!=null)
			{
				languageLabel.text= language.ToString();
			}
		}
	}
	
	void OnEnable()
	{
		// Loading runs first so that markTiles, the volumes, fullscreen and vsync already hold the
		// saved values when the controls are filled below.
		LoadSettings();
		
		resolutions= Screen.resolutions;
		int i= 0;
		for(; i<resolutions.Length; ++i)
		{
			// Only width and height are compared, so a mode that differs only in refresh rate
			// still matches.
			if(ResolutionsAreEqual(Screen.width, Screen.height, resolutions[i]))
			{
				resolutionIndex= i;
				break;
			}
		}
		
		// i reaches Length only when no match was found. The code then falls back to the first
		// entry, which does nothing if the list is empty.
		if(i==resolutions.Length)
		{
			resolutionIndex= 0;
		}
		
		if(markTilesToggle!=null)
		{
			markTilesToggle.value= markTiles;
		}
		
		if(fullScreenToggle!=null)
		{
			fullScreenToggle.value= Screen.fullScreen;
		}
		
		if(vSyncToggle!=null)
		{
			vSyncToggle.value= QualitySettings.vSyncCount!=0;
		}
		
		// Enum.Parse throws unless Localization.language exactly matches a Languages member name,
		// including the accented "Français".
		language= (Languages)Enum.Parse(typeof(Languages), Localization.language);
		if(languageSelector!=null)
		{
			languageSelector.selectedListeners+= OnLanguageChanged;
			
			languageSelector.numberOfOptions= Localization.knownLanguages.Length;
			languageSelector.currentIndex= (int)language;
		}
		
		if(resolutionSelector!=null)
		{
			resolutionSelector.selectedListeners+= OnResolutionChanged;
			resolutionSelector.numberOfOptions= resolutions.Length;
			resolutionSelector.currentIndex= resolutionIndex;
		}
		
		numberOfQualityLevels= QualitySettings.names.Length;
		if(qualitySelector!=null)
		{
			qualitySelector.selectedListeners+= OnQualityChanged;
			qualitySelector.numberOfOptions= numberOfQualityLevels;
			qualitySelector.currentIndex= QualitySettings.GetQualityLevel();
		}
		
		if(qualityLabelLocalizator!=null)
		{
			// The quality level's own name is used as the localization key. Disabling and
			// re-enabling the component makes it re-apply the new key when it is enabled again.
			qualityLabelLocalizator.key= QualitySettings.names[QualitySettings.GetQualityLevel()];
			qualityLabelLocalizator.enabled= false;
			qualityLabelLocalizator.enabled= true;
		}
		
		if(soundSlider!=null)
		{
			// Maps the stored volume to a 0–1 fraction. With the defaults, 0 gives (0 + 80) / 100
			// = 0.8.
			soundSlider.value= (soundVolume-minSound)/(maxSound-minSound);
		}
		
		if(musicSlider!=null)
		{
			musicSlider.value= (musicVolume-minMusic)/(maxMusic-minMusic);
		}
	}
	
	void OnDisable()
	{
		if(languageSelector!=null)
		{
			languageSelector.selectedListeners-= OnLanguageChanged;
		}
		
		if(resolutionSelector!=null)
		{
			resolutionSelector.selectedListeners-= OnResolutionChanged;
		}
		
		if(qualitySelector!=null)
		{
			qualitySelector.selectedListeners-= OnQualityChanged;
		}
		
		SaveSettings();
	}

	protected void OnLanguageChanged(UIOptionsSelector selector, int optionSelected)
	{
		// Wraps by the language count. For example, 7 % 5 = 2, which is Français. The enum name is
		// then written back to Localization, so member names must match its language names.
		language= (Languages)Enum.ToObject(typeof(Languages), optionSelected%(int)Languages.Last);
		Localization.language= language.ToString();
	}

	public void OnMarkTilesChanged()
	{
		if(markTilesToggle!=null)
		{
			markTiles= markTilesToggle.value;
		}
	}
	
	protected void OnResolutionChanged(UIOptionsSelector selector, int optionSelected)
	{
		resolutionIndex= optionSelected;
		// A UIToTexture in the scene, if there is one, is asked to refresh its texture after the
		// resolution changes.
		UIToTexture toTexture= FindObjectOfType<UIToTexture>();
		if(toTexture!=null)
		{
			toTexture.UpdateTexture();
		}
	}
	
	protected void OnQualityChanged(UIOptionsSelector selector, int optionSelected)
	{
		// Only indices at or above the level count are wrapped. For example, 5 with 4 levels gives
		// 1. Passing false skips the expensive quality changes.
		if(optionSelected>=numberOfQualityLevels)
		{
			optionSelected%= numberOfQualityLevels;
		}
		QualitySettings.SetQualityLevel(optionSelected, false);
		
		if(qualityLabelLocalizator!=null)
		{
			qualityLabelLocalizator.key= QualitySettings.names[optionSelected];
			qualityLabelLocalizator.enabled= false;
			qualityLabelLocalizator.enabled= true;
		}
	}
	
	public void OnVSyncChanged()
	{
		if(vSyncToggle!=null)
		{
			// Sets 1 to sync every vertical blank and 0 to turn vsync off.
			QualitySettings.vSyncCount= vSyncToggle.value? 1 : 0;
		}
	}
	
	public void OnFullscreenChanged()
	{
		if(fullScreenToggle!=null)
		{
			Screen.fullScreen= fullScreenToggle.value;
		}
	}
	
	/// <summary>
	/// Value goes from 0 to 1, and get interpolated with min and max sounds.
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdateSoundVolume(float value)
	{
		if(audioMixer==null) {
			return;
		}
		
		// Mathf.Lerp clamps value to 0–1. With the default range, 0.5 gives -30.
		audioMixer.SetFloat( soundParameterName, Mathf.Lerp(minSound,maxSound,value) );
	}
	
	/// <summary>
	/// Update the volume of the music track.
	/// Value goes from 0 to 1, and get interpolated with min and max sounds.
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdateMusicVolume(float value)
	{
		if(audioMixer==null) {
			return;
		}
		
		audioMixer.SetFloat( musicParameterName, Mathf.Lerp(minMusic,maxMusic,value) );
	}
	
	public void SaveSettings()
	{
		SaveSettings(audioMixer, soundParameterName, musicParameterName);
	}

	public void LoadSettings()
	{
		LoadSettings(audioMixer, soundParameterName, musicParameterName);
		if(audioMixer!=null)
		{
			// Reads the stored values back so that OnEnable can place the sliders. Without a
			// mixer, the fields keep their previous values.
			soundVolume= PlayerPrefs.GetFloat(OPTIONS_SOUND_VOL, 0f);
			musicVolume= PlayerPrefs.GetFloat(OPTIONS_MUSIC_VOL, 0f);
		}
	}
	
	public void SaveSettings(AudioMixer mixer, string soundParameter, string musicParameter)
	{
		if(mixer!=null)
		{
			float vol= 0;
			mixer.GetFloat(soundParameter, out vol);
			PlayerPrefs.SetFloat(OPTIONS_SOUND_VOL, vol);
			
			mixer.GetFloat(musicParameter, out vol);
			PlayerPrefs.SetFloat(OPTIONS_MUSIC_VOL, vol);
		}

		// Booleans are stored as 1 or 0.
		PlayerPrefs.SetInt(OPTIONS_MARKTILES, markTiles? 1 : 0);
		
		PlayerPrefs.SetInt(OPTIONS_FULLSCREEN, Screen.fullScreen? 1:0);
		PlayerPrefs.SetInt(OPTIONS_VSYNC, QualitySettings.vSyncCount>0? 1: 0);
		
		PlayerPrefs.SetInt(OPTIONS_QUALITY, QualitySettings.GetQualityLevel());
		// Stores the actual screen size rather than currentResolution, so the saved size is
		// whatever the screen reports at the moment of saving.
		PlayerPrefs.SetInt(OPTIONS_SCREEN_H, Screen.width);
		PlayerPrefs.SetInt(OPTIONS_SCREEN_V, Screen.height);
		
		PlayerPrefs.Save();
	}
	
	public void LoadSettings(AudioMixer mixer, string soundParameter, string musicParameter)
	{
		if(mixer!=null)
		{
			mixer.SetFloat(soundParameter, PlayerPrefs.GetFloat(OPTIONS_SOUND_VOL, 0));
			mixer.SetFloat(musicParameter, PlayerPrefs.GetFloat(OPTIONS_MUSIC_VOL, 0));
		}

		// Defaults to 1, which means tiles are marked when nothing has been saved yet.
		markTiles= PlayerPrefs.GetInt(OPTIONS_MARKTILES, 1)==1;
		
		Screen.fullScreen= PlayerPrefs.GetInt(OPTIONS_FULLSCREEN, 1)==1;
		// The stored 0 or 1 is written directly as vSyncCount. It defaults to on.
		QualitySettings.vSyncCount= PlayerPrefs.GetInt(OPTIONS_VSYNC, 1);
		
		// Uses quality level 8 when nothing has been saved. Passing true applies the expensive
		// changes.
		int quality= PlayerPrefs.GetInt(OPTIONS_QUALITY, 8);
		
		QualitySettings.SetQualityLevel(quality, true);
		
		Resolution resolution= new Resolution();
		resolution.width= PlayerPrefs.GetInt(OPTIONS_SCREEN_H, 0);
		resolution.height= PlayerPrefs.GetInt(OPTIONS_SCREEN_V, 0);
		
		// A zero size means no resolution was saved, so the current one is left unchanged.
		if(resolution.width>0 && resolution.height > 0)
		{
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
		}
	}
	
	protected bool ResolutionsAreEqual(Resolution a, Resolution b)
	{
		return a.width == b.width && a.height == b.height;
	}
	
	protected bool ResolutionsAreEqual(int width, int height, Resolution b)
	{
		return width == b.width && height == b.height;
	}
	
	public static bool ShouldMarkTiles()
	{
		// Reads the saved preference rather than an instance field, so a change to markTiles that
		// has not been saved is not seen here.
		return PlayerPrefs.GetInt(OPTIONS_MARKTILES, 1)==1;
	}
}

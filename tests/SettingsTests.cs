/*
 * Tests for the settings and controls menus. Each test builds a screen from bare GameObjects,
 * wires the fields of the controller under test, and only then activates the screen. Navigation
 * then goes through `MenuTests` helpers (`Move`, `Press` on the `Sys` input) the way a player
 * would. Each test asserts on engine state (`Screen`, `QualitySettings`, audio mixer), on
 * `PlayerPrefs` and on label text. The constructor clears pause listeners and resets the host
 * before each test, because the tests share static state.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using static MenuTests;
using static UnityEngine.EngineHost;

public class SettingsTests
{
	public SettingsTests()
	{
		// Pause listeners are static and would otherwise carry over from an earlier test; resuming
		// makes sure no test starts paused.
		PauseInGame.listeners = null;
		PauseInGame.Resume();
		Reset();
	}

	/// <summary>
	/// Builds one menu row as a button at x 0 and height `y`, then adds the component under test.
	/// The falling `y` values below set the top-to-bottom order that downward moves follow.
	/// </summary>
	static T Row<T>(GameObject scr, string name, float y) where T : Component => Btn(scr, name, 0, y).AddComponent<T>();

	[Fact]
	public void SettingsMenuChangesEachSettingAndKeepsThemInPlayerPrefs()
	{
		Inputs();
		Localization.language = "Spanish";
		// A music volume stored before the screen opens; the first assertion checks that the mixer
		// picks it up on activation.
		PlayerPrefs.SetFloat("OPT_M_VOL", -40);
		GameObject scr = Go(null, "Settings");
		// Kept inactive so the controller's Awake/OnEnable setup runs only after every field below
		// is assigned.
		scr.SetActive(false);
		SettingsController set = scr.AddComponent<SettingsController>();
		set.languageSelector = Row<UIOptionsSelector>(scr, "Lang", 0);
		set.languageLabel = set.languageSelector.gameObject.AddComponent<UILabel>();
		set.resolutionSelector = Row<UIOptionsSelector>(scr, "Res", -50);
		set.qualitySelector = Row<UIOptionsSelector>(scr, "Quality", -100);
		set.qualityLabelLocalizator = set.qualitySelector.gameObject.AddComponent<UILocalize>();
		UILabel quality = set.qualitySelector.gameObject.AddComponent<UILabel>();
		set.fullScreenToggle = Row<UIToggle>(scr, "Full", -150);
		set.vSyncToggle = Row<UIToggle>(scr, "VSync", -200);
		set.markTilesToggle = Row<UIToggle>(scr, "Marks", -250);
		EventDelegate.Add(set.fullScreenToggle.onChange, set.OnFullscreenChanged);
		EventDelegate.Add(set.vSyncToggle.onChange, set.OnVSyncChanged);
		EventDelegate.Add(set.markTilesToggle.onChange, set.OnMarkTilesChanged);
		UISlider sound = set.soundSlider = Row<UISlider>(scr, "Sound", -300), music = set.musicSlider = Row<UISlider>(scr, "Music", -350);
		sound.gameObject.AddComponent<UISliderSelector>().slider = sound;
		music.gameObject.AddComponent<UISliderSelector>().slider = music;
		// Slider changes reach the controller only through these delegates, so the volume values
		// depend on this wiring.
		EventDelegate.Add(sound.onChange, () => set.UpdateSoundVolume(sound.value));
		EventDelegate.Add(music.onChange, () => set.UpdateMusicVolume(music.value));
		set.audioMixer = new AudioMixer();
		set.soundParameterName = "FX";
		set.musicParameterName = "Music";
		set.minMusic = -60;
		set.maxMusic = 0;
		Nav(scr);
		scr.SetActive(true);
		// One frame lets the controller load saved values into the mixer and labels before
		// anything is asserted.
		RunFrames(1);

		float v;
		set.audioMixer.GetFloat("Music", out v);
		Assert.Equal(-40f, v, 2);
		Assert.Equal("Fantástica", quality.text);
		// The language row is first, so a right move changes the language. The quality label is
		// expected to follow it, from the Spanish to the French text.
		Move(Sys, 1, 0);
		Assert.Equal("Français", Localization.language);
		Assert.Equal("Français", set.languageLabel.text);
		Assert.Equal("Fantastique", quality.text);
		// Down to the resolution row, then one step left; the test expects a 1600-pixel-wide mode
		// there.
		Move(Sys, 0, -1);
		Move(Sys, -1, 0);
		Assert.Equal(1600, Screen.width);
		Move(Sys, 0, -1);
		Move(Sys, -1, 0);
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal("Belle", quality.text);
		// Three down-and-confirm pairs visit the full-screen, vsync and tile-marker toggles in row
		// order, switching each one off.
		for (int i = 0; i < 3; i++)
		{
			Move(Sys, 0, -1);
			Press(Sys, Ok);
		}
		Assert.False(Screen.fullScreen);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Move(Sys, 0, -1);
		// Thirty steps left on the sound slider, then thirty right on the music slider (which
		// started at -40). The test expects both to settle at -25.
		Move(Sys, -1, 0, 30);
		Move(Sys, 0, -1);
		Move(Sys, 1, 0, 30);
		// The preferences are read only after the screen is hidden, so they reflect what the
		// controller stored by then.
		scr.SetActive(false);

		Assert.Equal(-25f, PlayerPrefs.GetFloat("OPT_FX_VOL"), 0);
		Assert.Equal(-25f, PlayerPrefs.GetFloat("OPT_M_VOL"), 0);
		// The sum is zero only if all three toggle preferences are 0.
		Assert.Equal(0, PlayerPrefs.GetInt("OPT_FULLS") + PlayerPrefs.GetInt("OPT_VSYNC") + PlayerPrefs.GetInt("OPT_MARKTILES"));
		Assert.Equal(4, PlayerPrefs.GetInt("OPT_QUALITY"));
		Assert.Equal(900, PlayerPrefs.GetInt("OPT_SCREEN_V"));
		// A marker created after tile marks were turned off is expected to start with its mesh
		// hidden.
		GameObject marker = Go(null, "Marker");
		NextTileMarker m = marker.AddComponent<NextTileMarker>();
		m.tileMarkerMesh = marker.AddComponent<MeshRenderer>();
		m.errorTileMarkerMesh = Go(marker, "Error").AddComponent<MeshRenderer>();
		RunFrames(1);
		Assert.False(m.tileMarkerMesh.enabled);
	}

	[Fact]
	public void LanguageButtonCyclesAndMixerSliderSetsItsGroup()
	{
		// Starting from German, one cycle is expected to give English. A direct `SetLanguage` call
		// bypasses the cycle.
		Localization.language = "German";
		SelectLanguage lang = new GameObject("Lang").AddComponent<SelectLanguage>();
		RunFrames(1);
		lang.CycleLanguage();
		Assert.Equal("English", Localization.language);
		lang.SetLanguage("Italian");
		Assert.Equal("Italian", Localization.language);
		ChangeMixerGroupVolume vol = lang.gameObject.AddComponent<ChangeMixerGroupVolume>();
		vol.mixer = new AudioMixer();
		vol.parameterName = "Music";
		// A slider value of 0.25 is expected to write -55 into the mixer parameter named "Music".
		vol.UpdateVolume(0.25f);
		float v;
		vol.mixer.GetFloat("Music", out v);
		Assert.Equal(-55f, v);
	}

	/// <summary>
	/// Reads the label text of one child of the grid row; child 0 is the action name and child 1
	/// (the default) the bound element.
	/// </summary>
	static string Element(GameObject grid, int row, int child = 1) => Text(grid.transform.GetChild(row), child);

	[Fact]
	public void ControlsMenuRemapsKeysSwitchesToGamepadSavesRestoresAndOpensTheMapper()
	{
		Inputs();
		// A mapping button prefab with action and element labels, used for both buttons and axes.
		GameObject mb = CreatePrefab("MapButton");
		GameObject al = Go(mb, "Action"), el = Go(mb, "Element");
		mb.AddComponent<UIButton>();
		UIMappingButton m = mb.AddComponent<UIMappingButton>();
		m.actionLabel = al.AddComponent<UILabel>();
		m.elementLabel = el.AddComponent<UILabel>();
		GameObject scr = Go(null, "Controls");
		scr.SetActive(false);
		InputsControllerForPlayer icp = scr.AddComponent<InputsControllerForPlayer>();
		icp.menuController = scr.AddComponent<UIMenuController>();
		icp.mappingButtonPrefab = icp.axisPrefab = mb;
		GameObject ps = Btn(scr, "Player", 0, 100), cs = Btn(scr, "Type", 0, 50), grid = Go(scr, "Grid");
		icp.playerSelector = ps.AddComponent<UIOptionsSelector>();
		icp.playerLabel = ps.AddComponent<UILabel>();
		icp.controllerTypeSelector = cs.AddComponent<UIOptionsSelector>();
		icp.controllerTypeLabel = cs.AddComponent<UILabel>();
		icp.buttonsGrid = grid.AddComponent<UIGrid>();
		// One button per line and a 50-unit cell height turn the grid into a single column, so
		// each down move reaches the next mapping row.
		icp.buttonsGrid.maxPerLine = 1;
		icp.buttonsGrid.cellHeight = 50;
		scr.SetActive(true);
		RunFrames(1);

		// The test expects five mapping rows, with "Jump" as the action of row 2.
		Assert.Equal(5, grid.transform.childCount);
		Assert.Equal("Jump", Element(grid, 2, 0));
		Assert.Equal("Player 1", icp.playerLabel.text);
		Assert.Equal("Keyboard", icp.controllerTypeLabel.text);
		Move(Sys, 1, 0);
		Assert.Equal("Player 2", icp.playerLabel.text);
		Move(Sys, -1, 0);
		// Four downs pass the player and controller-type rows and grid rows 0 and 1, landing on
		// row 2 ("Jump").
		for (int i = 0; i < 4; i++) Move(Sys, 0, -1);
		Press(Sys, Ok);
		// After confirming, the row is expected to show "..." while it waits for an input.
		Assert.Equal("...", Element(grid, 2));
		// Simulates the keyboard element with id 44 named "Space"; two frames let the capture
		// finish and the label refresh.
		InputHost.PressElement(ControllerType.Keyboard, 0, 44, "Space");
		RunFrames(2);
		Assert.Equal("Space", Element(grid, 2));
		scr.SetActive(false);

		// Reloading the default maps and then the user data store checks that the new binding was
		// saved; it is still expected to read "Space" when the screen reopens.
		ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
		ReInput.userDataStore.Load();
		InputHost.ConnectJoystick(0);
		scr.SetActive(true);
		RunFrames(1);
		Assert.Equal("Space", Element(grid, 2));
		// Restoring defaults is expected to leave this action unbound, shown as "-".
		icp.RestoreToDefaultsForCurrentPlayer();
		Assert.Equal("-", Element(grid, 2));
		Move(Sys, 0, -1);
		// With a joystick connected, a right move on the type row is expected to switch to the
		// gamepad and store 1 under "CTYPE_0".
		Move(Sys, 1, 0);
		Assert.Equal("Gamepad", icp.controllerTypeLabel.text);
		Assert.Equal(1, PlayerPrefs.GetInt("CTYPE_0"));
		// From the type row, three downs reach grid row 2 again.
		for (int i = 0; i < 3; i++) Move(Sys, 0, -1);
		Press(Sys, Ok);
		InputHost.PressElement(ControllerType.Joystick, 0, 3, "Button A");
		RunFrames(2);
		Assert.Equal("Button A", Element(grid, 2));

		var mapper = CreatePrefab("Mapper").AddComponent<Rewired.UI.ControlMapper.ControlMapper>();
		GameObject g = Go(null, "Adjust");
		g.SetActive(false);
		// Enabling the parent is expected to spawn an open mapper bound to the scene's
		// `InputManager`; disabling it and running a frame is expected to remove the mapper.
		g.AddComponent<AdjustControlsParentUI>().controlMapperPrefab = mapper;
		g.SetActive(true);
		mapper = Object.FindObjectOfType<Rewired.UI.ControlMapper.ControlMapper>();
		Assert.True(mapper.isOpen);
		Assert.Equal(Object.FindObjectOfType<InputManager>(), mapper.rewiredInputManager);
		g.SetActive(false);
		RunFrames(1);
		Assert.Null(Object.FindObjectOfType<Rewired.UI.ControlMapper.ControlMapper>());
	}
}

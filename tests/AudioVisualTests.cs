/*
 * Tests the audio, weather, light, camera-shake, scenery, effect and UI helper components against
 * the static engine host. Each test builds GameObjects through the small helpers, often inactive
 * until wired, and then advances EngineHost by frames or seconds. It then asserts on positions,
 * playback flags, light and render values, or callback results. Time.timeScale and the screen size
 * are global, so a test that changes time scale puts it back. LevelScene and Info build a level
 * manager whose levels share one validator, so the weather and lift tests can end a level by hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

public class AudioVisualTests
{
	public AudioVisualTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// Vector closeness is a distance check under tol, and float closeness is a range check of
	/// ±tol.
	/// </summary>
	static void Near(Vector3 a, Vector3 b, float tol = 0.01f) { Assert.True(Vector3.Distance(a, b) < tol, a + " vs " + b); }
	static void Near(float a, float b, float tol = 0.01f) { Assert.InRange(a, b - tol, b + tol); }

	/// <summary>
	/// The position is set before activation. Passing active false keeps the object's components
	/// from starting until the caller has wired them and activates it.
	/// </summary>
	static GameObject Go(string name, Vector3 pos = default(Vector3), bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.position = pos;
		g.SetActive(active);
		return g;
	}

	static T Add<T>(string name, Vector3 pos = default(Vector3)) where T : Component { return Go(name, pos).AddComponent<T>(); }

	/// <summary>
	/// The MainCamera tag is set so that components which look for the main camera by tag find this
	/// one.
	/// </summary>
	static Camera MainCamera(Vector3 pos, Vector3 euler)
	{
		GameObject g = Go("Camera", pos);
		g.tag = "MainCamera";
		g.transform.eulerAngles = euler;
		return g.AddComponent<Camera>();
	}

	internal static LevelInfo Info(float weatherProbability, float rain)
	{
		LevelInfo l = Add<LevelInfo>("LevelInfo");
		l.changeWeatherProbability = weatherProbability;
		l.rainAmount = rain;
		return l;
	}

	// A board (not built), its validator and a level manager that starts its levels at Start.
	internal static LevelManager LevelScene(params LevelInfo[] levels)
	{
		// The root stays inactive while the manager is wired; startOnInitialize makes the first
		// level begin once the root is activated. Every level gets its own LevelRequisites on its
		// own object, all pointing at the one shared validator. Levels are added in argument
		// order, so the first argument is the level that starts.
		GameObject root = Go("Level", default(Vector3), false);
		PiecesPanel panel = root.AddComponent<PiecesPanel>();
		panel.createPanelAtStart = false;
		PanelValidator validator = root.AddComponent<PanelValidator>();
		validator.piecesPanel = panel;
		LevelManager manager = root.AddComponent<LevelManager>();
		manager.startOnInitialize = true;
		foreach (LevelInfo l in levels)
		{
			l.requisites = l.gameObject.AddComponent<LevelRequisites>();
			l.requisites.panelValidator = validator;
			manager.levelInfos.Add(l);
		}
		root.SetActive(true);
		return manager;
	}

	[Fact]
	public void SceneAudioManagerPlaysPooledFxAndTogglesSources()
	{
		GameObject root = Go("AudioManager", default(Vector3), false);
		root.tag = "AudioManager";
		AudioManager manager = root.AddComponent<AudioManager>();
		AudioSource music = manager._musicSource = root.AddComponent<AudioSource>();
		music.clip = new AudioClip { length = 10f };
		root.SetActive(true);
		Assert.Same(manager, AudioManager.instance);

		AudioClip clip = new AudioClip { length = 1f };
		manager.PlayFXAtPoint(clip, new Vector3(1, 2, 3), 0.5f);
		// The FX source is found by its unique clip. After the 1 s clip plus 0.1 s its object is
		// inactive, and the grouped call then expects that same source to be active and playing
		// again, which shows the source is reused.
		AudioSource fx = Array.Find(Object.FindObjectsOfType<AudioSource>(), s => s.clip == clip);
		Assert.True(fx.isPlaying && fx.volume == 0.5f && fx.spatialBlend == 1f);
		Near(fx.transform.position, new Vector3(1, 2, 3));
		EngineHost.RunSeconds(1.1f);
		Assert.False(fx.gameObject.activeSelf);
		AudioMixerGroup group = new AudioMixerGroup();
		manager.PlayFXAtPointInGroup(clip, Vector3.zero, group);
		Assert.True(fx.gameObject.activeSelf && fx.isPlaying && fx.outputAudioMixerGroup == group);

		// With time scale 0 the FX is still expected to start, on the manager root's first child.
		// Time scale is global, so it is set back to 1 at once.
		Time.timeScale = 0f;
		AudioClip paused = new AudioClip();
		manager.PlayFXAtPoint(paused, Vector3.one);
		AudioSource fxSource = root.transform.GetChild(0).GetComponent<AudioSource>();
		Assert.True(fxSource.clip == paused && fxSource.isPlaying);
		Time.timeScale = 1f;

		ActionPlayAudioSource play = Add<ActionPlayAudioSource>("Action");
		play.audioSource = music;
		EngineHost.RunFrames(1);
		play.Act();
		Assert.True(music.isPlaying);
		play.stopInstead = true;
		play.Act();
		Assert.False(music.isPlaying);

		// The test expects a slider value of 0.5 to give −30 dB on the named mixer parameter.
		ChangeMixerGroupVolume volume = Add<ChangeMixerGroupVolume>("Volume");
		volume.mixer = new AudioMixer();
		volume.parameterName = "FxVolume";
		volume.UpdateVolume(0.5f);
		Assert.True(volume.mixer.GetFloat("FxVolume", out float db) && db == -30f);
	}

	[Fact]
	public void LoopingMusicPlaysAgainAfterItsGapUntilStopped()
	{
		GameObject root = Go("AudioManager", default(Vector3), false);
		AudioManager manager = root.AddComponent<AudioManager>();
		AudioSource music = manager._musicSource = root.AddComponent<AudioSource>();
		music.clip = new AudioClip { length = 2f };
		music.loop = true;
		manager.secondsBetweenLoops = 3f;
		root.SetActive(true);
		music.Play();

		EngineHost.RunSeconds(2.5f);
		Assert.False(music.isPlaying);
		EngineHost.RunSeconds(2.7f);
		Assert.True(music.isPlaying);
		manager.StopMusic();
		EngineHost.RunSeconds(7f);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void OnDemandAudioManagerPlaysFx()
	{
		AudioClip clip = new AudioClip();
		AudioManager.instance.PlayFXAtPoint(clip, Vector3.one);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == clip && s.isPlaying);
	}

	[Fact]
	public void WeatherRollsAtStartAndLevelEndAndRainEffectFollows()
	{
		LevelInfo first = Info(1f, 0.8f);
		LevelScene(first, Info(1f, 0.2f));
		WeatherManager weather = Add<WeatherManager>("Weather");
		ParticleSystem drops = Add<ParticleSystem>("Drops");
		Light tinted = Add<Light>("Sun"), dimmed = Add<Light>("Lamp");
		drops.emissionRate = 100f;
		dimmed.intensity = 2f;
		Gradient blue = new Gradient { colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.blue, 1f) } };
		GameObject fx = Go("Rain", default(Vector3), false);
		AudioSource audio = fx.AddComponent<AudioSource>();
		GenericWeatherEffect rain = fx.AddComponent<GenericWeatherEffect>();
		rain.changeSpeed = rain.ambientProportion = 1f;
		rain.rainClip = new AudioClip();
		rain.particleSystemValues = new[] { new GenericWeatherEffect.ParticleSystemValues { particleSystem = drops, proportion = 0.5f } };
		rain.lightsValues = new[] { new GenericWeatherEffect.LightsValues { light = tinted, colorGradient = blue } };
		rain.inverseLightsValues = new[] { new GenericWeatherEffect.InverseLightsValues { light = dimmed } };
		rain.ambientColorGradient = blue;
		fx.SetActive(true);
		Color ambient = RenderSettings.ambientLight;

		EngineHost.RunSeconds(1f);
		Assert.Equal(0.8f, weather.rainValue);
		// 40 matches 100 × proportion 0.5 × rain 0.8. After the second level, 10 matches 100 × 0.5
		// × 0.2.
		Near(drops.emissionRate, 40f);
		Near(dimmed.intensity, 1.6f);
		Near(audio.volume, 0.8f);
		// By the end of the first second the effect is expected to have disabled itself while its
		// particles, audio and colours stay applied.
		Assert.True(drops.isPlaying && drops.enableEmission && audio.isPlaying && !rain.enabled);
		Assert.Equal(blue.Evaluate(0.8f), tinted.color);
		Assert.Equal(blue.Evaluate(0.8f), RenderSettings.ambientLight);

		// Meeting the first level's requisites ends it, and the weather is expected to roll again
		// at once to the next level's 0.2.
		first.requisites.CheckRequirementsMet();
		Assert.Equal(0.2f, weather.rainValue);
		EngineHost.RunSeconds(1f);
		Near(drops.emissionRate, 10f);

		// Destroying the effect's object is expected to restore the emission rate, the light
		// colour and intensity, and the ambient light captured before the test.
		Object.Destroy(fx);
		EngineHost.RunFrames(1);
		Assert.True(drops.emissionRate == 100f && tinted.color == Color.white && dimmed.intensity == 2f);
		Assert.Equal(ambient, RenderSettings.ambientLight);
	}

	[Fact]
	public void ThunderFlashesAndShakesWhileItRainsOneLoopPerChange()
	{
		Camera cam = MainCamera(Vector3.zero, Vector3.zero);
		WeatherManager weather = Add<WeatherManager>("Weather");
		weather.rainValue = 1f;
		Light flash = Go("Flash", default(Vector3), false).AddComponent<Light>();
		flash.intensity = 0f;
		GameObject go = Go("Thunder", default(Vector3), false);
		AudioSource audio = go.AddComponent<AudioSource>();
		ThunderEffect thunder = go.AddComponent<ThunderEffect>();
		thunder.thunderLight = flash;
		thunder.cameraShake = cam.gameObject.AddComponent<Shake>();
		thunder.thunderClip = new AudioClip();
		thunder.lightningCurve = new AnimationCurve(new Keyframe(0, 1, 0, 0), new Keyframe(1, 0, 0, 0));
		thunder.duration = 0.05f;
		thunder.rainToThunderFactor = 1f;
		thunder.timeBetweenThunders = 2f;
		thunder.timeThreshold = 0f;
		go.SetActive(true);
		// Counts rising edges of the flash light, where intensity goes from 0 or below to above 0
		// between frames, over seconds × 60 frames.
		int Flashes(float seconds)
		{
			int n = 0;
			for (int i = 0; i < seconds * 60; i++)
			{
				float last = flash.intensity;
				EngineHost.RunFrames(1);
				if (flash.intensity > 0f && last <= 0f) n++;
			}
			return n;
		}

		// With rain 1, a rain-to-thunder factor of 1 and a 2 s gap, the test expects one flash in
		// 2.2 s, none during 1 s at rain 0.5, four in 9 s back at rain 1, and none at rain 0,
		// where the light must end at 0.
		Assert.Equal(1, Flashes(2.2f));
		Assert.True(flash.gameObject.activeSelf && audio.isPlaying && cam.transform.parent != null);
		weather.rainValue = 0.5f;
		Assert.Equal(0, Flashes(1f));
		weather.rainValue = 1f;
		Assert.Equal(4, Flashes(9f));
		weather.rainValue = 0f;
		Assert.Equal(0, Flashes(5f));
		Assert.Equal(0f, flash.intensity);
	}

	[Fact]
	public void LightEffectSparkAndSkyboxChangeTheirLights()
	{
		// The lamp starts at 2 so that the effect's scaling can be checked, and later its
		// restoration. The listener counts how many times the effect reports a change.
		Light lamp = Add<Light>("Lamp"), spark = Add<Light>("Spark");
		lamp.intensity = 2f;
		LightEffect effect = Add<LightEffect>("Effect");
		effect.lightsToChange = new[] { lamp };
		int reports = 0;
		effect.listeners += e => reports++;
		spark.gameObject.AddComponent<SparkLight>().lightToSpark = spark;
		SkyboxBlend blend = Add<SkyboxBlend>("Sky");
		blend.skyboxMaterial = new Material();
		blend.blend = 0.3f;
		Color ambient = RenderSettings.ambientLight;
		EngineHost.RunSeconds(0.25f);

		// Setting the intensity to 0.5 is expected to halve the lamp to 1 and the ambient light,
		// with exactly one report. The spark is expected to have left its range between 8.1 and
		// 9.9 by then.
		effect.currentIntensity = 0.5f;
		Assert.True(lamp.intensity == 1f && reports == 1 && blend.skyboxMaterial.GetFloat("_Blend") == 0.3f);
		Assert.Equal(ambient * 0.5f, RenderSettings.ambientLight);
		Assert.InRange(spark.range, 8.1f, 9.9f);
		// Destroying the effect is expected to restore the lamp to 2 and the ambient light to its
		// captured value.
		Object.Destroy(effect.gameObject);
		EngineHost.RunFrames(1);
		Assert.Equal(2f, lamp.intensity);
		Assert.Equal(ambient, RenderSettings.ambientLight);
	}

	[Fact]
	public void ShakesMoveATemporaryParentAndPutItBack()
	{
		Vector3 rest = new Vector3(0, 5, -10);
		Transform cam = MainCamera(rest, Vector3.zero).transform;
		Shake shake = cam.gameObject.AddComponent<Shake>();
		EngineHost.RunFrames(2);
		Assert.Null(cam.parent);
		// The static shake gives the camera a temporary parent and moves it away from rest. After
		// 2.1 s the camera is back at rest, unparented, and that parent object is destroyed, which
		// is why temp compares equal to null.
		Shake.StartCameraShake(1f);
		EngineHost.RunFrames(1);
		Transform temp = cam.parent;
		Assert.True(temp != null && cam.position != rest);
		EngineHost.RunSeconds(2.1f);
		Near(cam.position, rest);
		Assert.True(cam.parent == null && temp == null);

		// Incrementing the shake keeps it going past 1 s. StopShake puts the camera back at rest
		// at once, while the temporary parent is only gone two frames later.
		shake.StartShake(0.2f);
		shake.IncrementShake();
		EngineHost.RunSeconds(1f);
		Assert.NotNull(cam.parent);
		shake.StopShake();
		Near(cam.position, rest);
		EngineHost.RunFrames(2);
		Assert.Null(cam.parent);

		shake.DirectionalShake(new Vector3(1, 0, 0));
		EngineHost.RunFrames(1);
		Assert.True(cam.position.x > 0.9f);
		EngineHost.RunSeconds(6f);
		Near(cam.position, rest);
		// With followParent set, the camera's own parent rig is expected to stay as its parent
		// through a directional shake.
		Transform rig = Go("Rig", rest).transform;
		cam.parent = rig;
		shake.followParent = true;
		shake.DirectionalShake(new Vector3(1, 0, 0));
		EngineHost.RunSeconds(6f);
		Near(cam.position, rest);
		Assert.Same(rig, cam.parent);
		// Adding a ShakeCamera is expected to move the camera off rest within one frame.
		Add<ShakeCamera>("Quake");
		EngineHost.RunFrames(1);
		Assert.NotEqual(rest, cam.position);
	}

	[Fact]
	public void LiftRaisesItsPartsAtLevelEndWithShakeSoundAndDust()
	{
		// The part starts at the lift's initialHeight of −1. Ending the first level starts the
		// rise together with a camera shake, shown by the temporary parent, the rumble sound and
		// the dust. The part reaches 0 within 1.1 s.
		Camera cam = MainCamera(new Vector3(0, 10, 0), new Vector3(90, 0, 0));
		cam.gameObject.AddComponent<Shake>();
		GameObject part = Go("Part");
		LiftWithShake lift = Add<LiftWithShake>("Lift");
		AudioSource audio = lift.gameObject.AddComponent<AudioSource>();
		lift.dustParticles = lift.gameObject.AddComponent<ParticleSystem>();
		lift.transformsToLift = new[] { part.transform };
		lift.initialHeight = -1f;
		lift.rumbleClip = new AudioClip { length = 2f };
		LevelInfo first = Info(0f, 0f);
		LevelScene(first, Info(0f, 0f));
		EngineHost.RunFrames(3);
		Near(part.transform.position, new Vector3(0, -1, 0));

		first.requisites.CheckRequirementsMet();
		EngineHost.RunFrames(1);
		Assert.True(cam.transform.parent != null && audio.isPlaying && lift.dustParticles.isPlaying);
		EngineHost.RunSeconds(1.1f);
		Near(part.transform.position, Vector3.zero);
	}

	[Fact]
	public void PopAndScrollingScenery()
	{
		Animation anim = Add<Animation>("Popper");
		anim.clip = new AnimationClip { name = "pop" };
		PopObject pop = anim.gameObject.AddComponent<PopObject>();
		pop.transformPlaceholder = Go("Holder").transform;
		GameObject coin = Go("Coin", new Vector3(3, 0, 0));
		// Pop moves the popper onto the coin and holds the coin, inactive, under the placeholder.
		// After the 0.5 s delay the coin is active again and the pop animation is playing.
		pop.Pop(coin, 0.5f);
		Near(pop.transform.position, new Vector3(3, 0, 0));
		Assert.True(coin.transform.parent == pop.transformPlaceholder && !coin.activeSelf);
		EngineHost.RunSeconds(0.6f);
		Assert.True(coin.activeSelf && anim.isPlaying);

		// The scroller root stays inactive until its groups are set. A zero increment keeps the
		// speed constant, so after 1 s the factor-1 group is at −2 and the factor-0.5 group at −1.
		GameObject root = Go("Scroller", default(Vector3), false);
		GameObject near = Go("Near"), far = Go("Far"), tree = Go("Tree");
		tree.transform.parent = near.transform;
		MoveWithIncrement move = root.AddComponent<MoveWithIncrement>();
		move.speedIncrementPerSecond = 0f;
		move.groups = new[]
		{
			new MoveWithIncrement.MovementGroup { parent = near, speedFactor = 1f },
			new MoveWithIncrement.MovementGroup { parent = far, speedFactor = 0.5f }
		};
		root.SetActive(true);
		EngineHost.RunSeconds(1f);
		Near(near.transform.position, new Vector3(-2, 0, 0));
		Near(far.transform.position, new Vector3(-1, 0, 0));
		// StopMoves freezes the groups. ResumeMoves carries on to −4, and RestoreMoves then
		// returns the group parent to its start while the child tree keeps the world position it
		// scrolled to.
		MoveWithIncrement.StopMoves();
		EngineHost.RunSeconds(1f);
		Near(near.transform.position, new Vector3(-2, 0, 0));
		MoveWithIncrement.ResumeMoves();
		EngineHost.RunSeconds(1f);
		MoveWithIncrement.RestoreMoves();
		Near(near.transform.position, Vector3.zero);
		Near(tree.transform.position, new Vector3(-4, 0, 0));
	}

	[Fact]
	public void MovingHelpersTurnScrollAndPlaceTheirObjects()
	{
		Camera cam = MainCamera(new Vector3(0, 0, -10), new Vector3(0, 30, 0));
		Renderer water = Add<MeshRenderer>("Water");
		AnimatedUV uv = water.gameObject.AddComponent<AnimatedUV>();
		uv.direction = new Vector2(1, 0);
		uv.speed = 0.5f;
		Transform bird = Add<CircularMovement>("Bird").transform;
		Add<RotateContinuosly>("Mill").speed = 90f;
		Transform tilted = Add<TiltConstant>("Tilted").transform, sign = Add<UILookAtCamera>("Sign").transform;
		EngineHost.RunFrames(1);
		float t = Time.timeSinceLevelLoad;
		// After one frame the bird is expected at (sin t, cos t, cos t) × deltaTime, with t =
		// timeSinceLevelLoad.
		Near(bird.position, new Vector3(Mathf.Sin(t), Mathf.Cos(t), Mathf.Cos(t)) * Time.deltaTime);
		EngineHost.RunSeconds(1f);
		// The water offset is expected to grow at 0.5 per second along x, and the mill to turn 90°
		// per second. The tilt is expected to be −15° (345), and the sign to face along the
		// camera's forward.
		Near((Vector3)water.material.mainTextureOffset, new Vector3(0.5f * Time.time, 0, 0));
		Near(Object.FindObjectOfType<RotateContinuosly>().transform.eulerAngles.y, 90f * Time.time, 0.1f);
		Near(tilted.eulerAngles.x, 345f);
		Near(sign.forward, cam.transform.forward);

		// The roof mesh's highest vertex is at y = 2, so with an extra 0.5 the label is expected
		// at 2.5. The label stays inactive until its components are set.
		MeshFilter roof = Add<MeshFilter>("Roof");
		roof.sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 2, 0), new Vector3(1, 0, 0) } };
		roof.gameObject.AddComponent<MeshRenderer>();
		GameObject label = Go("Label", default(Vector3), false);
		label.transform.parent = roof.transform;
		UIShowOnTop top = label.AddComponent<UIShowOnTop>();
		top.additionalOffset = 0.5f;
		Camera flat = Add<Camera>("UICamera", new Vector3(100, 0, -10));
		flat.orthographic = true;
		label.AddComponent<UIRenderOnOrtographicCamera>().camera2DWorld = flat;
		label.SetActive(true);
		top.Reposition();
		Near(label.transform.position.y, 2.5f);
		EngineHost.RunFrames(1);
		// Toggling the label is expected to place it on the orthographic camera where its
		// normalized viewport point matches the point at which the main camera sees (0, 2.5, 0).
		label.SetActive(false);
		label.SetActive(true);
		EngineHost.RunFrames(1);
		Near(flat.WorldToNormalizedViewportPoint(label.transform.position), cam.WorldToNormalizedViewportPoint(new Vector3(0, 2.5f, 0)));
	}

	[Fact]
	public void PaintAndCameraHelpersSetTheirValues()
	{
		GameObject forest = Go("Forest", default(Vector3), false);
		MeshFilter tree = Add<MeshFilter>("Tree");
		tree.transform.parent = forest.transform;
		// The forest stays inactive until its colours are set. The tree is expected to get its own
		// mesh copy with three vertex colours, green between 100 and 200, while the shared mesh
		// keeps no colours.
		Mesh shared = tree.sharedMesh = new Mesh { vertices = new Vector3[3] };
		tree.gameObject.AddComponent<ModifyVertexColor>();
		forest.AddComponent<PaintForest>().colors = new[] { new Color32(0, 100, 0, 255), new Color32(0, 200, 0, 255) };
		forest.SetActive(true);
		Assert.Equal(3, tree.mesh.colors32.Length);
		Assert.InRange(tree.mesh.colors32[2].g, (byte)100, (byte)200);
		Assert.Empty(shared.colors32);

		Camera cam = MainCamera(new Vector3(0, 0, -10), Vector3.zero);
		cam.targetTexture = new RenderTexture(16, 16, 0);
		cam.gameObject.AddComponent<EnableCameraDepthInForward>();
		cam.gameObject.AddComponent<TargetTextureUpdater>();
		cam.gameObject.AddComponent<UIToTextureCamera>();
		// Adding the updater is expected to resize the 16×16 target texture at once to a width of
		// 1920. After SetResolution it is expected to follow the screen to 1280×720.
		Assert.Equal(1920, cam.targetTexture.width);
		UISlider slider = Add<UISlider>("Slider");
		slider.gameObject.AddComponent<ChangeTimeScaleOnSlide>();
		SkinnedMeshRenderer skin = Add<SkinnedMeshRenderer>("Portrait");
		skin.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right } };
		skin.gameObject.AddComponent<UIToTexture>().shouldUpdate = true;
		VisibilityNotifier seen = Add<VisibilityNotifier>("Seen");
		List<bool> visible = new List<bool>();
		seen.listeners += (g, v) => visible.Add(v);
		EngineHost.RunFrames(1);
		Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
		// The portrait's first vertex is expected to map to the centre (0.5, 0.5) of uv2, and the
		// _UVOffset x is expected to be the second vertex's u minus 0.5.
		Near((Vector3)skin.sharedMesh.uv2[0], new Vector3(0.5f, 0.5f, 0));
		Screen.SetResolution(1280, 720, false);
		skin.transform.position = Vector3.right;
		EngineHost.RunFrames(1);
		Assert.True(cam.targetTexture.width == 1280 && cam.targetTexture.height == 720);
		Near(skin.material.GetVector("_UVOffset").x, skin.sharedMesh.uv2[1].x - 0.5f);

		// Half the slider is expected to give a time scale of 5. Time scale is global and is reset
		// right after.
		slider.value = 0.5f;
		Assert.Equal(5f, Time.timeScale);
		Time.timeScale = 1f;
		// A will-render message followed by two render messages is expected to report visible once
		// and then not visible once, with no second report.
		seen.SendMessage("OnWillRenderObject");
		seen.SendMessage("OnRenderObject");
		seen.SendMessage("OnRenderObject");
		Assert.Equal(new[] { true, false }, visible);
	}

	[Fact]
	public void SlashAndBloodPlayAndCallBackAfterTheirDuration()
	{
		// The slash is expected to face along the given direction and end 2 units past the target
		// at x = 5, which gives 7. Its alpha tween reaches 0 at 0.5 s.
		GameObject target = Go("Target", new Vector3(5, 0, 0));
		GameObject slashGo = Go("Slash", default(Vector3), false);
		UIWidget widget = slashGo.AddComponent<UIWidget>();
		SlashEffect slash = slashGo.AddComponent<SlashEffect>();
		slash.alphaTween = slashGo.AddComponent<TweenAlpha>();
		slash.alphaTween.to = 0f;
		slash.alphaTween.duration = 0.5f;
		slash.positionTween = slashGo.AddComponent<TweenPosition>();
		slash.positionTween.duration = 0.4f;
		SlashEffect slashEnded = null;
		slash.SlashOverObject(target, Vector3.right, s => slashEnded = s);
		Near(slashGo.transform.forward, Vector3.right);

		BloodStreak blood = Add<BloodStreak>("Blood");
		blood.gameObject.SetActive(false);
		ParticleSystem ps = blood.bloodParticleSystem = blood.gameObject.AddComponent<ParticleSystem>();
		ps.loop = false;
		ps.duration = 0.5f;
		BloodStreak bloodEnded = null;
		// The blood is expected to start red at the target, facing left. Both callbacks are still
		// pending at 0.45 s and both have run with their own instance by 0.55 s.
		blood.StreakOverObject(target, Vector3.left, b => bloodEnded = b);
		Assert.True(blood.gameObject.activeSelf && ps.isPlaying && ps.startColor == Color.red);
		Near(blood.transform.position, target.transform.position);
		Near(blood.transform.forward, Vector3.left);

		EngineHost.RunSeconds(0.45f);
		Assert.True(slashEnded == null && bloodEnded == null);
		EngineHost.RunSeconds(0.1f);
		Assert.True(slashEnded == slash && bloodEnded == blood && widget.alpha == 0f);
		Near(slashGo.transform.position, new Vector3(7, 0, 0));
	}

	[Fact]
	public void ExplosionsComeFromThePoolAndASeriesReturnsToIt()
	{
		GenericExplosion source = Add<GenericExplosion>("Explosion");
		source.clip = new AudioClip { length = 5f };
		// Explode is expected to produce a separate explosion at the point and play the source's
		// clip. DestroyExplosion then deactivates it instead of leaving it in the scene.
		source.Explode(new Vector3(1, 0, 0));
		GenericExplosion made = Array.Find(Object.FindObjectsOfType<GenericExplosion>(), e => e != source);
		Near(made.transform.position, new Vector3(1, 0, 0));
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == source.clip && s.isPlaying);
		made.DestroyExplosion();
		Assert.False(made.gameObject.activeSelf);

		GenericExplosion caller = Add<GenericExplosion>("Boss");
		// Explosions every 0.7 s over 3 s, starting at 0, give 5 (0, 0.7, 1.4, 2.1 and 2.8 s).
		// Each is expected on the y = 0 plane within 2 units of the centre.
		caller.ExplodeContinuously(Vector3.zero, new Vector3(2, 0, 2), 3f, 0.7f);
		EngineHost.RunSeconds(3.1f);
		GenericExplosion[] live = Array.FindAll(Object.FindObjectsOfType<GenericExplosion>(), e => e != source && e != caller);
		Assert.Equal(5, live.Length);
		Assert.All(live, e => Assert.True(e.transform.position.y == 0f && e.transform.position.magnitude <= 2f));
		caller.DestroyExplosion();
		Assert.False(caller.gameObject.activeSelf);
	}

	[Fact]
	public void BlackBarsHideAndShowAndCameraMovesToPoint()
	{
		GameObject bars = Go("Bars", default(Vector3), false);
		// Each bar starts at its shown position, which becomes its to value. Its from value is the
		// hidden offset, and a tween factor of 1 with the tween disabled leaves it resting at the
		// shown end.
		TweenPosition Bar(float hidden, float shown)
		{
			TweenPosition tp = Add<TweenPosition>("Bar", new Vector3(0, shown, 0));
			tp.transform.parent = bars.transform;
			tp.from = new Vector3(0, hidden, 0);
			tp.to = tp.value;
			tp.duration = tp.tweenFactor = 1f;
			tp.enabled = false;
			return tp;
		}
		UIBlackBars black = bars.AddComponent<UIBlackBars>();
		black.tweenBottomBar = Bar(-600, -500);
		black.tweenTopBar = Bar(600, 500);
		ActionActivateGameObject onHide = Add<ActionActivateGameObject>("OnHide");
		black.actionToPlayOnHide = onHide;
		onHide.objectToActivate = Go("Shown", default(Vector3), false);
		bars.SetActive(true);
		EngineHost.RunFrames(1);

		// Hiding is expected, within its 1 s tweens, to send the bars to their hidden ends,
		// deactivate the bar root and run the on-hide action. Showing is expected to bring the
		// root back with both bars at their shown ends.
		UIBlackBars.HideBars();
		EngineHost.RunSeconds(1.1f);
		Assert.False(bars.activeSelf);
		Assert.True(onHide.objectToActivate.activeSelf);
		Near(black.tweenTopBar.value, new Vector3(0, 600, 0));
		UIBlackBars.ShowBars();
		EngineHost.RunSeconds(1.1f);
		Assert.True(bars.activeSelf);
		Near(black.tweenBottomBar.value, new Vector3(0, -500, 0));
		Near(black.tweenTopBar.value, new Vector3(0, 500, 0));

		Camera cam = MainCamera(new Vector3(0, 10, 0), new Vector3(90, 0, 0));
		// Layer 0 is named Default and the board's collider uses that layer. The spring starts
		// disabled, and moveCamera is expected to carry the camera to about 9.5 above the target
		// point at x = 3.
		EngineHost.SetLayer(0, "Default");
		Add<BoxCollider>("Board");
		UIMoveCameraToPoint mover = Add<UIMoveCameraToPoint>("Mover");
		mover.springPosition = cam.gameObject.AddComponent<SpringPosition>();
		mover.springPosition.worldSpace = true;
		mover.springPosition.enabled = false;
		mover.target = Go("Point", new Vector3(3, 0, 0));
		mover.moveCamera();
		EngineHost.RunSeconds(2f);
		Near(cam.transform.position, new Vector3(3, 9.5f, 0));
	}
}

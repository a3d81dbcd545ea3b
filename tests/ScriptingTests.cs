using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScriptingTests
{
	public ScriptingTests()
	{
		EngineHost.Reset();
	}

	static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	static T Count<T>(string name, int[] runs, int i, GameObject parent = null) where T : ActionTriggerer
	{
		T t = Make<T>(name, parent);
		t.actionEvents.AddListener(() => runs[i]++);
		return t;
	}

	[Fact]
	public void TriggererRunsItsActionsThenItsEvent()
	{
		ActionTriggerer t = Make<ActionTriggerer>("Triggerer");
		GameObject go = t.gameObject;
		go.transform.position = new Vector3(1, 2, 3);
		GameObject hidden = new GameObject("Hidden"), doomed = new GameObject("Doomed"), child = new GameObject("Child");
		hidden.SetActive(false);
		child.transform.parent = hidden.transform;
		ActionTriggerer script = Make<ActionTriggerer>("Script");
		UIStack stack = Make<UIStack>("Stack");
		GameObject spawn = EngineHost.CreatePrefab("Spawn");
		spawn.tag = "Respawn";
		ActionActivateGameObject activate = go.AddComponent<ActionActivateGameObject>();
		activate.objectToActivate = hidden;
		ActionEnableScript enable = go.AddComponent<ActionEnableScript>();
		enable.script = script;
		enable.disableInstead = true;
		CombinedActions combined = go.AddComponent<CombinedActions>();
		combined.actions = new IAction[] { activate, enable };
		ActionDestroyObject destroy = go.AddComponent<ActionDestroyObject>();
		destroy.objectToDestroy = doomed;
		ActionUnparentObject unparent = go.AddComponent<ActionUnparentObject>();
		unparent.objectToUnparent = child;
		ActionInstantiate instantiate = go.AddComponent<ActionInstantiate>();
		instantiate.prefab = spawn;
		ActionCallMethod call = go.AddComponent<ActionCallMethod>();
		call.eventReceiver = stack.gameObject;
		call.message = "PushUI";
		call.objectParameter = EngineHost.CreatePrefab("Screen");
		ConditionClickOnObject click = Make<ConditionClickOnObject>("Clickable");
		ActionCallMethod callOwn = click.gameObject.AddComponent<ActionCallMethod>();
		callOwn.message = "OnClick";
		t.actions = new IAction[] { combined, destroy, unparent, instantiate, call, callOwn };
		bool afterActions = false;
		t.actionEvents.AddListener(() => afterActions = hidden.activeSelf && stack.currentUI != null && click.Test());
		t.Act();
		EngineHost.RunFrames(1);
		Assert.True(afterActions);
		Assert.False(click.Test());
		Assert.False(script.enabled);
		Assert.True(doomed == null);
		Assert.Null(child.transform.parent);
		Assert.Equal(new Vector3(1, 2, 3), GameObject.FindGameObjectWithTag("Respawn").transform.position);
	}

	[Fact]
	public void DelayActionWaitsFramesEndOfFrameSecondsOrFixedStep()
	{
		int[] runs = new int[4];
		ActionDelayAction[] delays = new ActionDelayAction[4];
		for (int i = 0; i < 4; i++)
		{
			ActionTriggerer counter = Count<ActionTriggerer>("Counter", runs, i);
			delays[i] = counter.gameObject.AddComponent<ActionDelayAction>();
			delays[i].typeDelay = (TypeDelay)i;
			delays[i].actions = new IAction[] { counter };
		}
		delays[0].frames = 3;
		delays[2].seconds = 0.5f;
		delays[1].cancelOnAct = false;
		EngineHost.RunFrames(1);
		foreach (ActionDelayAction d in delays)
		{
			d.Act();
			d.Act();
		}
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { 0, 2, 0, 1 }, runs);
		EngineHost.RunFrames(2);
		Assert.Equal(1, runs[0]);
		EngineHost.RunSeconds(0.45f);
		Assert.Equal(new[] { 1, 2, 1, 1 }, runs);
	}

	[Fact]
	public void MediaActionsPlayThenStop()
	{
		GameObject audioManager = new GameObject("AudioManager");
		audioManager.tag = "AudioManager";
		audioManager.AddComponent<AudioManager>();
		ActionTriggerer t = Make<ActionTriggerer>("Triggerer");
		GameObject go = t.gameObject;
		Animation animation = Make<Animation>("Model", go);
		AnimationClip clip = new AnimationClip { name = "Wave" };
		animation.AddClip(clip, "Wave");
		ActionPlayAnimationClip playClip = go.AddComponent<ActionPlayAnimationClip>();
		playClip.clip = clip;
		ActionPlayAudioSource playAudio = go.AddComponent<ActionPlayAudioSource>();
		playAudio.audioSource = go.AddComponent<AudioSource>();
		playAudio.audioSource.clip = new AudioClip();
		playAudio.audioSource.loop = true;
		ActionPlayParticleSystem particles = go.AddComponent<ActionPlayParticleSystem>();
		particles.particleSystemToPlay = go.AddComponent<ParticleSystem>();
		UIWidget widget = go.AddComponent<UIWidget>();
		ActionPlayTweener tween = go.AddComponent<ActionPlayTweener>();
		tween.tweener = go.AddComponent<TweenAlpha>();
		tween.tweener.enabled = false;
		((TweenAlpha)tween.tweener).from = 0f;
		Animator animator = Make<Animator>("Rig", go);
		ActionTriggerAnimatorController trigger = go.AddComponent<ActionTriggerAnimatorController>();
		trigger.hashedName = Animator.StringToHash("TR_Go");
		t.actions = new IAction[] { playClip, playAudio, particles, tween, trigger };
		EngineHost.RunFrames(1);
		t.Act();
		Assert.True(animation.isPlaying && playAudio.audioSource.isPlaying && particles.particleSystemToPlay.isPlaying);
		Assert.True(animator.GetBool(trigger.hashedName));
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(1f, widget.alpha);
		Assert.False(animation.isPlaying);
		playAudio.stopInstead = particles.stopInstead = tween.playReverse = true;
		t.Act();
		EngineHost.RunSeconds(1.1f);
		Assert.False(playAudio.audioSource.isPlaying || particles.particleSystemToPlay.isPlaying);
		Assert.Equal(0f, widget.alpha);
	}

	[Fact]
	public void TriggerersActOnEnableDisableTriggerAndCondition()
	{
		int[] runs = new int[4];
		GameObject root = new GameObject("Root");
		root.SetActive(false);
		Count<ActionTriggererOnEnable>("OnEnable", runs, 0, root);
		Count<ActionTriggererOnEnable>("OnDisable", runs, 1, root).playOnDisable = true;
		Count<ActionTriggererOnTriggerEnter>("OnTrigger", runs, 2, root).gameObject.AddComponent<SphereCollider>().isTrigger = true;
		ActionTriggererOnCondition onCondition = Count<ActionTriggererOnCondition>("OnCondition", runs, 3, root);
		ConditionTriggerable condition = root.AddComponent<ConditionTriggerable>();
		onCondition.condition = condition;
		root.SetActive(true);
		GameObject ball = new GameObject("Ball");
		ball.AddComponent<SphereCollider>();
		ball.transform.position = new Vector3(5, 0, 0);
		EngineHost.RunFrames(2);
		Assert.Equal(new[] { 1, 0, 0, 0 }, runs);
		ball.transform.position = new Vector3(0.5f, 0, 0);
		condition.Trigger();
		EngineHost.RunFrames(2);
		Assert.Equal(new[] { 1, 0, 1, 1 }, runs);
		onCondition.enabled = false;
		condition.Trigger();
		EngineHost.RunFrames(2);
		root.SetActive(false);
		Assert.Equal(new[] { 1, 1, 1, 1 }, runs);
	}

	[Fact]
	public void LevelEndTriggerersActOnceOnTheirLevelOrOnVictory()
	{
		int[] runs = new int[3];
		GameObject root = new GameObject("Root");
		root.SetActive(false);
		PanelValidator validator = Make<PanelValidator>("Validator", root);
		validator.piecesPanel = Make<PiecesPanel>("Board", root);
		LevelManager level = Make<LevelManager>("Level", root);
		LevelInfo info = level.gameObject.AddComponent<LevelInfo>();
		info.requisites = level.gameObject.AddComponent<LevelRequisites>();
		info.requisites.panelValidator = validator;
		level.levelInfos.Add(info);
		ActionTriggererOnLevelEnd onLevel = Count<ActionTriggererOnLevelEnd>("OnLevel", runs, 0, root);
		onLevel.targetLevel = 1;
		ActionTriggererOnLevelEnd onVictory = Count<ActionTriggererOnLevelEnd>("OnVictory", runs, 1, root);
		ActionTriggererOnLevelEnd finalized = Count<ActionTriggererOnLevelEnd>("Finalized", runs, 2, root);
		onVictory.useLevel = finalized.useLevel = false;
		root.SetActive(true);
		EngineHost.RunFrames(1);
		onLevel.InitializeAction();
		onVictory.InitializeAction();
		finalized.FinalizeAction();
		level.StartLevel();
		level.EndLevel(false);
		info.requisites.CheckRequirementsMet();
		Assert.Equal(new[] { 1, 1, 0 }, runs);
	}
}

/*
 * Covers the scripting components. These include triggerers that run a list of IAction and then
 * raise actionEvents, delay, media and menu actions, triggerers driven by enable, physics
 * triggers, conditions, level end and long presses, and condition combinators. Make creates a
 * named object, optionally parented, holding one component. Count also hooks a triggerer's
 * actionEvents to increment runs[i], so a test reads how often each triggerer fired from one
 * shared int array. Many tests wire their components under an inactive root and activate it
 * afterwards. Several tests call InitializeAction, InitializeCondition or FinalizeAction directly
 * to start or end a component's tracking.
 */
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
		var t = Make<T>(name, parent);
		// The lambda captures the array, so each run is visible to the test through runs[i].
		t.actionEvents.AddListener(() => runs[i]++);
		return t;
	}

	[Fact]
	public void TriggererRunsItsActionsThenItsEvent()
	{
		var t = Make<ActionTriggerer>("Triggerer");
		GameObject go = t.gameObject;
		go.transform.position = new Vector3(1, 2, 3);
		// Child sits under an inactive parent; the actions below activate that parent and then
		// detach the child from it.
		GameObject hidden = new GameObject("Hidden"), doomed = new GameObject("Doomed"), child = new GameObject("Child");
		hidden.SetActive(false);
		child.transform.parent = hidden.transform;
		var script = Make<ActionTriggerer>("Script");
		var stack = Make<UIStack>("Stack");
		GameObject spawn = EngineHost.CreatePrefab("Spawn");
		spawn.tag = "Respawn";
		var activate = go.AddComponent<ActionActivateGameObject>();
		activate.objectToActivate = hidden;
		var enable = go.AddComponent<ActionEnableScript>();
		enable.script = script;
		enable.disableInstead = true;
		var combined = go.AddComponent<CombinedActions>();
		// CombinedActions runs activate and enable as one entry in the triggerer's list.
		combined.actions = new IAction[] { activate, enable };
		var destroy = go.AddComponent<ActionDestroyObject>();
		destroy.objectToDestroy = doomed;
		var unparent = go.AddComponent<ActionUnparentObject>();
		unparent.objectToUnparent = child;
		var instantiate = go.AddComponent<ActionInstantiate>();
		instantiate.prefab = spawn;
		var call = go.AddComponent<ActionCallMethod>();
		call.eventReceiver = stack.gameObject;
		call.message = "PushUI";
		// Sends PushUI to the stack with a prefab as its parameter, which the event check expects
		// to set stack.currentUI.
		call.objectParameter = EngineHost.CreatePrefab("Screen");
		var click = Make<ConditionClickOnObject>("Clickable");
		// callOwn has no eventReceiver, so OnClick goes to its own object, the clickable
		// condition.
		var callOwn = click.gameObject.AddComponent<ActionCallMethod>();
		callOwn.message = "OnClick";
		t.actions = new IAction[] { combined, destroy, unparent, instantiate, call, callOwn };
		bool afterActions = false;
		// Runs when the event fires and checks that the earlier actions already took effect.
		// click.Test() is true here but false after Act, so the click counts for only one test.
		t.actionEvents.AddListener(() => afterActions = hidden.activeSelf && stack.currentUI != null && click.Test());
		t.Act();
		EngineHost.RunFrames(1);
		Assert.True(afterActions);
		Assert.False(click.Test());
		Assert.False(script.enabled);
		Assert.True(doomed == null);
		Assert.Null(child.transform.parent);
		// The spawned copy carries the Respawn tag and must appear at the triggerer's position
		// (1,2,3).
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
			// Each delay wraps its own counter, so every completed delay increments runs[i].
			delays[i].actions = new IAction[] { counter };
		}
		delays[0].frames = 3;
		delays[2].seconds = 0.5f;
		// Only delay 1 keeps an earlier pending run when it is acted again, so acting twice gives
		// it two runs. The others end with one run each.
		delays[1].cancelOnAct = false;
		// Lets one frame pass so the components have started before they act.
		EngineHost.RunFrames(1);
		foreach (ActionDelayAction d in delays)
		{
			d.Act();
			d.Act();
		}
		EngineHost.RunFrames(1);
		// One frame later, index 1 has run both of its acts and index 3 once. Index 0 is still
		// waiting for 3 frames and index 2 for half a second.
		Assert.Equal(new[] { 0, 2, 0, 1 }, runs);
		EngineHost.RunFrames(2);
		Assert.Equal(1, runs[0]);
		EngineHost.RunSeconds(0.45f);
		// After 0.45 more seconds, index 2 has run once, giving 1, 2, 1, 1.
		Assert.Equal(new[] { 1, 2, 1, 1 }, runs);
	}

	[Fact]
	public void MediaActionsPlayThenStop()
	{
		GameObject audioManager = new GameObject("AudioManager");
		audioManager.tag = "AudioManager";
		audioManager.AddComponent<AudioManager>();
		var t = Make<ActionTriggerer>("Triggerer");
		GameObject go = t.gameObject;
		var animation = Make<Animation>("Model", go);
		AnimationClip clip = new AnimationClip { name = "Wave" };
		animation.AddClip(clip, "Wave");
		var playClip = go.AddComponent<ActionPlayAnimationClip>();
		playClip.clip = clip;
		var playAudio = go.AddComponent<ActionPlayAudioSource>();
		playAudio.audioSource = go.AddComponent<AudioSource>();
		playAudio.audioSource.clip = new AudioClip();
		playAudio.audioSource.loop = true;
		var particles = go.AddComponent<ActionPlayParticleSystem>();
		particles.particleSystemToPlay = go.AddComponent<ParticleSystem>();
		var widget = go.AddComponent<UIWidget>();
		var tween = go.AddComponent<ActionPlayTweener>();
		tween.tweener = go.AddComponent<TweenAlpha>();
		tween.tweener.enabled = false;
		((TweenAlpha)tween.tweener).from = 0f;
		var animator = Make<Animator>("Rig", go);
		var trigger = go.AddComponent<ActionTriggerAnimatorController>();
		// The trigger action stores only the hashed name, and the animator's parameter reads true
		// right after Act.
		trigger.hashedName = Animator.StringToHash("TR_Go");
		t.actions = new IAction[] { playClip, playAudio, particles, tween, trigger };
		EngineHost.RunFrames(1);
		t.Act();
		Assert.True(animation.isPlaying && playAudio.audioSource.isPlaying && particles.particleSystemToPlay.isPlaying);
		Assert.True(animator.GetBool(trigger.hashedName));
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(1f, widget.alpha);
		// Switches the audio, particle and tween actions to their opposite effects before acting
		// again.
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
		// playOnDisable makes this counter fire when its object is disabled rather than enabled.
		Count<ActionTriggererOnEnable>("OnDisable", runs, 1, root).playOnDisable = true;
		Count<ActionTriggererOnTriggerEnter>("OnTrigger", runs, 2, root).gameObject.AddComponent<SphereCollider>().isTrigger = true;
		var onCondition = Count<ActionTriggererOnCondition>("OnCondition", runs, 3, root);
		var condition = root.AddComponent<ConditionTriggerable>();
		onCondition.condition = condition;
		root.SetActive(true);
		GameObject ball = new GameObject("Ball");
		ball.AddComponent<SphereCollider>();
		// The ball starts at x 5, outside the trigger sphere at the origin.
		ball.transform.position = new Vector3(5, 0, 0);
		EngineHost.RunFrames(2);
		// Activating the root fires only the on-enable counter.
		Assert.Equal(new[] { 1, 0, 0, 0 }, runs);
		// Moving the ball inside the sphere fires the trigger counter, and Trigger fires the
		// condition counter.
		ball.transform.position = new Vector3(0.5f, 0, 0);
		condition.Trigger();
		EngineHost.RunFrames(2);
		Assert.Equal(new[] { 1, 0, 1, 1 }, runs);
		// With its triggerer disabled, a second Trigger adds nothing. Deactivating the root then
		// fires the on-disable counter.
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
		var validator = Make<PanelValidator>("Validator", root);
		validator.piecesPanel = Make<PiecesPanel>("Board", root);
		var level = Make<LevelManager>("Level", root);
		var info = level.gameObject.AddComponent<LevelInfo>();
		info.requisites = level.gameObject.AddComponent<LevelRequisites>();
		info.requisites.panelValidator = validator;
		level.levelInfos.Add(info);
		var onLevel = Count<ActionTriggererOnLevelEnd>("OnLevel", runs, 0, root);
		// onLevel is tied to level 1. The other two have useLevel false and do not depend on a
		// level number.
		onLevel.targetLevel = 1;
		var onVictory = Count<ActionTriggererOnLevelEnd>("OnVictory", runs, 1, root);
		var finalized = Count<ActionTriggererOnLevelEnd>("Finalized", runs, 2, root);
		onVictory.useLevel = finalized.useLevel = false;
		root.SetActive(true);
		EngineHost.RunFrames(1);
		onLevel.InitializeAction();
		onVictory.InitializeAction();
		// finalized is finalized before the level runs, and runs[2] must stay 0.
		finalized.FinalizeAction();
		level.StartLevel();
		level.EndLevel(false);
		info.requisites.CheckRequirementsMet();
		// After the level ends without success and the requirements are checked, onLevel and
		// onVictory have each fired exactly once.
		Assert.Equal(new[] { 1, 1, 0 }, runs);
	}

	[Fact]
	public void ConditionsCombineAndDecide()
	{
		GameObject go = new GameObject("Conditions");
		ConditionTriggerable once = go.AddComponent<ConditionTriggerable>(), kept = go.AddComponent<ConditionTriggerable>();
		// kept persists after being tested, while once clears when tested, as the false result
		// after once.Trigger shows.
		kept.persist = true;
		var not = go.AddComponent<ConditionNOT>();
		not.condition = once;
		var and = go.AddComponent<ConditionBinaryAND>();
		and.firstCondition = kept;
		and.secondCondition = not;
		var or = go.AddComponent<ConditionBinaryOR>();
		or.firstCondition = once;
		or.secondCondition = kept;
		int[] runs = new int[2];
		var decision = go.AddComponent<ActionBinaryDecision>();
		decision.condition = and;
		decision.trueAction = Count<ActionTriggerer>("Yes", runs, 0);
		decision.falseAction = Count<ActionTriggerer>("No", runs, 1);
		// Trace: with kept false, the AND is false, so No runs. After kept is triggered, once is
		// false, so NOT is true and Yes runs. Once triggered makes NOT false, so No runs again,
		// giving 1 and 2.
		decision.Act();
		Assert.False(or.Test());
		kept.Trigger();
		decision.Act();
		Assert.True(kept.Test());
		once.Trigger();
		decision.Act();
		Assert.False(once.Test());
		Assert.Equal(new[] { 1, 2 }, runs);
		once.Trigger();
		// Initializing the OR resets both operands. Even kept, which is persistent and set, now
		// tests false alongside the freshly triggered once.
		or.InitializeCondition();
		Assert.False(or.Test());
	}

	[Fact]
	public void TimedConditionsPassOnceTheirTimeIsUp()
	{
		// Seeding makes the 200 random tests repeatable. The range 70 to 130 expects roughly half
		// to pass.
		EngineHost.SeedRandom(3);
		GameObject go = new GameObject("Conditions");
		var random = go.AddComponent<ConditionRandom>();
		int passed = 0;
		for (int i = 0; i < 200; i++) if (random.Test()) passed++;
		Assert.InRange(passed, 70, 130);
		ConditionWaitForSeconds restartOnInit = go.AddComponent<ConditionWaitForSeconds>(), restartOnPass = go.AddComponent<ConditionWaitForSeconds>();
		restartOnInit.secondsToWait = restartOnPass.secondsToWait = 0.5f;
		// restartOnInit keeps passing after its time until InitializeCondition restarts it.
		// restartOnPass fails again right after it has passed.
		restartOnPass.shouldRestartOnInitialize = false;
		var animation = go.AddComponent<Animation>();
		// The clip length matches the half-second wait, so all three conditions turn true
		// together.
		animation.clip = new AnimationClip { name = "Wave", length = 0.5f };
		var notPlaying = go.AddComponent<ConditionAnimationIsNotPlaying>();
		EngineHost.RunFrames(1);
		animation.Play();
		Assert.False(restartOnInit.Test() || restartOnPass.Test() || notPlaying.Test());
		EngineHost.RunSeconds(0.5f);
		Assert.True(restartOnInit.Test() && restartOnPass.Test() && notPlaying.Test());
		Assert.True(restartOnInit.Test());
		Assert.False(restartOnPass.Test());
		restartOnInit.InitializeCondition();
		Assert.False(restartOnInit.Test());
	}

	[Fact]
	public void BoardConditionsCountCombosAndMovesAndPiecesGetDestroyed()
	{
		int[] runs = new int[1];
		GameObject root = new GameObject("Scene");
		root.SetActive(false);
		// TutorialTests.Board builds the panel and level under the inactive root.
		var (panel, level) = TutorialTests.Board(root);
		var performed = root.AddComponent<ConditionComboPerformed>();
		performed.panel = panel;
		var comboType = root.AddComponent<ConditionComboType>();
		comboType.panel = panel;
		comboType.comboType = Piece.ComboResult.Type;
		comboType.pieceType = Piece.PieceType.Brick;
		var moved = root.AddComponent<ConditionControllerMoved>();
		moved.useAllMoveControllers = true;
		// Watches every move controller with a count of 2. It has not fired once the drops have
		// settled, but fires after the stone is pushed.
		moved.numberOfMoves = 2;
		var onMoved = Count<ActionTriggererOnCondition>("OnMoved", runs, 0, root);
		onMoved.condition = moved;
		root.SetActive(true);
		EngineHost.RunFrames(1);
		level.StartLevel();
		PieceCreator creator = Object.FindObjectOfType<PieceCreator>();
		Piece stone = creator.CreatePieceAt(1, 3, Piece.PieceType.Stone, Piece.PieceItem.Cube);
		// A third brick placed later at (3,1) produces the Brick type combo that both conditions
		// wait for, and (1,1) is then empty.
		creator.CreatePieceAt(1, 1, Piece.PieceType.Brick, Piece.PieceItem.Saw);
		creator.CreatePieceAt(2, 1, Piece.PieceType.Brick, Piece.PieceItem.Cube);
		performed.InitializeCondition();
		comboType.InitializeCondition();
		onMoved.InitializeAction();
		EngineHost.RunSeconds(2.5f);
		Assert.Equal(0, runs[0]);
		stone.GetComponent<MoveController>().Displace(Vector3.right);
		EngineHost.RunSeconds(0.5f);
		Assert.True(runs[0] > 0);
		// Finalizing and reinitializing the triggerer restarts its watch, so nothing fires in the
		// next two frames.
		onMoved.FinalizeAction();
		onMoved.InitializeAction();
		runs[0] = 0;
		EngineHost.RunFrames(2);
		Assert.Equal(0, runs[0]);
		Assert.False(performed.Test() || comboType.Test());
		creator.CreatePieceAt(3, 1, Piece.PieceType.Brick, Piece.PieceItem.Ladder);
		EngineHost.RunSeconds(2.5f);
		Assert.True(performed.Test() && comboType.Test());
		Assert.Null(panel.PieceAt(1, 1));
		var destroy = root.AddComponent<ActionDestroyPieces>();
		destroy.panel = panel;
		// The action must leave no Piece in the scene one frame later.
		destroy.Act();
		EngineHost.RunFrames(1);
		Assert.Empty(Object.FindObjectsOfType<Piece>());
	}

	[Fact]
	public void PlayerConditionsSeeDragsAndHammerHits()
	{
		GameObject root = new GameObject("Scene");
		root.SetActive(false);
		var (panel, level) = TutorialTests.Board(root);
		HelpWidgetUI help = TutorialTests.Help(root);
		var hammer = Make<PowerUp_Hammer>("Hammer", root);
		var smashed = root.AddComponent<ConditionBlockSmashed>();
		smashed.hammerItemPrefab = EngineHost.CreatePrefab("HammerItem");
		smashed.hammerItemPrefab.AddComponent<PowerUp_Hammer>();
		smashed.newHammerPosition = new Vector3(1, 0, 1);
		smashed.failureText = "TRY AGAIN";
		var onSmashed = root.AddComponent<ActionTriggererOnCondition>();
		onSmashed.condition = smashed;
		// Left disabled while InitializeAction is called on it directly below.
		onSmashed.enabled = false;
		var interaction = root.AddComponent<ConditionPlayerInteraction>();
		root.SetActive(true);
		EngineHost.RunFrames(2);
		PlayerActionManager player = PlayerActionManager.GetPlayers()[0];
		onSmashed.InitializeAction();
		interaction.InitializeCondition();
		player.powerUp = hammer;
		player.dragEnabled = true;
		Assert.False(interaction.Test());
		// With a hammer held and drag enabled, displacing the player makes the interaction
		// condition true.
		player.playerMoveController.Displace(-player.transform.position, null);
		Assert.True(interaction.Test());
		// Dropping the hammer without a smash destroys it, places one hammer from the prefab at
		// newHammerPosition, and shows the failure text.
		player.powerUp = null;
		EngineHost.RunFrames(1);
		Assert.True(hammer == null);
		PowerUp_Hammer[] hammers = Object.FindObjectsOfType<PowerUp_Hammer>();
		Assert.Single(hammers);
		Assert.Equal(new Vector3(1, 0, 1), hammers[0].transform.position);
		Assert.Equal("TRY AGAIN", help.messageLabel.text);
		Assert.False(smashed.Test());
		// Calling the static hit listeners with the new hammer and the panel's transform makes the
		// smash condition pass.
		PowerUp_Hammer.hitListeners(hammers[0], panel.transform);
		Assert.True(smashed.Test());
	}

	[Fact]
	public void MenuActionsPauseShowHelpPushSelectAndLoad()
	{
		var stack = Make<UIStack>("Stack");
		Make<PauseInGame>("Pause").pauseUIPrefab = EngineHost.CreatePrefab("PauseScreen");
		HelpWidgetUI help = TutorialTests.Help(null);
		var setup = Make<GameSetupManager>("Setup");
		// Registers two empty scenes by name so the load actions have something to load.
		EngineHost.RegisterScene("Menu", () => { });
		EngineHost.RegisterScene("Level", () => { });
		GameObject go = new GameObject("Actions");
		var pause = go.AddComponent<ActionPauseGame>();
		ActionShowHelpMessage show = go.AddComponent<ActionShowHelpMessage>(), hide = go.AddComponent<ActionShowHelpMessage>();
		show.message = "PLAYER1";
		show.shouldTranslate = true;
		show.seconds = 0;
		hide.hideInstead = true;
		var push = go.AddComponent<ActionPushUI>();
		push.uiPrefab = EngineHost.CreatePrefab("ModeScreen");
		var players = go.AddComponent<ActionSelectPlayers>();
		players.numberOfPlayers = 2;
		var mode = go.AddComponent<ActionSelectGameMode>();
		mode.gameMode = GameSetupManager.GameMode.Versus;
		mode.levelName = "Level";
		var next = go.AddComponent<ActionLoadScene>();
		// Keeps the action object alive across the scene loads below.
		Object.DontDestroyOnLoad(go);
		next.loadNextScene = true;
		EngineHost.RunFrames(1);
		pause.Act();
		// Pausing sets time scale to 0 and pushes the pause screen. Acting again with
		// shouldResumeInstead restores 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.StartsWith("PauseScreen", stack.currentUI.name);
		pause.shouldResumeInstead = true;
		pause.Act();
		Assert.Equal(1f, Time.timeScale);
		// Another message is already showing for half a second. One second later, the translated
		// PLAYER1 must read "Player 1".
		HelpWidgetUI.ShowHelpMessage("PLAYER2", 0.5f);
		show.Act();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Player 1", help.messageLabel.text);
		Assert.True(help.messageParent.activeSelf);
		hide.Act();
		EngineHost.RunSeconds(0.6f);
		Assert.False(help.messageParent.activeSelf);
		push.Act();
		Assert.StartsWith("ModeScreen", stack.currentUI.name);
		players.Act();
		mode.Act();
		// Selecting the game mode loads the named level one frame later and records the player
		// count and mode.
		EngineHost.RunFrames(1);
		Assert.Equal("Level", Application.loadedLevelName);
		Assert.Equal(2, setup.numberOfPlayers);
		Assert.Equal(GameSetupManager.GameMode.Versus, setup.gameMode);
		// Each of the two loads of the next scene must leave Menu as the loaded scene.
		for (int i = 0; i < 2; i++)
		{
			next.Act();
			EngineHost.RunFrames(1);
			Assert.Equal("Menu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void LongPressActsOnceAfterItsTime()
	{
		int[] runs = new int[2];
		GameObject root = new GameObject("Scene");
		root.SetActive(false);
		UserInput input = TutorialTests.Inputs(root);
		// Both the gameplay and UI action lists of the input contain only MenuSubmit.
		input.actions = input.uiActions = new[] { ActionKeys.MenuSubmit };
		ActionTriggererOnLongPress press = Count<ActionTriggererOnLongPress>("Hold", runs, 0, root), listening = Count<ActionTriggererOnLongPress>("Listen", runs, 1, root);
		listening.useUI = false;
		press.actionKey = listening.actionKey = ActionKeys.MenuSubmit;
		press.secondsToWait = listening.secondsToWait = 0.5f;
		press.sliderToUpdate = root.AddComponent<UISlider>();
		root.SetActive(true);
		EngineHost.RunFrames(1);
		// Holds MenuSubmit down for player 0 through the Rewired input host.
		Rewired.InputHost.SetButton(0, (int)ActionKeys.MenuSubmit, true);
		EngineHost.RunSeconds(0.4f);
		Assert.Equal(new[] { 0, 0 }, runs);
		// After 0.4 of the 0.5 seconds nothing has fired, and the slider shows about 0.4 / 0.5 =
		// 0.8.
		Assert.InRange(press.sliderToUpdate.value, 0.7f, 0.9f);
		EngineHost.RunSeconds(0.5f);
		// Once the wait has passed, each triggerer has fired exactly once while the button stays
		// held.
		Assert.Equal(new[] { 1, 1 }, runs);
	}
}

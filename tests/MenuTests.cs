/*
 * Exercises the menu, pause, loader and scene-change components through simulated input and frame
 * steps. Each test builds its objects with the static helpers, pushes screens onto a UIStack, and
 * then uses Press and Move to change button and axis values through InputHost and advance frames
 * with RunFrames, asserting the resulting state after each step. The constructor clears
 * PauseInGame's static listeners, resumes and calls Reset, so each test starts from a fresh host.
 * Inputs has to run before any input-driven step, because it registers the actions and creates the
 * UserInput components.
 */
using Rewired;
using UnityEngine;
using Xunit;
using static UnityEngine.EngineHost;

public class MenuTests
{
	/// <summary>
	/// Shorthand for the system player id. Tests use it for menu navigation that isn't tied to a
	/// player slot.
	/// </summary>
	internal const int Sys = InputHost.SystemPlayerId;
	internal const ActionKeys Ok = ActionKeys.MenuSubmit, Back = ActionKeys.MenuBack;

	public MenuTests()
	{
		// PauseInGame keeps its listeners and pause state in statics, so they are cleared and
		// resumed here to stop one test's pause from leaking into the next.
		PauseInGame.listeners = null;
		PauseInGame.Resume();
		Reset();
	}

	// Rewired's InputManager prefab, UserInputManager, the UI-only input and one UserInput a player.
	internal static UserInputManager Inputs(bool run = true)
	{
		// Registers ids 0 to 11, each named after its ActionKeys value. Ids below 2 and the two UI
		// axis ids are axes, and the rest are buttons. The flag is true below 5, and ids below 8
		// go in the in-game category, the rest in UI. For example, id 3 becomes an in-game button
		// with the flag set.
		for (int a = 0; a <= 11; a++)
			InputHost.RegisterAction(a, ((ActionKeys)a).ToString(), a < 2 || a == InputMappings.Horizontal_UI || a == InputMappings.Vertical_UI ? InputActionType.Axis : InputActionType.Button, a < 5, a < 8 ? InputMappings.CategoryInGame : InputMappings.CategoryUI);
		GameObject go = Go(null, "Input");
		// The object stays inactive while it is configured, so the components only wake with their
		// fields already set once SetActive(true) runs.
		go.SetActive(false);
		UserInputManager m = go.AddComponent<UserInputManager>();
		m.inputManagerPrefab = CreatePrefab("Rewired").AddComponent<InputManager>();
		// Creates players 0 to 2. Only player 0 is forced to UI-only. Each player gets submit and
		// back as UI actions and Use as its one game action.
		for (int i = 0; i <= 2; i++)
		{
			UserInput u = go.AddComponent<UserInput>();
			u.playerID = i;
			u.forceUIOnly = i == 0;
			u.uiActions = new[] { Ok, Back };
			u.actions = new[] { ActionKeys.Use };
		}
		go.SetActive(true);
		// Pass false when calling from inside a scene-build callback, where the caller already
		// advances the frames.
		if (run) RunFrames(1);
		return m;
	}

	internal static GameObject Go(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject g = new GameObject(name);
		// worldPositionStays is false, so the position set next is relative to the parent.
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	internal static GameObject Btn(GameObject parent, string name, float x, float y, params IAction[] actions)
	{
		GameObject g = Go(parent, name, x, y);
		g.AddComponent<UIButton>();
		// A button without actions only takes part in navigation. With actions, a click also runs
		// them.
		if (actions.Length > 0) Click(g, actions);
		return g;
	}

	// A click on the object (NGUI's OnClick) runs the actions, as the scenes wire their buttons.
	internal static void Click(GameObject g, params IAction[] actions)
	{
		ActionTriggererOnCondition t = g.AddComponent<ActionTriggererOnCondition>();
		t.condition = g.AddComponent<ConditionClickOnObject>();
		t.actions = actions;
	}

	internal static void Nav(GameObject g, bool pause = false)
	{
		UIControllerNavigable n = g.AddComponent<UIControllerNavigable>();
		n.allowInteraction = true;
		n.shouldPauseGame = pause;
	}

	internal static ActionActivateGameObject Act(GameObject parent, GameObject target, bool on = true)
	{
		ActionActivateGameObject a = Go(parent, "Act").AddComponent<ActionActivateGameObject>();
		a.objectToActivate = target;
		a.shouldActivate = on;
		return a;
	}

	/// <summary>
	/// An inactive root object whose activeSelf shows whether an activate action has run.
	/// </summary>
	internal static GameObject Off(string name)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	/// <summary>
	/// The button is held for one frame and then released. The two frames after the release let the
	/// release be seen before the caller asserts.
	/// </summary>
	internal static void Press(int player, ActionKeys key)
	{
		InputHost.SetButton(player, (int)key, true);
		RunFrames(1);
		InputHost.SetButton(player, (int)key, false);
		RunFrames(2);
	}

	/// <summary>
	/// The axes are held for the given number of frames and then zeroed for one frame, so the next
	/// Move counts as a fresh direction. Move(Sys, 0, -1, 30) holds down for 30 frames.
	/// </summary>
	internal static void Move(int player, float x, float z, int frames = 1)
	{
		InputHost.SetAxis(player, InputMappings.Horizontal_UI, x);
		InputHost.SetAxis(player, InputMappings.Vertical_UI, z);
		RunFrames(frames);
		InputHost.SetAxis(player, InputMappings.Horizontal_UI, 0);
		InputHost.SetAxis(player, InputMappings.Vertical_UI, 0);
		RunFrames(1);
	}

	internal static UIStack Stack() => new GameObject("UIRoot").AddComponent<UIStack>();
	/// <summary>
	/// Returns the first Transform with exactly this name among the objects FindObjectsOfType
	/// returns, or null when there is none. Tests use the null result to check that an object has
	/// been destroyed.
	/// </summary>
	internal static Transform Named(string name) => System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == name);
	internal static string Text(Transform t, int child) => t.GetChild(child).GetComponent<UILabel>().text;
	/// <summary>
	/// Navigation highlight is observed as the UIButton Hover state.
	/// </summary>
	static bool Hover(Transform t) => t.GetComponent<UIButton>().state == UIButtonColor.State.Hover;

	/// <summary>
	/// UICircularMenu lays out five animated buttons. The second is a toggle and the third pushes
	/// the Sub screen.
	/// </summary>
	[Fact]
	public void WheelScreenNavigatesAnimatesTogglesAndStackPushesAndPops()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject sub = CreatePrefab("Sub");
		Btn(sub, "Ok", 0, 0);
		Nav(sub);
		GameObject main = CreatePrefab("Main");
		for (int i = 0; i < 5; i++)
		{
			GameObject b = Btn(main, "B" + i, 0, 0);
			Go(b, "Anim").AddComponent<Animator>();
			b.AddComponent<ButtonAnimator>();
		}
		GameObject b1 = main.transform.GetChild(1).gameObject, b2 = main.transform.GetChild(2).gameObject;
		UIToggleAnimator ta = b1.AddComponent<UIToggleAnimator>();
		ta.toggle = b1.AddComponent<UIToggle>();
		ta.tickObject = Go(b1, "Tick");
		ta.animator = b1.GetComponentInChildren<Animator>();
		ActionPushUI push = b2.AddComponent<ActionPushUI>();
		push.uiPrefab = sub;
		Click(b2, push);
		main.AddComponent<UICircularMenu>();
		Nav(main);

		// PushUI returns the pushed instance, so the assertions read scr's children rather than
		// the prefab's.
		Transform scr = stack.PushUI(main).transform;
		RunFrames(1);
		// UICircularMenu places the second button within 0.01 of the expected point on its layout.
		Assert.True(Vector3.Distance(new Vector3(80.84f, 26.27f, 0), scr.GetChild(1).localPosition) < 0.01f);
		Animator a0 = scr.GetChild(0).GetComponentInChildren<Animator>(), a1 = scr.GetChild(1).GetComponentInChildren<Animator>();
		Assert.True(a0.GetBool(ButtonAnimator.hashed_B_Select));
		// Moving right takes the selection from B0 to B1, clearing B0's select flag and putting B1
		// in hover.
		Move(Sys, 1, 0);
		Assert.False(a0.GetBool(ButtonAnimator.hashed_B_Select));
		Assert.True(a1.GetBool(ButtonAnimator.hashed_B_Select) && Hover(scr.GetChild(1)));
		// Submit on the toggle button sets both the click trigger and the checked flag, and the
		// tick object is shown.
		Press(Sys, Ok);
		Assert.True(a1.GetBool(ButtonAnimator.hashed_TR_Click) && a1.GetBool(UIToggleAnimator.hashed_B_Checked));
		GameObject tick = scr.GetChild(1).GetChild(1).gameObject;
		Assert.True(tick.activeSelf);
		// Toggling directly, without input, unchecks the toggle and hides the tick again.
		scr.GetChild(1).GetComponent<UIToggle>().Toggle();
		Assert.False(tick.activeSelf);
		Move(Sys, 0, -1);
		Assert.True(Hover(scr.GetChild(2)));
		// Submit on B2 pushes Sub, which disables the navigation on the screen below. Back pops
		// Sub and enables that navigation again.
		Press(Sys, Ok);
		Assert.Equal("Sub(Clone)", stack.currentUI.name);
		Assert.False(scr.GetComponent<UIControllerNavigable>().enabled);
		Press(Sys, Back);
		Assert.Equal(scr.gameObject, stack.currentUI);
		Assert.True(scr.GetComponent<UIControllerNavigable>().enabled);
	}

	[Fact]
	public void SubMenuInContainerTakesTheInputUntilBackClosesIt()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject low = Off("Low"), high = Off("High");
		GameObject scr = CreatePrefab("Options");
		GameObject audio = Btn(scr, "Audio", 0, 0);
		// The arguments run first, so the order of scr's children is Audio, Act(low), Act(high),
		// Back. The Low and High buttons sit under Audio and form its submenu.
		Btn(audio, "Low", 0, -50, Act(scr, low));
		Btn(audio, "High", 0, -100, Act(scr, high));
		Btn(scr, "Back", 100, 0);
		UIMenuController menu = audio.AddComponent<UIMenuController>();
		// The submenu controller starts disabled. Submitting on Audio hands it the input through
		// the container.
		menu.enabled = false;
		menu.container = scr.AddComponent<UIMenuContainer>();
		Nav(scr);

		GameObject s = stack.PushUI(scr);
		RunFrames(1);
		// Submit on Audio opens its submenu, so the container's currentMenu becomes Audio, which
		// is child 0.
		Press(Sys, Ok);
		Assert.Equal(s.transform.GetChild(0).gameObject, s.GetComponent<UIMenuContainer>().currentMenu);
		// Down moves inside the submenu from Low to High, and submit activates only the High
		// target.
		Move(Sys, 0, -1);
		Press(Sys, Ok);
		Assert.True(high.activeSelf && !low.activeSelf);
		Assert.True(Hover(s.transform.GetChild(0)));
		// Back closes the submenu without popping the stack, and navigation returns to the screen.
		Press(Sys, Back);
		Assert.Null(s.GetComponent<UIMenuContainer>().currentMenu);
		// Right reaches Back, which is child 3 because the two Act objects sit between it and
		// Audio.
		Move(Sys, 1, 0);
		Assert.True(Hover(s.transform.GetChild(3)));
		Assert.Equal(s, stack.currentUI);
	}

	[Fact]
	public void MenuControllerForAPlayerAnswersThatPlayer()
	{
		Inputs();
		GameObject on = Off("On"), m = Go(null, "Menu");
		m.SetActive(false);
		Btn(m, "A", 0, 0, Act(m, on));
		UIMenuController menu = m.AddComponent<UIMenuController>();
		// With the default user off and playerID set to 1, only player 1's submit activates the
		// button, while player 0's submit is ignored.
		menu.useDefaultUser = false;
		menu.playerID = 1;
		m.SetActive(true);
		RunFrames(1);
		Press(0, Ok);
		Assert.False(on.activeSelf);
		Press(1, Ok);
		Assert.True(on.activeSelf);
	}

	[Fact]
	public void SelectorsChangeTheirValueWithTheDirectionAndHelpFollowsTheSelection()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject scr = CreatePrefab("Opts");
		GameObject h = Go(scr, "Help", 300, 50);
		UIMenuHelp help = h.AddComponent<UIMenuHelp>();
		// The same UILabel serves as both the help widget and the help text.
		help.helpWidget = help.helpLabel = h.AddComponent<UILabel>();
		GameObject lang = Btn(scr, "Lang", 0, 0), vol = Btn(scr, "Vol", 0, -100);
		lang.AddComponent<UIOptionsSelector>().numberOfOptions = 3;
		UISliderSelector ss = vol.AddComponent<UISliderSelector>();
		ss.horizontal = false;
		ss.slider = vol.AddComponent<UISlider>();
		ss.slider.value = 0.5f;
		foreach (GameObject b in new[] { lang, vol })
		{
			UIMenuHelpItem item = b.AddComponent<UIMenuHelpItem>();
			item.helpKey = b == lang ? "HELP_MOVE" : "HELP_COMBO";
			item.widget = b.AddComponent<UIWidget>();
			item.menuHelp = help;
		}
		Nav(scr);

		Transform s = stack.PushUI(scr).transform;
		// Two frames pass before the help shows the text for the first selected item, Lang.
		RunFrames(2);
		Assert.Equal("Walk into a piece to push it", Text(s, 0));
		UIOptionsSelector os = s.GetComponentInChildren<UIOptionsSelector>();
		int told = -1;
		os.selectedListeners += (o, i) => told = i;
		// Right takes the selector from index 0 to 1. Two lefts then go 1, 0 and wrap to 2, which
		// the listener receives.
		Move(Sys, 1, 0);
		Assert.Equal(1, os.currentIndex);
		Move(Sys, -1, 0);
		Move(Sys, -1, 0);
		Assert.Equal(2, told);
		Move(Sys, 0, -1);
		Assert.Equal("Line up three pieces of a kind", Text(s, 0));
		// The help follows the selected widget's y of -100 and keeps its own x of 300.
		Assert.True(new Vector3(300, -100, 0) == s.GetChild(0).position);
		// Holding down for 30 frames on the vertical slider lowers its value from 0.5 to about
		// 0.25 instead of leaving the slider. The right press that follows must leave the options
		// selector at 2.
		Move(Sys, 0, -1, 30);
		Move(Sys, 1, 0);
		Assert.Equal(2, os.currentIndex);
		Assert.InRange(s.GetComponentInChildren<UISlider>().value, 0.23f, 0.27f);
	}

	[Fact]
	public void ConfirmButtonsActConfirmAndCancel()
	{
		// Tagged AudioManager and MainCamera objects are put in the scene for the button
		// components under test.
		GameObject am = Go(null, "AudioManager");
		am.tag = "AudioManager";
		am.AddComponent<AudioManager>();
		Go(null, "Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
		GameObject bought = Off("Bought"), one = Off("One"), three = Off("Three"), panel = Go(null, "Shop");
		panel.SetActive(false);
		GameObject buy = Go(panel, "Buy", 200, 50), tip = Go(buy, "Tip", 0, 30), b1 = Go(panel, "One"), b3 = Go(panel, "Three");
		UIPlaceTooltip place = tip.AddComponent<UIPlaceTooltip>();
		// Placing the tooltip to the Right with an offset of 40 puts it at local (40, 0, 0).
		place.positionTooltip = UIPlaceTooltip.PositionTooltip.Right;
		place.offset = 40;
		UIDoubleButton dbl = buy.AddComponent<UIDoubleButton>();
		UISprite sprite = dbl.spriteToReplace = buy.AddComponent<UISprite>();
		sprite.spriteName = "buy";
		dbl.confirmSprite = "confirm";
		dbl.tooltip = tip;
		dbl.actionOk = Act(buy, bought);
		UIOneClickButton ocb = b1.AddComponent<UIOneClickButton>();
		ocb.imageSprite = b1.AddComponent<UISprite>();
		ocb.cancelObject = Go(b1, "X");
		ocb.actionOk = Act(b1, one);
		UICancellableButton cb = b3.AddComponent<UICancellableButton>();
		cb.objectToShowForNormalState = Go(b3, "Normal");
		cb.objectToShowForCancelling = Go(b3, "Cancel");
		cb.actionOk = Act(b3, three);
		cb.actionCancel = Act(b3, three, false);
		panel.SetActive(true);
		RunFrames(1);

		// The first click only swaps the sprite to "confirm" and shows the tooltip. The second
		// click runs actionOk, hides the tooltip and restores the sprite.
		buy.SendMessage("OnClick");
		RunFrames(1);
		Assert.Equal("confirm", sprite.spriteName);
		Assert.True(tip.activeSelf && !bought.activeSelf);
		Assert.True(new Vector3(40, 0, 0) == tip.transform.localPosition);
		buy.SendMessage("OnClick");
		Assert.True(bought.activeSelf && !tip.activeSelf);
		Assert.Equal("buy", sprite.spriteName);
		// The one-click button runs its action at once, turns its image green and shows its cancel
		// object.
		b1.SendMessage("OnClick");
		RunFrames(1);
		Assert.True(one.activeSelf && ocb.cancelObject.activeSelf);
		Assert.Equal(Color.green, ocb.imageSprite.color);
		// Clicking the cancellable button hides the one-click button's cancel object, so only one
		// of them waits for a cancel at a time.
		b3.SendMessage("OnClick");
		Assert.True(three.activeSelf && cb.objectToShowForCancelling.activeSelf);
		Assert.False(ocb.cancelObject.activeSelf);
		// Clicking b1 again puts b3 back in its normal state.
		b1.SendMessage("OnClick");
		Assert.True(cb.objectToShowForNormalState.activeSelf);
		// b3 is clicked again and shows cancelling once more. Its next click runs actionCancel,
		// which deactivates Three.
		b3.SendMessage("OnClick");
		Assert.True(three.activeSelf && cb.objectToShowForCancelling.activeSelf);
		b3.SendMessage("OnClick");
		Assert.False(three.activeSelf);
	}

	static GameSetupManager Setup()
	{
		GameObject g = new GameObject("Setup");
		GameSetupManager setup = g.AddComponent<GameSetupManager>();
		CharacterAppearanceManager looks = g.AddComponent<CharacterAppearanceManager>();
		// There are four appearances, and only Dog is locked. Cat comes first, so a player who
		// joins and confirms without moving gets Cat.
		looks.appearances = System.Array.ConvertAll(new[] { "Cat", "Dog", "Fox", "Owl" },
			n => new CharacterAppearanceManager.CharacterAppearanceInfo { characterPrefab = CreatePrefab(n), locked = n == "Dog" });
		return setup;
	}

	// A slot a player: Model, Warn and Info children.
	static GameObject CharacterScreen()
	{
		GameObject scr = CreatePrefab("Chars");
		// The slots are for players 1 and 2. Each slot's children are Model (0), Warn (1) and Info
		// (2), which Text(p, 1) and Text(p, 2) read.
		for (int p = 1; p <= 2; p++)
		{
			GameObject slot = Go(scr, "P" + p);
			CharacterSelectionUI ui = slot.AddComponent<CharacterSelectionUI>();
			ui.playerID = p;
			ui.modelParent = Go(slot, "Model").transform;
			ui.warnLabel = Go(slot, "Warn").AddComponent<UILabel>();
			ui.instructionsLabel = Go(slot, "Info").AddComponent<UILabel>();
			ui.characterUITexture = slot.AddComponent<UITexture>();
			CharacterSelector cs = slot.AddComponent<CharacterSelector>();
			cs.selectionUI = ui;
			cs.selectorInfo.playerID = p;
		}
		return scr;
	}

	[Fact]
	public void PlayersPickModeAndCharactersThenTheLevelSpawnsThem()
	{
		Inputs();
		UIStack stack = Stack();
		GameSetupManager setup = Setup();
		setup.playerPrefab = CreatePrefab("Player");
		RegisterScene("Menu", null);
		// Level1 builds a board at (5, 0), which is where the test later expects the characters to
		// stand.
		RegisterScene("Level1", () => Go(null, "Board", 5, 0).AddComponent<PiecesPanel>());
		GameObject menu = CreatePrefab("Menu");
		ActionSelectPlayers players = Go(menu, "Two").AddComponent<ActionSelectPlayers>();
		players.numberOfPlayers = 2;
		ActionSelectGameMode mode = Go(menu, "Mode").AddComponent<ActionSelectGameMode>();
		mode.gameMode = GameSetupManager.GameMode.Survival;
		mode.levelName = "Level1";
		mode.uiToActivate = CharacterScreen();
		// A click on Play runs the players action and then the mode action.
		Btn(menu, "Play", 0, 0, players, mode);
		Nav(menu);
		stack.PushUI(menu);
		RunFrames(1);

		// Submit sets 2 players and the Survival mode and brings up the character screen as
		// currentUI.
		Press(Sys, Ok);
		Assert.Equal(2, setup.numberOfPlayers);
		Assert.Equal(GameSetupManager.GameMode.Survival, setup.gameMode);
		Transform p1 = stack.currentUI.transform.GetChild(0), p2 = stack.currentUI.transform.GetChild(1);
		Assert.Equal("Press _USE_ to join", Text(p1, 1));
		// Player 0's submit drives the first slot, and the slot prompts for a confirm.
		Press(0, Ok);
		Assert.Equal("Press _USE_ to confirm", Text(p1, 2));
		// Right moves from Cat to the locked Dog and shows the warning. The submit there does not
		// confirm, and a further right reaches Fox, which is confirmed.
		Move(0, 1, 0);
		Assert.Equal("Character locked", Text(p1, 1));
		Press(0, Ok);
		Move(0, 1, 0);
		Press(0, Ok);
		Assert.Equal("Fox(Clone)", p1.GetChild(0).GetChild(0).name);
		Assert.Equal(1, p1.GetChild(0).childCount);
		Assert.Equal(Color.white, p1.GetComponent<UITexture>().color);
		// The second player joins and confirms Cat. Its third submit starts Level1, and each
		// character is spawned as a child of a Player clone at the board's position.
		Press(1, Ok);
		Press(1, Ok);
		Assert.Equal("Press _USE_ to start!", Text(p2, 1));
		Press(1, Ok);
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.True(Named("Fox(Clone)").position == new Vector3(5, 0, 0) && Named("Fox(Clone)").parent.name == "Player(Clone)");
		Assert.True(Named("Cat(Clone)").position == new Vector3(5, 0, 0) && Named("Cat(Clone)").parent.name == "Player(Clone)");
	}

	[Fact]
	public void BackUnconfirmsLeavesAndWhenAllLeftPopsTheScreen()
	{
		Inputs();
		UIStack stack = Stack();
		Setup();
		GameObject below = stack.PushUI(CreatePrefab("Modes")), chars = stack.PushUI(CharacterScreen());
		RunFrames(1);
		Transform p1 = chars.transform.GetChild(0);
		// Joining and confirming clears the Info text. Each Back undoes one step: first the
		// confirm, then the join. A Back with nobody joined pops back to Modes.
		Press(0, Ok);
		Press(0, Ok);
		Assert.Equal("", Text(p1, 2));
		Press(0, Back);
		Assert.Equal("Press _USE_ to confirm", Text(p1, 2));
		Press(0, Back);
		Assert.Equal("Press _USE_ to join", Text(p1, 1));
		Assert.Equal(chars, stack.currentUI);
		Press(0, Back);
		Assert.Equal(below, stack.currentUI);
	}

	[Fact]
	public void LevelSelectLocksLevelsAboveTheUnlockedOneAndStartsThePicked()
	{
		Inputs();
		UIStack stack = Stack();
		GameSetupManager setup = Setup();
		// With level 2 as the highest unlocked level, the L3 button (child 2) is disabled.
		PlayerPrefs.SetInt("MaxUnlockedLevel", 2);
		foreach (string n in new[] { "Menu", "L1", "L2", "L3" }) RegisterScene(n, null);
		GameObject scr = CreatePrefab("Levels");
		for (int i = 1; i <= 3; i++)
		{
			GameObject b = Btn(scr, "L" + i, 100 * i, 0);
			ActionSelectGameMode a = b.AddComponent<ActionSelectGameMode>();
			a.levelIndex = i;
			Click(b, a);
		}
		scr.AddComponent<UISelectLevel>();
		Nav(scr);
		Transform s = stack.PushUI(scr).transform;
		RunFrames(1);
		Assert.Equal(UIButtonColor.State.Disabled, s.GetChild(2).GetComponent<UIButton>().state);
		// Two rights from L1 stop on L2, because the disabled L3 can't be selected.
		Move(Sys, 1, 0);
		Move(Sys, 1, 0);
		Assert.True(Hover(s.GetChild(1)));
		// Submit loads L2 and records levelIndex 2 in the setup.
		Press(Sys, Ok);
		Assert.Equal("L2", Application.loadedLevelName);
		Assert.Equal(2, setup.levelIndex);
	}

	[Fact]
	public void PauseStopsTimeShowsThePauseScreenAndBackResumes()
	{
		UserInputManager inputs = Inputs();
		UIStack stack = Stack();
		GameObject scr = CreatePrefab("PauseMenu");
		Btn(scr, "Resume", 0, 0);
		// This navigable screen is marked to pause the game.
		Nav(scr, true);
		new GameObject("Pause").AddComponent<PauseInGame>().pauseUIPrefab = scr;
		GameObject hud = Go(null, "HUD"), pause = Go(hud, "PauseButton");
		hud.AddComponent<UIDisableOnPause>();
		Click(pause, pause.AddComponent<ActionPauseGame>());
		RunFrames(1);

		// Clicking pause stops time, pushes the pause screen, disables the HUD and switches every
		// UserInput to UI controls.
		pause.SendMessage("OnClick");
		RunFrames(1);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("PauseMenu(Clone)", stack.currentUI.name);
		Assert.False(hud.activeSelf);
		Assert.True(inputs.inputs.TrueForAll(u => u.useUIControls));
		// Back resumes at full time, empties the stack, shows the HUD and returns player 1 to game
		// controls. Toggle then flips the pause in both directions.
		Press(Sys, Back);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(stack.currentUI);
		Assert.True(hud.activeSelf);
		Assert.False(inputs.inputs[1].useUIControls);
		PauseInGame.Toggle();
		Assert.Equal(0f, Time.timeScale);
		PauseInGame.Toggle();
		Assert.Equal(1f, Time.timeScale);
	}

	static UISceneLoader Loader(GameObject parent)
	{
		GameObject g = Go(parent, "Loader");
		UISceneLoader l = g.AddComponent<UISceneLoader>();
		l.tipLabel = Go(g, "Tip").AddComponent<UnityEngine.UI.Text>();
		l.continueLabel = Go(g, "Continue").AddComponent<UnityEngine.UI.Text>();
		l.continueObject = l.continueLabel.gameObject;
		l.tipsKeys = new[] { "HELP_MOVE" };
		return l;
	}

	[Fact]
	public void LoaderFadesInShowsLoadingLoadsFadesOutAndTellsListeners()
	{
		RegisterScene("Menu", null);
		RegisterScene("Level1", () => new GameObject("Board"));
		UISceneLoader loader = Loader(null);
		loader.animator = loader.gameObject.AddComponent<Animator>();
		bool told = false;
		loader.levelLoadedListeners += () => told = true;
		GameObject play = Go(null, "Play");
		ActionLoadScene load = play.AddComponent<ActionLoadScene>();
		load.scene = "Level1";
		Click(play, load);
		RunFrames(1);

		// The click starts loading with the fade-in trigger set. The fade completions are
		// signalled by calling the callbacks directly.
		play.SendMessage("OnClick");
		RunFrames(1);
		Assert.True(loader.loading && loader.animator.GetBool(UISceneLoader.hashed_TR_FadeIn));
		loader.OnFadeInCompleted();
		RunFrames(1);
		Assert.Equal("Loading...", loader.tipLabel.text);
		Assert.NotNull(Named("Board"));
		// After fade-in the scene is loaded and the fade-out trigger is set, but the listeners are
		// not told yet.
		Assert.True(loader.animator.GetBool(UISceneLoader.hashed_TR_FadeOut) && !told);
		// Only after fade-out are the listeners told and the loader removed.
		loader.OnFadeOutCompleted();
		RunFrames(1);
		Assert.True(told);
		Assert.Null(Named("Loader"));
	}

	[Fact]
	public void LoaderWithATipWaitsPausedForSubmit()
	{
		RegisterScene("Menu", null);
		// Inputs(false) runs inside the scene build, so no frames are advanced there.
		RegisterScene("Level2", () => Inputs(false));
		UISceneLoader loader = Loader(null);
		RunFrames(1);
		// Passing true shows a tip from tipsKeys right away, before the load.
		loader.LoadSpecificScene("Level2", true);
		Assert.Equal("Walk into a piece to push it", loader.tipLabel.text);
		// Two frames later Level2 (index 1) is loaded, time is paused, and the continue prompt
		// waits for a submit that resumes time and removes the loader.
		RunFrames(2);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(loader.continueObject.activeSelf);
		Assert.Equal("Press to continue", loader.continueLabel.text);
		Press(Sys, Ok);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Named("Loader"));
	}

	[Fact]
	public void ActionsLoadIndexedOnceOrCurrentSceneMainMenuRetryAndQuit()
	{
		int level1 = 0;
		RegisterScene("MainMenu", null);
		// Counts how many times Level1 is built.
		RegisterScene("Level1", () => level1++);
		ActionLoadScene a = new GameObject("A").AddComponent<ActionLoadScene>();
		a.useIndex = true;
		a.sceneIndex = 1;
		// Acting twice on an index-based loader loads Level1 once.
		a.Act();
		a.Act();
		Assert.Equal(1, level1);
		// An unconfigured ActionLoadScene reloads the current scene, Level1, which raises the
		// count to 2.
		new GameObject("B").AddComponent<ActionLoadScene>().Act();
		Assert.Equal(2, level1);
		// After Level1 is recorded as the last level played, LoadMenu goes to index 0.
		LevelManager.UpdateLastLevelPlayed();
		new GameObject("M").AddComponent<LoadMainMenu>().LoadMenu();
		Assert.Equal(0, Application.loadedLevel);
		// reloadScene reloads the recorded Level1 through the loader prefab, so the count reaches
		// 3 even though MainMenu is current.
		a = new GameObject("D").AddComponent<ActionLoadScene>();
		a.reloadScene = true;
		a.loaderPrefab = CreatePrefab("LoaderPrefab");
		Loader(a.loaderPrefab);
		a.Act();
		RunFrames(1);
		Assert.Equal(3, level1);
		new GameObject("Exit").AddComponent<ExitOnClick>().SendMessage("OnClick");
		Assert.True(quitRequested);
	}

	[Fact]
	public void IntroSkipsOnASecondPressWhileTheWarningShows()
	{
		Inputs();
		new GameObject("Board").AddComponent<PiecesPanel>();
		new GameObject("Level").AddComponent<LevelManager>();
		GameObject warn = new GameObject("Warn"), skipped = Off("Skipped"), g = Go(null, "Intro");
		g.SetActive(false);
		SkipIntroOnButtonPressed skip = g.AddComponent<SkipIntroOnButtonPressed>();
		skip.warningObject = warn;
		skip.skipEvents.AddListener(Act(g, skipped).Act);
		g.SetActive(true);
		RunFrames(1);
		// The warning starts hidden. The first Use shows it, and it hides again after about two
		// seconds.
		Assert.False(warn.activeSelf);
		Press(0, ActionKeys.Use);
		Assert.True(warn.activeSelf);
		RunSeconds(2.1f);
		Assert.False(warn.activeSelf);
		// Another player's two presses show the warning and then skip during it, firing skipEvents
		// and removing the component.
		Press(1, ActionKeys.Use);
		Press(1, ActionKeys.Use);
		Assert.True(skipped.activeSelf);
		Assert.Null(g.GetComponent<SkipIntroOnButtonPressed>());
	}
}

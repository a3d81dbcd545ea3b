using Rewired;
using UnityEngine;
using Xunit;

public class MenuTests
{
	const int Sys = InputHost.SystemPlayerId;

	public MenuTests()
	{
		PauseInGame.listeners = null;
		PauseInGame.Resume();
		EngineHost.Reset();
	}

	// The input scene: Rewired's InputManager prefab, UserInputManager, the UI-only input and one UserInput a player.
	internal static UserInputManager Inputs(int players = 2, bool run = true)
	{
		InputHost.ConfigurePlayers(players);
		for (int a = 0; a <= 11; a++)
			InputHost.RegisterAction(a, ((ActionKeys)a).ToString(), a < 2 || a > 7 && a < 10 ? InputActionType.Axis : InputActionType.Button, a < 5, a < 8 ? 0 : 1);
		GameObject rw = EngineHost.CreatePrefab("Rewired");
		InputManager im = rw.AddComponent<InputManager>();
		GameObject go = new GameObject("Input");
		go.SetActive(false);
		UserInputManager m = go.AddComponent<UserInputManager>();
		m.inputManagerPrefab = im;
		ActionKeys[] ui = { ActionKeys.MenuSubmit, ActionKeys.MenuBack };
		UserInput u = go.AddComponent<UserInput>();
		u.forceUIOnly = true;
		u.uiActions = ui;
		for (int i = 1; i <= players; i++)
		{
			u = go.AddComponent<UserInput>();
			u.playerID = i;
			u.uiActions = ui;
			u.actions = new[] { ActionKeys.Use, ActionKeys.Pause };
		}
		go.SetActive(true);
		if (run) EngineHost.RunFrames(1);
		return m;
	}

	internal static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	// An NGUI button whose click runs the given action, as a scene wires it.
	internal static UIButton Button(GameObject parent, string name, float x, float y, params IAction[] actions)
	{
		GameObject g = Child(parent, name, x, y);
		UIButton b = g.AddComponent<UIButton>();
		if (actions.Length > 0) OnClick(g, actions);
		return b;
	}

	internal static void OnClick(GameObject g, params IAction[] actions)
	{
		ActionTriggererOnCondition t = g.AddComponent<ActionTriggererOnCondition>();
		t.condition = g.AddComponent<ConditionClickOnObject>();
		t.actions = actions;
	}

	internal static void Press(int player, ActionKeys key)
	{
		InputHost.SetButton(player, (int)key, true);
		EngineHost.RunFrames(1);
		InputHost.SetButton(player, (int)key, false);
		EngineHost.RunFrames(2);
	}

	internal static void Move(int player, float x, float z)
	{
		InputHost.SetAxis(player, (int)ActionKeys.UIHorizontal, x);
		InputHost.SetAxis(player, (int)ActionKeys.UIVertical, z);
		EngineHost.RunFrames(1);
		InputHost.SetAxis(player, (int)ActionKeys.UIHorizontal, 0);
		InputHost.SetAxis(player, (int)ActionKeys.UIVertical, 0);
		EngineHost.RunFrames(1);
	}

	internal static UIStack Stack()
	{
		return new GameObject("UIRoot").AddComponent<UIStack>();
	}

	[Fact]
	public void NavigableScreenMovesSelectionClicksAndStackPushesAndPops()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject sub = EngineHost.CreatePrefab("Sub");
		sub.AddComponent<UIControllerNavigable>().allowInteraction = true;
		Button(sub, "Ok", 0, 0);
		GameObject main = EngineHost.CreatePrefab("Main");
		Button(main, "Play", 0, 0);
		UIButton opts = Button(main, "Opts", 100, 0);
		ActionPushUI push = Child(main, "Push").AddComponent<ActionPushUI>();
		push.uiPrefab = sub;
		UIButton quit = Button(main, "Quit", 100, -100, push);
		main.AddComponent<UIControllerNavigable>().allowInteraction = true;

		GameObject screen = stack.PushUI(main);
		EngineHost.RunFrames(1);
		Move(Sys, 1, 0);
		UIButton[] b = screen.GetComponentsInChildren<UIButton>();
		Assert.Equal(UIButtonColor.State.Hover, b[1].state);
		Assert.Equal(UIButtonColor.State.Normal, b[0].state);
		Move(Sys, 0, -1);
		Assert.Equal(UIButtonColor.State.Hover, b[2].state);
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.Equal("Sub(Clone)", stack.currentUI.name);
		Assert.False(screen.GetComponent<UIControllerNavigable>().enabled);

		Press(Sys, ActionKeys.MenuBack);
		Assert.Equal(screen, stack.currentUI);
		Assert.True(screen.GetComponent<UIControllerNavigable>().enabled);
	}

	internal static GameObject Flag(string name, bool on = false)
	{
		GameObject g = new GameObject(name);
		g.SetActive(on);
		return g;
	}

	internal static T Act<T>(GameObject parent, GameObject target, bool activate = true) where T : ActionActivateGameObject
	{
		T a = Child(parent, "Act").AddComponent<T>();
		a.objectToActivate = target;
		a.shouldActivate = activate;
		return a;
	}

	[Fact]
	public void SubMenuInContainerTakesTheInputUntilBackClosesIt()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject low = Flag("LowOn"), high = Flag("HighOn");
		GameObject scr = EngineHost.CreatePrefab("Options");
		GameObject audio = Child(scr, "Audio");
		Button(audio, "Low", 0, -50, Act<ActionActivateGameObject>(scr, low));
		Button(audio, "High", 0, -100, Act<ActionActivateGameObject>(scr, high));
		Button(scr, "Back", 100, 0);
		audio.AddComponent<UIButton>();
		UIMenuController menu = audio.AddComponent<UIMenuController>();
		menu.enabled = false;
		menu.container = scr.AddComponent<UIMenuContainer>();
		scr.AddComponent<UIControllerNavigable>().allowInteraction = true;

		GameObject screen = stack.PushUI(scr);
		EngineHost.RunFrames(1);
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.Equal(screen.transform.GetChild(0).gameObject, screen.GetComponent<UIMenuContainer>().currentMenu);
		Move(Sys, 0, -1);
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.True(high.activeSelf);
		Assert.False(low.activeSelf);
		Assert.Equal(UIButtonColor.State.Hover, screen.transform.GetChild(0).GetComponent<UIButton>().state);

		Press(Sys, ActionKeys.MenuBack);
		Assert.Null(screen.GetComponent<UIMenuContainer>().currentMenu);
		Move(Sys, 1, 0);
		Assert.Equal(UIButtonColor.State.Hover, screen.GetComponentsInChildren<UIButton>()[3].state);
		Assert.Equal(screen, stack.currentUI);
	}

	[Fact]
	public void MenuControllerForAPlayerAnswersThatPlayer()
	{
		Inputs();
		GameObject on = Flag("On");
		GameObject m = Child(null, "Menu");
		m.SetActive(false);
		Button(m, "A", 0, 0, Act<ActionActivateGameObject>(m, on));
		UIMenuController menu = m.AddComponent<UIMenuController>();
		menu.useDefaultUser = false;
		menu.playerID = 1;
		m.SetActive(true);
		EngineHost.RunFrames(1);
		Press(0, ActionKeys.MenuSubmit);
		Assert.False(on.activeSelf);
		Press(1, ActionKeys.MenuSubmit);
		Assert.True(on.activeSelf);
	}

	[Fact]
	public void SelectorsChangeTheirValueWithTheDirection()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject scr = EngineHost.CreatePrefab("Opts");
		Button(scr, "Lang", 0, 0).gameObject.AddComponent<UIOptionsSelector>().numberOfOptions = 3;
		GameObject vol = Button(scr, "Vol", 0, -100).gameObject;
		UISliderSelector ss = vol.AddComponent<UISliderSelector>();
		ss.horizontal = false;
		ss.slider = vol.AddComponent<UISlider>();
		ss.slider.value = 0.5f;
		scr.AddComponent<UIControllerNavigable>().allowInteraction = true;

		GameObject screen = stack.PushUI(scr);
		EngineHost.RunFrames(1);
		UIOptionsSelector os = screen.GetComponentInChildren<UIOptionsSelector>();
		int told = -1;
		os.selectedListeners += (s, i) => told = i;
		Move(Sys, 1, 0);
		Assert.Equal(1, os.currentIndex);
		Move(Sys, -1, 0);
		Move(Sys, -1, 0);
		Assert.Equal(2, os.currentIndex);
		Assert.Equal(2, told);

		Move(Sys, 0, -1);
		InputHost.SetAxis(Sys, (int)ActionKeys.UIVertical, -1);
		EngineHost.RunFrames(30);
		InputHost.SetAxis(Sys, (int)ActionKeys.UIVertical, 0);
		Move(Sys, 1, 0);
		Assert.Equal(2, os.currentIndex);
		Assert.InRange(screen.GetComponentInChildren<UISlider>().value, 0.23f, 0.27f);
	}

	[Fact]
	public void SelectedItemShowsItsHelpBesideIt()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject scr = EngineHost.CreatePrefab("Help");
		GameObject h = Child(scr, "HelpBox", 300, 50);
		UILabel label = h.AddComponent<UILabel>();
		UIMenuHelp help = h.AddComponent<UIMenuHelp>();
		help.helpLabel = label;
		help.helpWidget = label;
		foreach (string key in new[] { "HELP_MOVE", "HELP_COMBO" })
		{
			GameObject b = Button(scr, key, 0, key == "HELP_MOVE" ? 0 : -100).gameObject;
			UIMenuHelpItem item = b.AddComponent<UIMenuHelpItem>();
			item.helpKey = key;
			item.widget = b.AddComponent<UIWidget>();
			item.menuHelp = help;
		}
		scr.AddComponent<UIControllerNavigable>().allowInteraction = true;

		GameObject screen = stack.PushUI(scr);
		EngineHost.RunFrames(2);
		Transform box = screen.transform.GetChild(0);
		Assert.Equal("Walk into a piece to push it", box.GetComponent<UILabel>().text);
		Move(Sys, 0, -1);
		Assert.Equal("Line up three pieces of a kind", box.GetComponent<UILabel>().text);
		Assert.True(new Vector3(300, -100, 0) == box.position);
	}

	internal static void AudioAndCamera()
	{
		GameObject a = new GameObject("AudioManager");
		a.tag = "AudioManager";
		a.AddComponent<AudioManager>();
		GameObject c = new GameObject("Camera");
		c.tag = "MainCamera";
		c.AddComponent<Camera>();
	}

	[Fact]
	public void ConfirmButtonsActConfirmAndCancel()
	{
		AudioAndCamera();
		GameObject bought = Flag("Bought"), one = Flag("One"), three = Flag("Three");
		GameObject panel = Child(null, "Shop");
		panel.SetActive(false);
		GameObject buy = Child(panel, "Buy", 200, 50);
		GameObject tip = Child(buy, "Tip", 0, 30);
		UIPlaceTooltip place = tip.AddComponent<UIPlaceTooltip>();
		place.positionTooltip = UIPlaceTooltip.PositionTooltip.Right;
		place.offset = 40;
		UIDoubleButton dbl = buy.AddComponent<UIDoubleButton>();
		dbl.spriteToReplace = buy.AddComponent<UISprite>();
		dbl.spriteToReplace.spriteName = "buy";
		dbl.confirmSprite = "confirm";
		dbl.tooltip = tip;
		dbl.actionOk = Act<ActionActivateGameObject>(buy, bought);
		GameObject b1 = Child(panel, "One");
		UIOneClickButton ocb = b1.AddComponent<UIOneClickButton>();
		ocb.imageSprite = b1.AddComponent<UISprite>();
		ocb.cancelObject = Child(b1, "X");
		ocb.actionOk = Act<ActionActivateGameObject>(b1, one);
		GameObject b3 = Child(panel, "Three");
		UICancellableButton cb = b3.AddComponent<UICancellableButton>();
		cb.objectToShowForNormalState = Child(b3, "Normal");
		cb.objectToShowForCancelling = Child(b3, "Cancel");
		cb.actionOk = Act<ActionActivateGameObject>(b3, three);
		cb.actionCancel = Act<ActionActivateGameObject>(b3, three, false);
		panel.SetActive(true);
		EngineHost.RunFrames(1);

		buy.SendMessage("OnClick");
		EngineHost.RunFrames(1);
		Assert.Equal("confirm", buy.GetComponent<UISprite>().spriteName);
		Assert.True(tip.activeSelf);
		Assert.True(new Vector3(40, 0, 0) == tip.transform.localPosition);
		Assert.False(bought.activeSelf);
		buy.SendMessage("OnClick");
		Assert.True(bought.activeSelf);
		Assert.Equal("buy", buy.GetComponent<UISprite>().spriteName);
		Assert.False(tip.activeSelf);

		b1.SendMessage("OnClick");
		EngineHost.RunFrames(1);
		Assert.True(one.activeSelf);
		Assert.Equal(Color.green, b1.GetComponent<UISprite>().color);
		Assert.True(ocb.cancelObject.activeSelf);

		b3.SendMessage("OnClick");
		Assert.True(three.activeSelf);
		Assert.True(cb.objectToShowForCancelling.activeSelf);
		Assert.False(ocb.cancelObject.activeSelf);
		b1.SendMessage("OnClick");
		Assert.True(cb.objectToShowForNormalState.activeSelf);
		b3.SendMessage("OnClick");
		Assert.True(three.activeSelf);
		Assert.True(cb.objectToShowForCancelling.activeSelf);
		b3.SendMessage("OnClick");
		Assert.False(three.activeSelf);
	}

	[Fact]
	public void CircularMenuButtonsAnimateSelectClickAndToggle()
	{
		Inputs();
		UIStack stack = Stack();
		GameObject scr = EngineHost.CreatePrefab("Wheel");
		for (int i = 0; i < 4; i++)
		{
			GameObject b = Button(scr, "B" + i, 0, 0).gameObject;
			Child(b, "Anim").AddComponent<Animator>();
			GameObject tick = Child(b, "Tick");
			b.AddComponent<ButtonAnimator>();
			UIToggleAnimator ta = b.AddComponent<UIToggleAnimator>();
			ta.toggle = b.AddComponent<UIToggle>();
			ta.tickObject = tick;
			ta.animator = b.GetComponentInChildren<Animator>();
		}
		scr.AddComponent<UICircularMenu>();
		scr.AddComponent<UIControllerNavigable>().allowInteraction = true;

		GameObject screen = stack.PushUI(scr);
		EngineHost.RunFrames(1);
		Transform b1 = screen.transform.GetChild(1);
		Assert.True(new Vector3(85, 0, 0) == b1.localPosition);
		Animator a0 = screen.transform.GetChild(0).GetComponentInChildren<Animator>(), a1 = b1.GetComponentInChildren<Animator>();
		Assert.True(a0.GetBool(ButtonAnimator.hashed_B_Select));
		Assert.False(b1.GetChild(1).gameObject.activeSelf);
		Move(Sys, 1, 0);
		Assert.False(a0.GetBool(ButtonAnimator.hashed_B_Select));
		Assert.True(a1.GetBool(ButtonAnimator.hashed_B_Select));
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.True(a1.GetBool(ButtonAnimator.hashed_TR_Click));
		Assert.True(a1.GetBool(UIToggleAnimator.hashed_B_Checked));
		Assert.True(b1.GetChild(1).gameObject.activeSelf);
		b1.GetComponent<UIToggle>().Toggle();
		Assert.False(b1.GetChild(1).gameObject.activeSelf);
	}

	static GameSetupManager Setup()
	{
		GameObject g = new GameObject("Setup");
		GameSetupManager setup = g.AddComponent<GameSetupManager>();
		CharacterAppearanceManager looks = g.AddComponent<CharacterAppearanceManager>();
		string[] names = { "Cat", "Dog", "Fox", "Owl" };
		looks.appearances = new CharacterAppearanceManager.CharacterAppearanceInfo[4];
		for (int i = 0; i < 4; i++)
			looks.appearances[i] = new CharacterAppearanceManager.CharacterAppearanceInfo { characterPrefab = EngineHost.CreatePrefab(names[i]), locked = i == 1 };
		return setup;
	}

	static GameObject CharacterScreen()
	{
		GameObject scr = EngineHost.CreatePrefab("Chars");
		for (int p = 1; p <= 2; p++)
		{
			GameObject slot = Child(scr, "P" + p);
			CharacterSelectionUI ui = slot.AddComponent<CharacterSelectionUI>();
			ui.playerID = p;
			ui.modelParent = Child(slot, "Model").transform;
			ui.warnLabel = Child(slot, "Warn").AddComponent<UILabel>();
			ui.instructionsLabel = Child(slot, "Info").AddComponent<UILabel>();
			ui.characterUITexture = slot.AddComponent<UITexture>();
			CharacterSelector cs = slot.AddComponent<CharacterSelector>();
			cs.selectionUI = ui;
			cs.selectorInfo.playerID = p;
		}
		return scr;
	}

	static Transform Named(string name)
	{
		return System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == name);
	}

	[Fact]
	public void PlayersPickModeAndCharactersThenTheLevelSpawnsThem()
	{
		Inputs();
		UIStack stack = Stack();
		GameSetupManager setup = Setup();
		EngineHost.RegisterScene("Menu", null);
		EngineHost.RegisterScene("Level1", () => Child(null, "Board", 5, 0).AddComponent<PiecesPanel>());
		GameObject menu = EngineHost.CreatePrefab("Menu");
		ActionSelectPlayers players = Child(menu, "Two").AddComponent<ActionSelectPlayers>();
		players.numberOfPlayers = 2;
		ActionSelectGameMode mode = Child(menu, "Mode").AddComponent<ActionSelectGameMode>();
		mode.gameMode = GameSetupManager.GameMode.Survival;
		mode.levelName = "Level1";
		mode.uiToActivate = CharacterScreen();
		Button(menu, "Play", 0, 0, players, mode);
		menu.AddComponent<UIControllerNavigable>().allowInteraction = true;
		stack.PushUI(menu);
		EngineHost.RunFrames(1);

		Press(Sys, ActionKeys.MenuSubmit);
		Assert.Equal(2, setup.numberOfPlayers);
		Assert.Equal(GameSetupManager.GameMode.Survival, setup.gameMode);
		Transform p1 = stack.currentUI.transform.GetChild(0), p2 = stack.currentUI.transform.GetChild(1);
		Assert.Equal("Press _USE_ to join", p1.GetChild(1).GetComponent<UILabel>().text);
		Press(0, ActionKeys.MenuSubmit);
		Assert.Equal("Press _USE_ to confirm", p1.GetChild(2).GetComponent<UILabel>().text);
		Move(0, 1, 0);
		Assert.Equal("Character locked", p1.GetChild(1).GetComponent<UILabel>().text);
		Press(0, ActionKeys.MenuSubmit);
		Move(0, 1, 0);
		Press(0, ActionKeys.MenuSubmit);
		EngineHost.RunFrames(1);
		Assert.Equal("Fox(Clone)", p1.GetChild(0).GetChild(0).name);
		Assert.Equal(1, p1.GetChild(0).childCount);
		Assert.Equal(Color.white, p1.GetComponent<UITexture>().color);
		Press(1, ActionKeys.MenuSubmit);
		Press(1, ActionKeys.MenuSubmit);
		Assert.Equal("Press _USE_ to start!", p2.GetChild(1).GetComponent<UILabel>().text);
		Press(1, ActionKeys.MenuSubmit);
		EngineHost.RunFrames(1);

		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.True(Named("Fox(Clone)").position == new Vector3(5, 0, 0));
		Assert.True(Named("Cat(Clone)").position == new Vector3(5, 0, 0));
	}

	[Fact]
	public void BackUnconfirmsLeavesAndWhenAllLeftPopsTheScreen()
	{
		Inputs();
		UIStack stack = Stack();
		Setup();
		GameObject below = stack.PushUI(EngineHost.CreatePrefab("Modes"));
		GameObject chars = stack.PushUI(CharacterScreen());
		EngineHost.RunFrames(1);
		UILabel warn = chars.transform.GetChild(0).GetChild(1).GetComponent<UILabel>(), info = chars.transform.GetChild(0).GetChild(2).GetComponent<UILabel>();
		Press(0, ActionKeys.MenuSubmit);
		Press(0, ActionKeys.MenuSubmit);
		Assert.Equal("", info.text);
		Press(0, ActionKeys.MenuBack);
		Assert.Equal("Press _USE_ to confirm", info.text);
		Press(0, ActionKeys.MenuBack);
		Assert.Equal("Press _USE_ to join", warn.text);
		Assert.Equal(chars, stack.currentUI);
		Press(0, ActionKeys.MenuBack);
		Assert.Equal(below, stack.currentUI);
	}

	[Fact]
	public void LevelSelectLocksLevelsAboveTheUnlockedOneAndStartsThePicked()
	{
		Inputs();
		UIStack stack = Stack();
		GameSetupManager setup = Setup();
		PlayerPrefs.SetInt("MaxUnlockedLevel", 2);
		foreach (string n in new[] { "Menu", "L1", "L2", "L3" }) EngineHost.RegisterScene(n, null);
		GameObject scr = EngineHost.CreatePrefab("Levels");
		for (int i = 1; i <= 3; i++)
		{
			GameObject b = Button(scr, "L" + i, 100 * i, 0).gameObject;
			ActionSelectGameMode a = b.AddComponent<ActionSelectGameMode>();
			a.levelIndex = i;
			OnClick(b, a);
		}
		scr.AddComponent<UISelectLevel>();
		scr.AddComponent<UIControllerNavigable>().allowInteraction = true;
		UIButton[] b3 = stack.PushUI(scr).GetComponentsInChildren<UIButton>();
		EngineHost.RunFrames(1);
		Assert.Equal(UIButtonColor.State.Disabled, b3[2].state);
		Move(Sys, 1, 0);
		Move(Sys, 1, 0);
		Assert.Equal(UIButtonColor.State.Hover, b3[1].state);
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.Equal("L2", Application.loadedLevelName);
		Assert.Equal(2, setup.levelIndex);
	}

	[Fact]
	public void PauseStopsTimeShowsThePauseScreenAndBackResumes()
	{
		UserInputManager inputs = Inputs();
		UIStack stack = Stack();
		GameObject scr = EngineHost.CreatePrefab("PauseMenu");
		Button(scr, "Resume", 0, 0);
		UIControllerNavigable nav = scr.AddComponent<UIControllerNavigable>();
		nav.allowInteraction = nav.shouldPauseGame = true;
		new GameObject("Pause").AddComponent<PauseInGame>().pauseUIPrefab = scr;
		GameObject hud = Child(null, "HUD");
		hud.AddComponent<UIDisableOnPause>();
		GameObject pause = Child(hud, "PauseButton");
		OnClick(pause, pause.AddComponent<ActionPauseGame>());
		EngineHost.RunFrames(1);

		pause.SendMessage("OnClick");
		EngineHost.RunFrames(1);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("PauseMenu(Clone)", stack.currentUI.name);
		Assert.False(hud.activeSelf);
		Assert.True(inputs.inputs.TrueForAll(u => u.useUIControls));
		Press(Sys, ActionKeys.MenuBack);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(stack.currentUI);
		Assert.True(hud.activeSelf);
		Assert.False(inputs.inputs[1].useUIControls);
		PauseInGame.Toggle();
		Assert.Equal(0f, Time.timeScale);
		PauseInGame.Toggle();
		Assert.Equal(1f, Time.timeScale);
	}

	static UISceneLoader Loader(GameObject parent, string tip = "HELP_MOVE")
	{
		GameObject g = Child(parent, "Loader");
		UISceneLoader l = g.AddComponent<UISceneLoader>();
		l.tipLabel = Child(g, "Tip").AddComponent<UnityEngine.UI.Text>();
		l.continueLabel = Child(g, "Continue").AddComponent<UnityEngine.UI.Text>();
		l.continueObject = l.continueLabel.gameObject;
		l.tipsKeys = new[] { tip };
		return l;
	}

	[Fact]
	public void LoaderFadesInShowsLoadingLoadsFadesOutAndTellsListeners()
	{
		EngineHost.RegisterScene("Menu", null);
		EngineHost.RegisterScene("Level1", () => new GameObject("Board"));
		UISceneLoader loader = Loader(null);
		loader.animator = loader.gameObject.AddComponent<Animator>();
		bool told = false;
		loader.levelLoadedListeners += () => told = true;
		GameObject play = Child(null, "Play");
		ActionLoadScene load = play.AddComponent<ActionLoadScene>();
		load.scene = "Level1";
		OnClick(play, load);
		EngineHost.RunFrames(1);

		play.SendMessage("OnClick");
		EngineHost.RunFrames(1);
		Assert.True(loader.loading);
		Assert.True(loader.animator.GetBool(UISceneLoader.hashed_TR_FadeIn));
		loader.OnFadeInCompleted();
		EngineHost.RunFrames(1);
		Assert.Equal("Loading...", loader.tipLabel.text);
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.NotNull(Named("Board"));
		Assert.True(loader.animator.GetBool(UISceneLoader.hashed_TR_FadeOut));
		Assert.False(told);
		loader.OnFadeOutCompleted();
		EngineHost.RunFrames(1);
		Assert.True(told);
		Assert.Null(Named("Loader"));
	}

	[Fact]
	public void LoaderWithATipWaitsPausedForSubmit()
	{
		EngineHost.RegisterScene("Menu", null);
		EngineHost.RegisterScene("Level2", () => Inputs(2, false));
		UISceneLoader loader = Loader(null);
		EngineHost.RunFrames(1);
		loader.LoadSpecificScene("Level2", true);
		Assert.Equal("Walk into a piece to push it", loader.tipLabel.text);
		EngineHost.RunFrames(2);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(loader.continueObject.activeSelf);
		Assert.Equal("Press to continue", loader.continueLabel.text);
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Named("Loader"));
	}

	[Fact]
	public void ActionsLoadNextCurrentOrIndexedSceneMainMenuRetryAndQuit()
	{
		int level1 = 0;
		EngineHost.RegisterScene("MainMenu", null);
		EngineHost.RegisterScene("Level1", () => level1++);
		EngineHost.RegisterScene("Level2", null);
		ActionLoadScene a = new GameObject("A").AddComponent<ActionLoadScene>();
		a.loadNextScene = true;
		a.Act();
		Assert.Equal(1, Application.loadedLevel);
		a.Act();
		Assert.Equal(1, Application.loadedLevel);
		new GameObject("B").AddComponent<ActionLoadScene>().Act();
		Assert.Equal(2, level1);
		LevelManager.UpdateLastLevelPlayed();
		a = new GameObject("C").AddComponent<ActionLoadScene>();
		a.useIndex = true;
		a.sceneIndex = 2;
		a.Act();
		Assert.Equal("Level2", Application.loadedLevelName);
		new GameObject("M").AddComponent<LoadMainMenu>().LoadMenu();
		Assert.Equal(0, Application.loadedLevel);
		GameObject prefab = EngineHost.CreatePrefab("LoaderPrefab");
		Loader(prefab);
		a = new GameObject("D").AddComponent<ActionLoadScene>();
		a.reloadScene = true;
		a.loaderPrefab = prefab;
		a.Act();
		EngineHost.RunFrames(1);
		Assert.Equal(3, level1);
		new GameObject("Exit").AddComponent<ExitOnClick>().SendMessage("OnClick");
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void IntroSkipsOnASecondPressWhileTheWarningShows()
	{
		Inputs();
		new GameObject("Board").AddComponent<PiecesPanel>();
		new GameObject("Level").AddComponent<LevelManager>();
		GameObject warn = Flag("Warn", true), skipped = Flag("Skipped");
		GameObject g = Child(null, "Intro");
		g.SetActive(false);
		SkipIntroOnButtonPressed skip = g.AddComponent<SkipIntroOnButtonPressed>();
		skip.warningObject = warn;
		skip.skipEvents.AddListener(Act<ActionActivateGameObject>(g, skipped).Act);
		g.SetActive(true);
		EngineHost.RunFrames(1);
		Assert.False(warn.activeSelf);

		Press(0, ActionKeys.Use);
		Assert.True(warn.activeSelf);
		EngineHost.RunSeconds(2.1f);
		Assert.False(warn.activeSelf);
		Press(1, ActionKeys.Use);
		Press(1, ActionKeys.Use);
		Assert.True(skipped.activeSelf);
		Assert.Null(g.GetComponent<SkipIntroOnButtonPressed>());
	}

	[Fact]
	public void VersionUpdaterRunsTheEventsUpToThisBuildOnce()
	{
		GameObject done = Flag("Done"), old = Flag("Old"), future = Flag("Future"), none = Flag("None");
		for (int run = 0; run < 2; run++)
		{
			GameObject g = Child(null, "Updater");
			VersionUpdater u = g.AddComponent<VersionUpdater>();
			u.eventsByVersion = new VersionUpdater.VersionToEvents[2];
			u.eventsByVersion[0] = new VersionUpdater.VersionToEvents { version = 0, majorRevision = 9, events = new UnityEngine.Events.UnityEvent() };
			u.eventsByVersion[0].events.AddListener(Act<ActionActivateGameObject>(g, old).Act);
			u.eventsByVersion[1] = new VersionUpdater.VersionToEvents { version = 1, minorRevision = 1, events = new UnityEngine.Events.UnityEvent() };
			u.eventsByVersion[1].events.AddListener(Act<ActionActivateGameObject>(g, future).Act);
			u.completedEvents.AddListener(Act<ActionActivateGameObject>(g, done).Act);
			u.noUpdateNeededEvents.AddListener(Act<ActionActivateGameObject>(g, none).Act);
			EngineHost.RunFrames(4);
			Assert.Equal(run == 0, done.activeSelf && old.activeSelf);
			Assert.Equal(run == 1, none.activeSelf);
			Assert.False(future.activeSelf);
			done.SetActive(false);
			old.SetActive(false);
		}
	}

	static string Label(GameObject grid, int row, int child = 1)
	{
		return grid.transform.GetChild(row).GetChild(child).GetComponent<UILabel>().text;
	}

	[Fact]
	public void ControlsMenuRemapsKeysSwitchesToGamepadSavesAndRestores()
	{
		Inputs();
		GameObject mb = EngineHost.CreatePrefab("MapButton");
		GameObject al = Child(mb, "Action"), el = Child(mb, "Element");
		mb.AddComponent<UIButton>();
		UIMappingButton m = mb.AddComponent<UIMappingButton>();
		m.actionLabel = al.AddComponent<UILabel>();
		m.elementLabel = el.AddComponent<UILabel>();
		GameObject scr = Child(null, "Controls");
		scr.SetActive(false);
		UIMenuController menu = scr.AddComponent<UIMenuController>();
		InputsControllerForPlayer icp = scr.AddComponent<InputsControllerForPlayer>();
		icp.menuController = menu;
		icp.mappingButtonPrefab = icp.axisPrefab = mb;
		GameObject ps = Button(scr, "Player", 0, 100).gameObject, cs = Button(scr, "Type", 0, 50).gameObject, grid = Child(scr, "Grid");
		icp.playerSelector = ps.AddComponent<UIOptionsSelector>();
		icp.playerLabel = ps.AddComponent<UILabel>();
		icp.controllerTypeSelector = cs.AddComponent<UIOptionsSelector>();
		icp.controllerTypeLabel = cs.AddComponent<UILabel>();
		icp.buttonsGrid = grid.AddComponent<UIGrid>();
		icp.buttonsGrid.maxPerLine = 1;
		icp.buttonsGrid.cellHeight = 50;
		scr.SetActive(true);
		EngineHost.RunFrames(1);

		Assert.Equal(5, grid.transform.childCount);
		Assert.Equal("Jump", Label(grid, 2, 0));
		Assert.Equal("Player 1", icp.playerLabel.text);
		Assert.Equal("Keyboard", icp.controllerTypeLabel.text);
		Move(Sys, 1, 0);
		Assert.Equal("Player 2", icp.playerLabel.text);
		Move(Sys, -1, 0);
		Assert.Equal("Player 1", icp.playerLabel.text);
		for (int i = 0; i < 4; i++) Move(Sys, 0, -1);
		Press(Sys, ActionKeys.MenuSubmit);
		Assert.Equal("...", Label(grid, 2));
		InputHost.PressElement(ControllerType.Keyboard, 0, 44, "Space");
		EngineHost.RunFrames(2);
		Assert.Equal("Space", Label(grid, 2));
		scr.SetActive(false);

		Player p0 = ReInput.players.GetPlayer(0);
		p0.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
		ReInput.userDataStore.Load();
		InputHost.ConnectJoystick(0);
		scr.SetActive(true);
		EngineHost.RunFrames(1);
		Assert.Equal("Space", Label(grid, 2));
		icp.RestoreToDefaultsForCurrentPlayer();
		Assert.Equal("-", Label(grid, 2));
		Move(Sys, 0, -1);
		Move(Sys, 1, 0);
		Assert.Equal("Gamepad", icp.controllerTypeLabel.text);
		Assert.Equal(1, PlayerPrefs.GetInt("CTYPE_0"));
		for (int i = 0; i < 3; i++) Move(Sys, 0, -1);
		Press(Sys, ActionKeys.MenuSubmit);
		InputHost.PressElement(ControllerType.Joystick, 0, 3, "Button A");
		EngineHost.RunFrames(2);
		Assert.Equal("Button A", Label(grid, 2));
	}

	[Fact]
	public void AdjustControlsOpensRewiredControlMapperAndClosesIt()
	{
		Inputs();
		Rewired.UI.ControlMapper.ControlMapper mapper = EngineHost.CreatePrefab("Mapper").AddComponent<Rewired.UI.ControlMapper.ControlMapper>();
		GameObject g = Child(null, "Adjust");
		g.SetActive(false);
		g.AddComponent<AdjustControlsParentUI>().controlMapperPrefab = mapper;
		g.SetActive(true);
		mapper = Object.FindObjectOfType<Rewired.UI.ControlMapper.ControlMapper>();
		Assert.True(mapper.isOpen);
		Assert.Equal(Object.FindObjectOfType<InputManager>(), mapper.rewiredInputManager);
		g.SetActive(false);
		EngineHost.RunFrames(1);
		Assert.Null(Object.FindObjectOfType<Rewired.UI.ControlMapper.ControlMapper>());
	}
}

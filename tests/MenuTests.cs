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
	internal static UserInputManager Inputs(int players = 2)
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
		EngineHost.RunFrames(1);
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
	internal static UIButton Button(GameObject parent, string name, float x, float y, IAction action = null)
	{
		GameObject g = Child(parent, name, x, y);
		UIButton b = g.AddComponent<UIButton>();
		if (action != null)
		{
			ActionTriggererOnCondition t = g.AddComponent<ActionTriggererOnCondition>();
			t.condition = g.AddComponent<ConditionClickOnObject>();
			t.actions = new[] { action };
		}
		return b;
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
}

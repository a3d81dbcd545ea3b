/*
 * Drives stick-and-button navigation over the UIButton children of this object. When enabled, it
 * pauses the parent navigable, picks a user input and collects the enabled child buttons,
 * selecting the first if none is selected. Each frame it turns the stick into a direction and
 * moves the selection once per direction change. Submit and back fire on release, but only if the
 * press was also seen here. Selection changes broadcast OnSelect false and then true to the button
 * and its children, which enables the selectors and help items under it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UINavigable controlls for Menu controller. Uses JoyStick and Ratched inputs scheme.
/// </summary>
public class UIMenuController : MonoBehaviour {

    public UIControllerNavigable parentControllerNavigable;

    protected int mPlayerID;
    public int playerID {
        get {
            return mPlayerID;
        }
        set {
            mPlayerID = value;
            // The manager is queried with playerID + 1, the same offset OnEnable uses when
            // useDefaultUser is off.
            userInput = UserInputManager.instance.UserInputForID(mPlayerID + 1);
        }
    }

    protected UserInput userInput;

    public UIMenuContainer container;

    [HideInInspector]
    [SerializeField]
    protected bool mStopInteraction = false;
    [HideInInspector]
    public bool stopInteraction {
        get {
            return mStopInteraction;
        }
        set {
            if (mStopInteraction == value) {
                return;
            }

            mStopInteraction = value;
            // Any toggle also clears canClick, so a release arriving right after interaction
            // resumes is ignored until a fresh press.
            canClick = false;
        }
    }

    protected UIButton mSelected;
    public UIButton selected {

        get {
            return mSelected;
        }

        set {
            if (mSelected == value) {
                return;
            }

            if (mSelected != null) {

                // The select sound plays only when leaving an existing selection, so the first
                // automatic selection is silent.
                if (audio != null) {
                    audio.PlayOneShot(selectOptionClip);
                }

                mSelected.gameObject.BroadcastMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            }

            mSelected = value;

            if (mSelected != null) {
                mSelected.gameObject.BroadcastMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public bool useDefaultUser = true;

    protected List<UIButton> buttons = new List<UIButton>();
    protected bool canClick;

    protected AudioSource audio;
    public AudioClip selectOptionClip;
    public AudioClip clickOptionClip;

    void Start() {
        // OnEnable runs before Start and may already have chosen a selection; this re-sends
        // OnSelect true to it.
        if (selected != null) {
            selected.gameObject.BroadcastMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }

        audio = GetComponent<AudioSource>();
    }

    void OnEnable() {

        if (parentControllerNavigable == null) {
            parentControllerNavigable = UIControllerNavigable.current;
        }

        // The parent stays paused while this menu is active; MenuBack hands control back to it.
        if (parentControllerNavigable != null) {
            parentControllerNavigable.stopInteraction = true;
        }

        if (useDefaultUser) {
            userInput = UserInputManager.instance.DefaultUIUserInput();
        } else {
            userInput = UserInputManager.instance.UserInputForID(playerID + 1);
        }

        UpdateButtons();
    }

    public void UpdateButtons() {
        // Passing false skips inactive objects; this object's own UIButton and disabled buttons
        // are left out by the loop below.
        UIButton[] temp = gameObject.GetComponentsInChildren<UIButton>(false);

        buttons.Clear();
        // Resetting lastDirection lets a stick that is already held move the selection on the next
        // frame.
        lastDirection = Directions.None;
        canClick = false;

        if (temp.Length > 0) {

            for (int i = 0; i < temp.Length; i++) {
                UIButton button = temp[i];
                if (button.enabled && button.transform != transform) {
                    buttons.Add(temp[i]);
                }
            }

            if (selected == null && buttons.Count > 0) {
                selected = buttons[0];
            }
        }
    }

	void Update () {
        if (userInput == null) {
            return;
        }

        if (stopInteraction) {
            return;
        }

        if (selected != null) {
            UIMappingButton mappingButton = selected.GetComponent<UIMappingButton>();

            // While the selected mapping button is polling, navigation and submit/back are
            // skipped, so the input being captured isn't also a menu action.
            if (mappingButton != null && mappingButton.polling) {
                return;
            }
        }

        OnJoystickEvent(DirectionUtilities.VectorToDirection(userInput.directionalInput));

        if (userInput.GetButtonDown(ActionKeys.MenuSubmit)) {
            OnKeyEvent(ActionKeys.MenuSubmit, KeyState.Down);
        } else if (userInput.GetButtonUp(ActionKeys.MenuSubmit)) {
            OnKeyEvent(ActionKeys.MenuSubmit, KeyState.Up);
        } 

        if (userInput == null) {
            // event causes user change. Start has been pressed
            return;
        }
        if (userInput.GetButtonDown(ActionKeys.MenuBack)) {
            OnKeyEvent(ActionKeys.MenuBack, KeyState.Down);
        } else if (userInput.GetButtonUp(ActionKeys.MenuBack)) {
            OnKeyEvent(ActionKeys.MenuBack, KeyState.Up);
        }
	}

    protected Directions lastDirection = Directions.None;
    protected void OnJoystickEvent(Directions direction) {
        if (direction == lastDirection) {
            return;
        }

        lastDirection = direction;

        if (direction == Directions.None) {
            return;
        }

        Vector3 v = direction.DirectionToVector();
        // The direction's x and z become x and y, so a vector (0,0,1) is passed as (0,1,0) and
        // compared with button positions on the x and y axes.
        SelectNext(new Vector2(v.x, v.z));
    }

    protected void OnKeyEvent(ActionKeys actionKey, KeyState keyState) {
        if (keyState == KeyState.Pressed) {
            return;
        }

        // Actions fire on key release, and only once a key-down has been seen since canClick was
        // last cleared; e.g. submit pressed in a previous menu and released here does nothing.
        if (canClick && keyState == KeyState.Up) {

            switch (actionKey) {
                case ActionKeys.MenuBack:
                    // If the container shows this menu, it closes it; otherwise control returns to
                    // the parent navigable and this controller disables itself.
                    if (container != null && container.currentMenu == gameObject) {
                        container.CloseCurrentMenu();
                    } else if (parentControllerNavigable != null) {
                        parentControllerNavigable.stopInteraction = false;
                        enabled = false;
                    }
                    break;

                case ActionKeys.MenuSubmit:
                    // A custom action replaces ClickCurrent entirely, so no click sound or OnClick
                    // message is sent.
                    if (customClickAction != null) {
                        customClickAction(this);
                    } else {
                        ClickCurrent();
                    }
                    break;
            }

        } else if (keyState == KeyState.Down) {
            canClick = true;
        }
    }

    public void SelectNext(Vector3 direction) {

        if (selected == null && buttons.Count > 0) {
            selected = buttons[0];
        }

        UIButton newSelection = null;

        float dist = float.MaxValue;

        for (int i = 0; i < buttons.Count; i++) {

            UIButton temp = buttons[i];

            if (selected == temp) {
                continue;
            }

            if (temp == null || selected == null) {
                continue;
            }

            Vector3 delta = temp.transform.position - selected.transform.position;
            // For a unit direction, a candidate must lie within about 72.5 degrees (cosine 0.3),
            // and the closest by squared distance wins; e.g. moving right from (0,0), a button at
            // (10,5) gives dot 0.89 and qualifies, while one at (0,10) gives 0 and does not.
            float minDot = 0.3f;

            float dot = Vector3.Dot(delta.normalized, direction);

            if (dot >= minDot && delta.sqrMagnitude < dist) {
                newSelection = temp;
                dist = delta.sqrMagnitude;
            }

        }

        if (newSelection != null) {
            // The current button is skipped in the loop, so a successful move always clears
            // canClick and the next submit needs a new press.
            canClick = selected == newSelection;
            selected = newSelection;
        }
    }

    /// <summary>
    /// Clicks the current selected option
    /// </summary>
    public void ClickCurrent() {
        if (selected != null) {

            if (audio != null) {
                audio.PlayOneShot(clickOptionClip);
            }

            selected.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    public System.Action<UIMenuController> customClickAction;

    /// <summary>
    /// Called when potential user enables user input stock (AB/ South)
    /// </summary>
    public void OnClick() {
        enabled = true;
    }
}

/*
 * Steps an option index left/right or up/down with the stick while its button is selected. Awake
 * disables it, and OnSelect enables or disables it. Each new push moves the index by one, wrapping
 * or clamping as canCycle says, and a change notifies selectedListeners and then selectEvent.
 */
using UnityEngine;

public class UIOptionsSelector : MonoBehaviour {

    protected UserInput mUserInput;
	public UserInput userInput {
		get {
			return mUserInput;
		}
		set {
			if (mUserInput == value) {
				return;
			}

			mUserInput = value;
		}
	}

    protected int mCurrentIndex = 0;
    public int currentIndex {
        get {
            return mCurrentIndex;
        }
        set {
            // The comparison uses the raw value, before wrapping or clamping.
            if (value == currentIndex) {
                return;
            }

            int index = value;

            if (canCycle) {
                if (numberOfOptions > 0) {
                    // With 3 options, -1 wraps to 2 and 3 wraps to 0; any negative index goes to
                    // the last option.
                    if (index < 0) {
                        index = numberOfOptions - 1;
                    } else if (index >= numberOfOptions) {
                        index = value % numberOfOptions;
                    }
                }
            } else {
                // With zero options, the clamp range becomes 0 to 0.
                index = Mathf.Clamp(index, 0, Mathf.Max(numberOfOptions - 1, 0));
            }

            if (mCurrentIndex != index && selectedListeners != null) {
                // Listeners get the new index while currentIndex still returns the old one.
                selectedListeners(this, index);
            }

            bool changed = mCurrentIndex != index;
            mCurrentIndex = index;

            if (changed) {
                selectEvent.Invoke();
            }
        }
    }

    public bool horizontal = true;
    public int numberOfOptions = 1;

    public bool canCycle = true;

    public delegate void OnOptionSelected(UIOptionsSelector selector, int current);

    public UnityEngine.Events.UnityEvent selectEvent;
    public OnOptionSelected selectedListeners;

    void Awake() {
        enabled = false;
    }

	void OnEnable () {
        // Starting at -1 means a stick already held left when enabled is ignored until released,
        // while one held right steps at once.
        previousDirection = -1;

        if (userInput == null) {
            userInput = UserInputManager.instance.DefaultUIUserInput();
        }
	}

    void OnSelect(bool selected) {
        enabled = selected;
    }

    protected int previousDirection;

	void Update () {
        if (userInput == null) {
            return;
        }

        OnJoystickEvent(userInput.directionalInput);
    }
    
    protected void OnJoystickEvent(Vector3 direction) {
        int change = 0;

        if (horizontal) {
            // Rounding means the stick must pass half deflection to count as a step.
            change = Mathf.RoundToInt(direction.x);
        } else {
            change = Mathf.RoundToInt(direction.z);
        }

        // The same sign as last frame means the stick is held, so no repeat; returning to 0 or
        // reversing allows the next step.
        if (previousDirection * change > 0) {
            return;
        }

        previousDirection = change;

        currentIndex = currentIndex + change;
    }

    void OnDisable() {
        // Clearing the input makes the next OnEnable take the default UI input again.
        userInput = null;
    }
}

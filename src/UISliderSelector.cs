/*
 * Moves a UISlider continuously with the stick while its button is selected. Awake disables it,
 * OnSelect toggles it, and OnDisable drops the input so the next enable takes the default UI
 * input.
 */
using UnityEngine;

public class UISliderSelector : MonoBehaviour {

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

    public UISlider slider;

    public bool horizontal = true;

    public float changeSpeed = 0.5f;
	
	void Awake () {
        enabled = false;
    }

    void OnEnable() {
        if (userInput == null) {
            userInput = UserInputManager.instance.DefaultUIUserInput();
        }
    }

    void OnSelect(bool selected) {
        enabled = selected;
    }

    protected float previousDirection;

    void Update() {
        if (userInput == null || slider == null) {
            return;
        }

        OnJoystickEvent(userInput.directionalInput);
    }

    protected void OnJoystickEvent(Vector3 direction) {
        float change = 0;

        if (horizontal) {
            change = direction.x;
        } else {
            change = direction.z;
        }

        previousDirection = change;

        // Unscaled time keeps it working while the game is paused; e.g. full deflection 1.0 at
        // changeSpeed 0.5 moves the value by 0.5 per second.
        slider.value += change * Time.unscaledDeltaTime * changeSpeed;
    }

    void OnDisable() {
        userInput = null;
    }
}

/*
 * Fires Act once an action key has been held longer than secondsToWait, and can show the progress
 * on a slider. With useUI on (the default), Update polls every input in the manager's array each
 * frame and passes the held time to OnKeyPressed. With useUI off, Start subscribes to key
 * listeners instead and disables the component, so Update never polls. OnKeyPressed ignores other
 * keys, sets the slider to the held fraction and, once it has acted, may disable itself and
 * unsubscribe.
 */
using UnityEngine;

public class ActionTriggererOnLongPress : ActionTriggerer {
    public ActionKeys actionKey;

    public float secondsToWait = 1;

    /// <summary>
    /// Reset to zero by InitializeAction.
    /// </summary>
    protected float mSeconds;
    public float seconds {
        get {
            return mSeconds;
        }
        protected set {
            mSeconds = value;
        }
    }

    public UserInput userInput;
    public bool useAnyInput;
    public bool useUIInput;
    public bool useInGameInput;

    public bool disableOnAct = true;

    public bool useUI = true;

    public UISlider sliderToUpdate;

    void Start(){
        if(!useUI){
            Subscribe();
            // Disabling stops Update, so in this mode events come only through the subscribed
            // listeners.
            enabled = false;
        }
    }

    void OnDestroy() {
        Unsubscribe();
    }

    public override void InitializeAction (){
        base.InitializeAction();
        seconds = 0;
    }

    void Update () {
        UserInput[] inputs = UserInputManager.instance.inputsArray;
        foreach(UserInput input in inputs){
            if(input == null)
                continue;

            // A held button reports how long it has been down; for example, with secondsToWait 1,
            // half a second held sets the slider to 0.5. A release reports 0, which empties the
            // slider and cannot trigger.
            if(input.GetButton(actionKey))
                OnKeyPressed(actionKey, KeyState.Pressed, input.GetButtonTimePressed(actionKey));
            else if(input.GetButtonUp(actionKey))
                OnKeyPressed(actionKey, KeyState.Pressed, 0);
        }
    }

    protected void OnKeyPressed(ActionKeys actionKey_, KeyState keyState, float downTime){
        if(actionKey_ != actionKey)
            return;

        if(sliderToUpdate != null){
            sliderToUpdate.value = downTime / secondsToWait;
        }

        // The comparison is strict, so a hold of exactly secondsToWait does not fire yet.
        if(downTime > secondsToWait){
            Act ();
            if(disableOnAct){
                // Both paths are shut off: disabling stops the Update polling and Unsubscribe
                // removes the listener path.
                enabled = false;
                Unsubscribe();
            }
        }
    }

    public void Subscribe(){
        int length = 0;
        if(useAnyInput){
            System.Collections.Generic.List<UserInput> inputs = UserInputManager.instance.inputs;
            for(int i = 0; i < inputs.Count; i++){
                UserInput input = inputs[i];

                if((useInGameInput && !input.useUIControls) || (useUIInput && input.useUIControls)){
                    inputs[i].keyListeners += OnKeyPressed;
                    length++;
                }
            }
        }
        else {
            if(userInput == null)
                userInput = UserInputManager.instance.LastInputUsed();

            if(userInput != null){
                userInput.keyListeners += OnKeyPressed;
                length++;
            }
        }
    }

    protected void Unsubscribe(){
        // The manager check lets this run during teardown; an assigned or fallback userInput is
        // unsubscribed in either mode.
        if(useAnyInput && UserInputManager.instance != null){
            System.Collections.Generic.List<UserInput> inputs = UserInputManager.instance.inputs;
            for(int i = 0; i < inputs.Count; i++){
                inputs[i].keyListeners -= OnKeyPressed;
            }
        }
        if(userInput != null){
            userInput.keyListeners -= OnKeyPressed;
        }
    }
}

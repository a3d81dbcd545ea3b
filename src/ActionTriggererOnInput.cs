/*
 * Fires the inherited Act when one of the configured action keys arrives from input sources this
 * component listens to. Start subscribes OnKeyPressed to the keyListeners of one or more UserInput
 * objects. These are either every managed input whose UI or in-game mode matches the flags, or a
 * single input: the assigned one, or else the last one used. OnKeyPressed filters events by key
 * state, or in click mode needs a Down and then an Up of the same key. When disableOnAct is set, a
 * match unsubscribes before acting, so the trigger fires once; OnDestroy also unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Action Triggerers/Input")]
public class ActionTriggererOnInput : ActionTriggerer {
    public ActionKeys[] actionKeys = new ActionKeys[0];

    public KeyState statesToTrigger;

    public UserInput userInput;

    public bool useAnyInput;

    public bool useUIInput;

    public bool useInGameInput;

    public bool disableOnAct = true;

    public bool useClick;

    protected ActionKeys[] lastKeys = new ActionKeys[0];
    protected ActionKeys lastKey;

    void Start(){
        Subscribe();
    }

    void OnDestroy() {
        Unsubscribe();
    }

    protected void OnKeyPressed(ActionKeys actionKey, KeyState keyState, float downTime){
        // The state filter passes only when every bit of keyState is also set in the
        // statesToTrigger mask; click mode skips this filter and does its own check below.
        if((keyState & statesToTrigger) != keyState && !useClick){
            return;
        }

        // Click mode needs Down then Up of the same key. For example, Down A only records A as
        // lastKey and returns, a later Pressed A returns, and only Up A goes on to the key match.
        if(useClick){
            if(lastKey != actionKey){
                if(keyState == KeyState.Down)
                    lastKey = actionKey;
                return;
            }
            else {
                if(keyState != KeyState.Up)
                    return;
            }
        }

        for(int i = 0; i < actionKeys.Length; i++){
            if(actionKeys[i] == actionKey){
                // Listeners are removed before Act runs, so nothing the action does can deliver
                // another key event to this handler.
                if(disableOnAct)
                    Unsubscribe();

                Act ();

                return;
            }
        }

        // Reached only for keys not in actionKeys; the key becomes lastKey, so in click mode its
        // next Up is not treated as a fresh key.
        lastKey = actionKey;
    }

    public void Subscribe(){
        // Clearing lastKey means click mode needs a new Down after each subscription.
        lastKey = ActionKeys.None;
        int length = 0;
        if(useAnyInput){
            List<UserInput> inputs = UserInputManager.instance.inputs;
            for(int i = 0; i < inputs.Count; i++){
                UserInput input = inputs[i];

                // An input is used when in-game input is wanted and it is not in UI mode, or when
                // UI input is wanted and it is in UI mode; with both flags off, nothing
                // subscribes.
                if((useInGameInput && !input.useUIControls) || (useUIInput && input.useUIControls)){
                    input.keyListeners += OnKeyPressed;
                    length++;
                }
            }
        }
        else {
            // The fallback input is stored in userInput, so Unsubscribe can later remove the
            // listener from the same object.
            if(userInput == null)
                userInput = UserInputManager.instance.LastInputUsed();

            if(userInput != null){
                userInput.keyListeners += OnKeyPressed;

                length++;
            }
        }

        // One slot per subscribed input, each starting at None.
        lastKeys = new ActionKeys[length];
        for(int i = 0; i < length; i++){
            lastKeys[i] = ActionKeys.None;
        }
    }

    protected void Unsubscribe(){
        // The manager check lets this run during teardown after the manager is gone; an assigned
        // userInput is unsubscribed in either mode.
        if(useAnyInput && UserInputManager.instance != null){
            List<UserInput> inputs = UserInputManager.instance.inputs;
            for(int i = 0; i < inputs.Count; i++){
                inputs[i].keyListeners -= OnKeyPressed;
            }
        }
        if(userInput != null){
            userInput.keyListeners -= OnKeyPressed;
        }
    }
}

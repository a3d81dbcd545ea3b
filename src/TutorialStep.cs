/*
 * Runs one tutorial step: shows an intro message, places preset pieces, arms a condition triggerer
 * that ends the step, and briefly freezes player input. Awake disables the finish triggerer, so it
 * cannot fire before Initialize arms it. With a start delay, Initialize schedules itself to run
 * again later and does its setup then. EndStep finalizes the triggerer and notifies endListeners
 * with this step.
 */
using UnityEngine;
using System.Collections;

public class TutorialStep : MonoBehaviour {
    public delegate void TutorialStepEvent(TutorialStep step);

    public string introMessage = string.Empty;
    public float messageSeconds = 5.0f;

    /// <summary>
    /// Grid cell plus piece type and item, passed as given to PieceCreator.CreatePieceAt.
    /// </summary>
    [System.Serializable]
    public struct PieceDropInfo {
        public int x;
        public int y;
        public Piece.PieceType pieceType;
        public Piece.PieceItem pieceItem;
    }

    [SerializeField]
    public PieceDropInfo[] pieceDropInfos = new PieceDropInfo[0];
    public float startDelay = 0;

    public float stopSecondsAtStart = 2;
    public ActionTriggererOnCondition finishActionTriggerer;

    protected PieceCreator creator;

    public TutorialStepEvent endListeners;

    void Awake() {
        if(finishActionTriggerer != null){
            finishActionTriggerer.enabled = false;
        }
    }

    public virtual void Initialize(){
        HelpWidgetUI.ShowHelpMessage(introMessage, messageSeconds);

        // The message shows at once. startDelay is then zeroed, so the later re-entry from
        // InitializeWithDelay takes the setup branch, and any later Initialize call runs with no
        // delay.
        if(startDelay > 0){
            StartCoroutine(InitializeWithDelay(startDelay));
            startDelay = 0;
        }
        else {
            // Create default pieces
            creator = GameObject.FindObjectOfType<PieceCreator>();
            for(int i = 0; i < pieceDropInfos.Length; i++){
                PieceDropInfo info = pieceDropInfos[i];
                creator.CreatePieceAt(info.x, info.y, info.pieceType, info.pieceItem, null);
            }

            if(finishActionTriggerer != null){
                finishActionTriggerer.InitializeAction();
                // EndStep is removed before it is added, so calling Initialize again does not
                // register it twice.
                finishActionTriggerer.actionEvents.RemoveListener(EndStep);
                finishActionTriggerer.actionEvents.AddListener(EndStep);
            }

            if(stopSecondsAtStart > 0){
                StartCoroutine(LockCharacter(stopSecondsAtStart));
            }
        }
    }

    public virtual IEnumerator InitializeWithDelay(float seconds){
        yield return new WaitForSeconds(seconds);

        Initialize();
    }

    protected IEnumerator LockCharacter(float seconds){
        // The same player array is used to lock and unlock, so players added during the wait are
        // not touched.
        PlayerActionManager[] players = PlayerActionManager.GetPlayers();
        UserInputManager inputManager = UserInputManager.instance;

        if(inputManager == null)
            yield break;

        for(int i = 0; i < players.Length; i++){
            UserInput input = inputManager.UserInputForID(players[i].playerID, false);
            if(input != null)
                input.enabled = false;
        }
        
        yield return new WaitForSeconds(seconds);

        // Unity's null comparison also catches a manager destroyed during the wait; the inputs
        // then stay disabled.
        if(inputManager == null)
            yield break;

        for(int i = 0; i < players.Length; i++){
            UserInput input = inputManager.UserInputForID(players[i].playerID, false);
            if(input != null)
                input.enabled = true;
        }
        for(int i = 0; i < players.Length; i++){
            // After unlocking, each player's move controller has shouldGoOnTop cleared.
            if(players[i].playerMoveController != null)
                players[i].playerMoveController.shouldGoOnTop = false;
        }
    }

    public virtual void EndStep(){
        if(finishActionTriggerer != null){
            // The triggerer is finalized before the listeners run.
            finishActionTriggerer.FinalizeAction();
        }

        if(endListeners != null)
            endListeners(this);
    }
}

/*
 * After a versus match, plays win and lose animation triggers on the two player animators and,
 * secondsToEnable later, fires a triggerer once. SetWinner starts the timer and enables the
 * component; Update acts once the time has passed and then disables itself.
 */
using UnityEngine;

public class VersusResultsScenery : MonoBehaviour {
    /// <summary>
    /// The hashes are computed once for all instances.
    /// </summary>
    static public int hashed_TR_Win = Animator.StringToHash("TR_Win");
    static public int hashed_TR_Lose = Animator.StringToHash("TR_Lose");

    public Animator animatorP1;
    public Animator animatorP2;

    protected float timeToEnable;

    public float secondsToEnable = 1;

    public ActionTriggerer triggerer;

    // Update is called once per frame
    void Update () {
        // Unscaled time lets the delay pass even while the game is paused.
        if(Time.unscaledTime > timeToEnable){
            triggerer.Act();
            enabled = false;
        }
    }

    public void SetWinner(int playerId){
        timeToEnable = Time.unscaledTime + secondsToEnable;
        enabled = true;

        // Any ID other than 1 counts as a win for player 2.
        if(playerId == 1){
            if(animatorP1 != null)
                animatorP1.SetTrigger(hashed_TR_Win);
            if(animatorP2 != null)
                animatorP2.SetTrigger(hashed_TR_Lose);
        }
        else {
            if(animatorP1 != null)
                animatorP1.SetTrigger(hashed_TR_Lose);
            if(animatorP2 != null)
                animatorP2.SetTrigger(hashed_TR_Win);
        }
    }
}

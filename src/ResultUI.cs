/*
 * Counts the shown score from its current value up to ScoreManager's current score at changeSpeed
 * units per second, e.g. 2500 at 1000 per second takes about 2.5 seconds. It then shows the rank,
 * as "-" when RankForScore gives -1, and fires the actionTriggerer.
 */
using System.Collections;
using UnityEngine;

public class ResultUI : MonoBehaviour {
    protected float mTargetValue;
    protected float currentValue;
    
    public UILabel scoreLabel;
    public UILabel userNameLabel;

    protected ScoreManager scoreManager;
    
    public ActionTriggerer actionTriggerer;
    
    public UILabel rankLabel;
    
    public float changeSpeed = 1000f;

    protected float targetValue {
        get {
            return mTargetValue;
        }
        set {
            if (value != currentValue) {
                scoreLabel.gameObject.SetActive(true);
            }
            
            mTargetValue = value;
            scoreLabel.gameObject.SetActive(targetValue != 0f || targetValue != currentValue);
        }
    }
    
    void Start() {
        StartCountUp();
    }
    
    void OnDestroy() {
        StopAllCoroutines();
    }
    
    IEnumerator UpdateCount() {
        scoreManager = FindObjectOfType<ScoreManager>();
        if (scoreManager == null) {
            yield break;
        }
        
        targetValue = scoreManager.currentScore;
        
        scoreLabel.gameObject.SetActive(true);
        scoreLabel.text = "0";

        while (currentValue != targetValue) {
            currentValue = Mathf.MoveTowards(currentValue, targetValue, Time.deltaTime * changeSpeed);
            if (targetValue == currentValue && targetValue == 0f) {
                scoreLabel.gameObject.SetActive(false);
            } else {
                // Displays the absolute value of the truncated integer.
                scoreLabel.text = Mathf.Abs((int)currentValue).ToString();
            }
            yield return null;
        }
        
        if (rankLabel != null) {
            int rank = scoreManager.RankForScore((int)targetValue);

            if (rank == -1) {
                rankLabel.text = "-";
            } else {
                rankLabel.text = rank.ToString();
            }
        }
        
        if (actionTriggerer != null) {
            actionTriggerer.Act();
        }
    }

    public void StartCountUp() {
        // Stops any running count first, so only one count-up runs at a time.
        StopAllCoroutines();
        StartCoroutine(UpdateCount());
    }
    
    public void SaveCurrentScore() {
        if (scoreManager != null) {
            scoreManager.StoreCurrentScore(string.Empty);
        }
    }
}

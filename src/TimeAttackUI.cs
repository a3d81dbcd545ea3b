/*
 * Each frame, shows the survival time left with two decimals, the total time survived as mm:ss,
 * and a record taken from the first stored survival score.
 */
using UnityEngine;

public class TimeAttackUI : MonoBehaviour
{
	public UILabel recordLabel;
	public UILabel totalTimeLabel;
	public UILabel timeLabel;

	protected SurvivalRules survivalRules;
	protected float currentRecord;

	void Start()
	{
		survivalRules= FindObjectOfType<SurvivalRules>();

		// Only the first stored score is used as the record. With no scores, the record stays 0.
		ScoreManager.ScoreWithUser[] scores= ScoreManager.GetSurvivalScores();
		if(scores.Length>0)
		{
			currentRecord= scores[0].score;
		}
	}
	
	void Update()
	{
		if(survivalRules==null)
		{
			return;
		}
		
		float currentTime= survivalRules.timeLeft;
		float totalTime= survivalRules.totalTime;

		if(currentTime<=0f) {
			currentTime= 0f;
		}

		int minutes= Mathf.FloorToInt( totalTime/60f );
		if(totalTimeLabel!=null) {
			// For example, a total of 125.7 seconds gives 2 minutes and (int)5.7 = 5, so the label
			// reads "02:05".
			totalTimeLabel.text= string.Format("{0:00}:{1:00}", minutes, (int)(totalTime-minutes*60));
		}

		if(timeLabel!=null) {
			timeLabel.text= string.Format("{0:00.00}", currentTime);
		}
		
		if(recordLabel!=null)
		{
			if(currentRecord<totalTime)
			{
				if(totalTimeLabel!=null)
				{
					// Once the current run passes the record, the record label shows the same text
					// as the total time label.
					recordLabel.text= totalTimeLabel.text;
					return;
				}

				currentRecord= totalTime;
			}

			minutes= Mathf.FloorToInt( currentRecord/60f );
			recordLabel.text= string.Format("{0:00}:{1:00}", minutes, (int)(currentRecord-minutes*60));
		}
	}
}

/*
 * One row of the high-score list: setting scoreWithUser fills the score label, and setting rank
 * fills the rank label.
 */
using UnityEngine;

public class HighscoreUI : MonoBehaviour {

	protected ScoreManager.ScoreWithUser mScoreWithUser;
	
	public UILabel rankLabel;
	public UILabel userNameLabel;
	public UILabel scoreLabel;
	public bool scoreAsTime = true;
	
	public ScoreManager.ScoreWithUser scoreWithUser
	{
		get
		{
			return mScoreWithUser;
		}
		set
		{
			mScoreWithUser = value;
			if(scoreLabel != null)
			{
				// Shown as minutes and seconds, e.g. 125 becomes 02:05.
				if(scoreAsTime)
				{
					int minutes = Mathf.FloorToInt(value.score / 60f);
					scoreLabel.text = string.Format("{0:00}:{1:00}", minutes, (int)(value.score - minutes * 60));
				}
				else
				{
					scoreLabel.text = value.score.ToString();
				}
			}
		}
	}
	
	public int rank
	{
		set
		{
			if(rankLabel != null)
			{
				rankLabel.text = value.ToString();
			}
		}
	}
}

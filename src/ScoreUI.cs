/*
 * Shows the ScoreManager's current score and refreshes it on every score change. When
 * nextScoreLabel is set, the text reads "current/" followed by the next target.
 */
using UnityEngine;

public class ScoreUI : MonoBehaviour
{
	public UILabel currentScoreLabel;
	public UILabel nextScoreLabel;
	
	protected ScoreManager scoreManager;
	
	// Use this for initialization
	void Start ()
	{
		scoreManager = FindObjectOfType<ScoreManager>();
		if(scoreManager == null)
		{
			// Without a score manager, this component removes itself.
			Destroy(this);
			return;
		}
		
		scoreManager.scoreListeners += OnScoreUpdated;
		OnScoreUpdated(scoreManager.currentScore, 0);
	}
	
	void OnDestroy()
	{
		if(scoreManager != null)
		{
			scoreManager.scoreListeners -= OnScoreUpdated;
		}
	}
	
	protected void OnScoreUpdated(float currentScore, float increment)
	{
		currentScoreLabel.text = currentScore.ToString();
		if(nextScoreLabel != null)
		{
			currentScoreLabel.text+="/";
			nextScoreLabel.text = scoreManager.nextScore.ToString();
		}
	}
}

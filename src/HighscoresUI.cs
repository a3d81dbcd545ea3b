/*
 * Rebuilds the high-score grid on Start or on demand. It clears the old rows, then creates one
 * HighscoreUI row per survival score, in order, ranked from 1. Each row's tween is staggered so
 * the rows appear one after another.
 */
using UnityEngine;
using System.Collections;

public class HighscoresUI : MonoBehaviour
{
	protected ScoreManager scoreManager;
	
	public GameObject highscorePrefab;
	public UIGrid grid;
	public float timeBetweenHighscores = 0.1f;
	
	// Use this for initialization
	void Start ()
	{
		ShowHighscores();
	}
	
	public void ShowHighscores()
	{
		StartCoroutine(InternalShowHighscores());
	}
	
	IEnumerator InternalShowHighscores()
	{
		for(int i = 0; i < grid.transform.childCount; i++)
		{
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		
		grid.Reposition();
		// Destroy is deferred to the end of the frame, so wait one frame before adding rows and
		// counting children.
		yield return null;
		
		float currentDelay = 0;
		
		ScoreManager.ScoreWithUser [] highscores = ScoreManager.GetSurvivalScores();
		for(int i = 0; i < highscores.Length; i++)
		{
			GameObject highscoreUIObject = GameObjectUtils.Instantiate(highscorePrefab, true, grid.transform);
			highscoreUIObject.transform.localScale = Vector3.one;
			// The old rows are gone by now, so the prefix is a 1-based position.
			highscoreUIObject.name = grid.transform.childCount + "_" + highscoreUIObject.name;
			
			HighscoreUI score = highscoreUIObject.GetComponent<HighscoreUI>();
			if(score != null)
			{
				score.scoreWithUser = highscores[i];
				score.rank = (i+1);
			}
			
			UITweener tweener = highscoreUIObject.GetComponent<UITweener>();
			if(tweener)
			{
				// Row i starts i times timeBetweenHighscores later, e.g. 0, 0.1 and 0.2 seconds.
				tweener.delay += currentDelay;
			}
			
			currentDelay += timeBetweenHighscores;
		}

		grid.Reposition();
		yield return null;
	}
}

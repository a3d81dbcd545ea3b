using UnityEngine;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
	public static int highscoresCount = 10;
	public const string SURVIVAL_SCORES = "SURVIVAL_SCORES";
	public const string dataSeparator = "||";

	public delegate void ScoreListener(float score, float increment);
	public ScoreListener scoreListeners;

	public delegate void HighcoreListener(float score, float rankingPosition);
	public HighcoreListener highscoreListeners;

	public List<ScoreWithUser> highscores = new List<ScoreWithUser>();
	public int pointsPerNormalCombo = 100;

	public float currentScore = 0f;

	[System.Serializable]
	public struct ScoreWithUser
	{
		public float score;

		public ScoreWithUser(float s_ = 0f)
		{
			score = s_;
		}
	}
	protected int nextScoreIndex;

	public float nextScore
	{
		get
		{
			if (highscores.Count == 0)
			{
				return 0;
			}
			return highscores[nextScoreIndex].score;
		}
	}

	public static ScoreWithUser[] GetSurvivalScores()
	{
		string data = PlayerPrefs.GetString(SURVIVAL_SCORES, string.Empty);
		string[] split = data.Split(new string[] { dataSeparator }, System.StringSplitOptions.RemoveEmptyEntries);

		int count = split.Length;
		List<ScoreWithUser> res = new List<ScoreWithUser>(count);
		int i = 0;
		for (; i < count; ++i)
		{
			ScoreWithUser info;

			info = new ScoreWithUser();
			info.score = float.Parse(split[i]);
			res.Add(info);
		}

		for (; i < highscoresCount; ++i)
		{
			res.Add(new ScoreWithUser());
		}

		return res.ToArray();
	}

	protected void LoadDataForInfo()
	{
		string data = PlayerPrefs.GetString(SURVIVAL_SCORES, string.Empty);
		string[] split = data.Split(new string[] { dataSeparator }, System.StringSplitOptions.RemoveEmptyEntries);

		int count = Mathf.Min(split.Length, highscoresCount);
		highscores.Clear();

		int i = 0;
		for (; i < count; ++i)
		{
			ScoreWithUser info;

			info = new ScoreWithUser();
			info.score = float.Parse(split[i]);

			highscores.Add(info);
		}

		for (; i < highscoresCount; ++i)
		{
			highscores.Add(new ScoreWithUser());
		}

		if (highscores.Count > 0)
		{
			nextScoreIndex = highscores.Count - 1;
		}
	}

	protected void SaveData(LevelInfo levelInfo)
	{
		string info = string.Empty;
		for (int i = 0; i < highscores.Count; ++i)
		{
			info += dataSeparator + highscores[i].score.ToString();
		}
		PlayerPrefs.SetString(SURVIVAL_SCORES, info);
	}

	public void ResetScores()
	{
		currentScore = 0;
		for (int i = 0; i < highscores.Count; ++i)
		{
			highscores[i] = new ScoreWithUser();
		}

		SaveData(null);
	}

	void Awake()
	{
		LoadDataForInfo();
		nextScoreIndex = NextHighscoreIndex(0);
	}

	void Start()
	{
		foreach (PanelValidator validator in PanelValidator.GetPanelValidators())
		{
			validator.comboListeners += OnComboDone;
		}
	}

	void OnDestroy()
	{
		foreach (PanelValidator validator in PanelValidator.GetPanelValidators())
		{
			validator.comboListeners -= OnComboDone;
		}
	}

	// Each combo scores pointsPerNormalCombo per ComboInfo.score step (1 for a minimal combo).
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		float increment = pointsPerNormalCombo * comboInfo.score;
		currentScore += increment;
		nextScoreIndex = NextHighscoreIndex(currentScore);
		if (scoreListeners != null)
		{
			scoreListeners(currentScore, increment);
		}
	}

	public int NextHighscoreIndex(float score)
	{
		for (int i = highscores.Count - 1; i >= 0; --i)
		{
			if (highscores[i].score > score)
			{
				return i;
			}
		}
		return 0;
	}

	public void StoreSurvivalHighscore(float score)
	{
		// OBTAIN SCORES
		ScoreWithUser[] scores = GetSurvivalScores();

		// IF NO SCORE, RETURN
		int count = scores.Length;
		if (count == 0)
		{
			return;
		}

		// IF SCORE IS LOWER THAN ALL SCORES ALREADY STORED, RETURN
		if (scores[count - 1].score > score)
		{
			return;
		}

		// START COUNTING INDEX ASSUMING ITS ON THE END
		int index = count;
		// COUNTDOWN AND BREAK IF WE FIND POSITION
		int i = count - 1;
		for (; i >= 0; --i)
		{
			if (scores[i].score > score)
			{
				break;
			}
		}

		// ASSIGN INDEX
		index = i + 1;

		// IF INDEX IS IN THE RIGHT RANGE
		if (index <= count - 1)
		{
			List<ScoreWithUser> newScores = new List<ScoreWithUser>(scores);

			// INSERT SCORE (INSERTION WILL TAKE CARE OF OFFSETING THE REST OF ELEMENTS)
			newScores.Insert(index, new ScoreWithUser(score));
			// REMOVE SCORE AT THE END
			newScores.RemoveAt(newScores.Count - 1);

			scores = newScores.ToArray();
		}

		// CLEAR ANY SAVED INFO
		string info = string.Empty;
		for (i = 0; i < count; ++i)
		{
			info += dataSeparator + scores[i].score.ToString();
		}
		PlayerPrefs.SetString(SURVIVAL_SCORES, info);
		PlayerPrefs.Save();
	}

	public void StoreHighscore(float score)
	{
		LoadDataForInfo();
		// IF NO SCORE, RETURN
		if (highscores.Count == 0)
		{
			return;
		}

		// IF SCORE IS LOWER THAN ALL SCORES ALREADY STORED, RETURN
		if (highscores[highscores.Count - 1].score > score)
		{
			return;
		}

		// START COUNTING INDEX ASSUMING ITS ON THE END
		int index = highscores.Count;
		// COUNTDOWN AND BREAK IF WE FIND POSITION
		int i = highscores.Count - 1;
		for (; i >= 0; --i)
		{
			if (highscores[i].score > score)
			{
				break;
			}
		}

		// ASSIGN INDEX
		index = i + 1;

		// IF INDEX IS IN THE RIGHT RANGE
		if (index <= highscores.Count - 1)
		{
			// INSERT SCORE (INSERTION WILL TAKE CARE OF OFFSETING THE REST OF ELEMENTS)
			highscores.Insert(index, new ScoreWithUser(score));
			// REMOVE SCORE AT THE END
			highscores.RemoveAt(highscores.Count - 1);
		}

		SaveData(null);
	}

	public void StoreCurrentScore(string userName = "")
	{
		StoreHighscore(currentScore);
		currentScore = -1;
	}

	public int RankForScore(float score)
	{
		if (highscores.Count == 0)
		{
			return 1;
		}

		if (highscores[highscores.Count - 1].score > score)
		{
			return -1;
		}

		// START COUNTING INDEX ASSUMING ITS ON THE END
		int i = highscores.Count - 1;
		// COUNTDOWN AND BREAK IF WE FIND POSITION
		for (; i >= 0; --i)
		{
			if (highscores[i].score > score)
			{
				break;
			}
		}

		return i + 2;
	}

	protected void OnGameEnded(bool victory)
	{
		StoreCurrentScore();

		SaveData(null);
	}
}

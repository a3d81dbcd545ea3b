/*
 * Runs the survival countdown and raises difficulty over time. OnLevelStarted resets the timer,
 * schedules the first difficulty step and builds pools of piece types and items not yet in play.
 * Update counts time down and, every secondsToIncreaseDifficulty seconds, either adds a pooled
 * item or type to LevelManager or shortens the panel's spawn interval. AddTime extends the clock,
 * and the end of a level stores the elapsed time as a survival highscore.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurvivalRules : MonoBehaviour
{
	public PiecesPanel panel;
	public bool loseWithTimeOut = false;

	protected float mTimeLeft = 0f;

	public delegate void TimeEvent(SurvivalRules rules, float timeDelta);
	public TimeEvent timeListeners;

	protected float startTime;

	protected int mLevel;

	public float initialSeconds = 60f;

	public float secondsToIncreaseDifficulty = 15f;
	/// <summary>
	/// float.MaxValue keeps the difficulty ramp off until OnLevelStarted schedules it.
	/// </summary>
	protected float nextTimeToIncreaseDifficulty = float.MaxValue;

	public float timeLeft
	{
		get
		{
			return mTimeLeft;
		}
		set
		{
			// Once the stored value is below zero, which can only happen when loseWithTimeOut is
			// false, every later assignment is ignored, AddTime included.
			if (mTimeLeft < 0f)
			{
				return;
			}

			mTimeLeft = value;
			// With loseWithTimeOut, the first assignment at or below zero clamps the value to 0
			// and loses the level.
			if (value <= 0 && loseWithTimeOut)
			{
				mTimeLeft = 0;
				LevelLost();
			}
		}
	}

	public float totalTime
	{
		get
		{
			return Time.time - startTime;
		}
	}

	public int level
	{
		get
		{
			return mLevel;
		}
		protected set
		{
			mLevel = value;
		}
	}

	void Start()
	{
		LevelManager.instance.startListeners += OnLevelStarted;
		LevelManager.instance.gameResultListeners += OnLevelEnded;
		// Covers a level that began before this component subscribed; that level would otherwise
		// never reset the timer.
		if (LevelManager.instance.hasStarted)
		{
			OnLevelStarted(LevelManager.instance.currentLevelInfo);
		}

		// A single player gets a higher floor on the spawn interval: 1.25 instead of 0.8 seconds
		// by default.
		if (PlayerActionManager.GetPlayers().Length == 1)
		{
			minimunTimeBetweenBlocks = singlePlayerMinimunTimeBetweenBlocks;
		}
	}

	void OnDestroy()
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.startListeners -= OnLevelStarted;
			LevelManager.instance.gameResultListeners -= OnLevelEnded;
		}
	}

	void Update()
	{
		// Counting stops at zero or below, so a value clamped to 0 is not decremented further.
		if (timeLeft > 0)
		{
			timeLeft -= Time.deltaTime;
		}

		// Each step schedules the next one from now and raises level, and level % 3 picks the
		// change: 1 adds a random missing item, 2 shortens the spawn interval and 0 adds a random
		// missing piece type. The first step (level 1) therefore adds an item.
		if (Time.time > nextTimeToIncreaseDifficulty)
		{
			nextTimeToIncreaseDifficulty = Time.time + secondsToIncreaseDifficulty;
			++level;
			LevelManager lm = LevelManager.instance;
			switch (level % 3)
			{
				case 0:
					if (lm != null && typesLeft.Count > 0)
					{
						int index = Random.Range(0, typesLeft.Count);
						lm.pieceTypesAvailable.Add(typesLeft[index]);
						typesLeft.RemoveAt(index);
					}
					break;
				case 1:
					if (lm != null && itemsLeft.Count > 0)
					{
						int index = Random.Range(0, itemsLeft.Count);
						lm.pieceItemsAvailable.Add(itemsLeft[index]);
						itemsLeft.RemoveAt(index);
					}
					break;
				case 2:
					PieceCreator pc = PieceCreator.GetPieceCreatorForPanel(panel);
					// Example: an interval of 1.0, a step of 0.2 and a floor of 0.8 give 0.8 on
					// the first cut, and it stays at 0.8 after that.
					pc.timeBetweenBlocks = Mathf.Max(minimunTimeBetweenBlocks, pc.timeBetweenBlocks - timeDifferenceBetweenLevels);
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Pools of items and types not yet available; OnLevelStarted rebuilds them and difficulty
	/// steps drain them.
	/// </summary>
	protected List<Piece.PieceItem> itemsLeft = new List<Piece.PieceItem>();
	protected List<Piece.PieceType> typesLeft = new List<Piece.PieceType>();

	public float minimunTimeBetweenBlocks = 0.8f;
	public float singlePlayerMinimunTimeBetweenBlocks = 1.25f;
	public float timeDifferenceBetweenLevels = 0.2f;

	protected void OnLevelStarted(LevelInfo level)
	{
		// Writes the field directly and skips the setter's negative-value guard, so a new level
		// always starts with initialSeconds.
		mTimeLeft = initialSeconds;
		startTime = Time.time;
		nextTimeToIncreaseDifficulty = Time.time + secondsToIncreaseDifficulty;

		LevelManager lm = LevelManager.instance;
		HashSet<Piece.PieceItem> pias = new HashSet<Piece.PieceItem>(lm.pieceItemsAvailable);
		itemsLeft.Clear();
		// Treats Last as the count of values and collects each enum value missing from
		// LevelManager's list; the hash set makes each check constant time.
		for (int i = 0; i < (int)Piece.PieceItem.Last; ++i)
		{
			if (pias.Contains((Piece.PieceItem)i))
			{
				continue;
			}
			itemsLeft.Add((Piece.PieceItem)i);
		}

		HashSet<Piece.PieceType> pts = new HashSet<Piece.PieceType>(lm.pieceTypesAvailable);
		typesLeft.Clear();
		for (int i = 0; i < (int)Piece.PieceType.Last; ++i)
		{
			if (pts.Contains((Piece.PieceType)i))
			{
				continue;
			}
			typesLeft.Add((Piece.PieceType)i);
		}
	}

	protected void LevelLost()
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.EndLevel(false);
		}
	}

	protected void OnLevelEnded(bool victory = false)
	{
		// Stores the seconds elapsed since the level started as the survival highscore, not
		// points; the victory flag is not used.
		ScoreManager sm = FindObjectOfType<ScoreManager>();
		if (sm != null)
		{
			sm.StoreSurvivalHighscore(totalTime);
		}
	}

	public void AddTime(float time)
	{
		// Goes through the setter, so it can trigger a loss or be ignored, yet listeners are still
		// told the requested amount.
		timeLeft += time;
		if (timeListeners != null)
		{
			timeListeners(this, time);
		}
	}
}

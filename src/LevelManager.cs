/*
 * Drives a scene's chain of levels and reports how it ends. A full panel ends the game as a
 * defeat. Each level's requisites report completion, which drops that level from the front of
 * levelInfos and makes the next one current; emptying the list ends the scene as a victory.
 * Requisite subscriptions move between levels only inside the currentLevelInfo setter, so level
 * changes should go through it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour 
{
	public delegate void LevelEvent(LevelInfo level);
	public delegate void GameResult(bool victory = false);

	public PiecesPanel panel;

	/// <summary>
	/// The current level info.
	/// </summary>
	protected LevelInfo mCurrentLevelInfo;
	public LevelInfo currentLevelInfo
	{
		get { return mCurrentLevelInfo; }
		// Setting this unsubscribes from the previous level's requisites and adds the new level's
		// unlocks to the available lists, where they accumulate across levels and are never
		// cleared here. It then initializes the new requisites without forcing and subscribes to
		// their completion.
		protected set
		{
			if (mCurrentLevelInfo != null && mCurrentLevelInfo.requisites != null)
			{
				mCurrentLevelInfo.requisites.requisitesCompleteListeners -= OnLevelRequisitesMet;
			}

			mCurrentLevelInfo = value;
			if (mCurrentLevelInfo != null)
			{
				pieceTypesAvailable.AddRange(mCurrentLevelInfo.pieceTypesUnlocked);
				pieceItemsAvailable.AddRange(mCurrentLevelInfo.pieceItemsUnlocked);

				if (mCurrentLevelInfo.requisites != null)
				{
					mCurrentLevelInfo.requisites.Initialize(false);
					mCurrentLevelInfo.requisites.requisitesCompleteListeners += OnLevelRequisitesMet;
				}
			}
		}
	}
	public List<LevelInfo> levelInfos = new List<LevelInfo>();
	public int startingLevel = 0;

	public LevelEvent startListeners;
	public LevelEvent levelEndListeners;
	public LevelEvent sceneEndListeners;
	public GameResult gameResultListeners; // Victory or defeat call
	public UnityEngine.Events.UnityEvent onGameEndedEvents;

	protected bool mIsEnded;
	public bool isEnded
	{
		get { return mIsEnded; }
		protected set { mIsEnded = value; }
	}

	protected bool mHasStarted;
	public bool hasStarted
	{
		get { return mHasStarted; }
		protected set { mHasStarted = value; }
	}

	/// <summary>
	/// Do Initialize as soon as we know we can (i.e at Start)?
	/// </summary>
	public bool startOnInitialize = false;

	protected static LevelManager mInstance;
	public static LevelManager instance
	{
		get { return mInstance; }
	}

	public List<Piece.PieceType> pieceTypesAvailable = new List<Piece.PieceType>();
	public List<Piece.PieceItem> pieceItemsAvailable = new List<Piece.PieceItem>();

	void Awake()
	{
		mInstance = this;

		panel = FindObjectOfType<PiecesPanel>();

		if (panel == null)
		{
			Debug.LogError("There is no PiecePanel in the scene");
		}
	}

	void Start()
	{
		panel.panelFullListeners += OnPanelFull;

		Initialize();
	}

	/// <summary>
	/// Starts the level only when startOnInitialize is set and nothing has started yet; otherwise
	/// StartLevel must be called directly.
	/// </summary>
	public void Initialize()
	{
		if (hasStarted)
		{
			return;
		}

		if (!startOnInitialize)
		{
			return;
		}

		StartLevel();
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}

		if (panel != null)
		{
			panel.panelFullListeners -= OnPanelFull;
		}
	}

	public void StartLevel()
	{
		if (hasStarted)
		{
			return;
		}

		isEnded = false;
		hasStarted = true;

		// The first entry of levelInfos is the current level. With an empty list a blank LevelInfo
		// component is added, so listeners still receive a level.
		if (levelInfos.Count > 0)
		{
			currentLevelInfo = levelInfos[0];
		}

		if (currentLevelInfo == null)
		{
			currentLevelInfo = gameObject.AddComponent<LevelInfo>();
		}

		// The starting id overrides whatever id the level held, and later levels are numbered
		// upward from it in OnLevelRequisitesMet.
		currentLevelInfo.id = startingLevel;

		if (startListeners != null)
		{
			startListeners(currentLevelInfo);
		}
	}

	/// <summary>
	/// LevelManager has concluded the level via victory or defeat
	/// </summary>
	/// <param name="victory">If set to <c>true</c> victory.</param>
	public void EndLevel(bool victory = false)
	{
		// Ignored before StartLevel or once ended, so these listeners and onGameEndedEvents fire
		// at most once per start.
		if (isEnded || !hasStarted)
		{
			return;
		}

		isEnded = true;

		UpdateLastLevelPlayed();

		if (sceneEndListeners != null)
		{
			sceneEndListeners(currentLevelInfo);
		}

		if (gameResultListeners != null)
		{
			gameResultListeners(victory);
		}

		onGameEndedEvents.Invoke();
	}

	/// <summary>
	/// Level reported that its requisites were met
	/// </summary>
	/// <param name="requisite">Requisite.</param>
	protected virtual void OnLevelRequisitesMet(LevelRequisites requisite)
	{
		LevelInfo oldLevel = currentLevelInfo;
		// Clearing first detaches the finished level's requisites before the next level is
		// assigned.
		currentLevelInfo = null;
		if (levelInfos.Count > 0)
		{
			levelInfos.RemoveAt(0);
			if (levelInfos.Count > 0)
			{
				currentLevelInfo = levelInfos[0];
				if (oldLevel != null)
				{
					// The next level's id follows the old one: finishing a level with id 4 gives
					// the new current level id 5.
					currentLevelInfo.id = oldLevel.id + 1;
				}
			}
		}

		if (levelEndListeners != null)
		{
			levelEndListeners(oldLevel);
		}

		if (levelInfos.Count == 0)
		{
			isEnded = true;
			if (sceneEndListeners != null)
			{
				sceneEndListeners(oldLevel);
			}
			if (gameResultListeners != null)
			{
				gameResultListeners(true);
			}
		}
	}

	/// <summary>
	/// PiecesPanel is full
	/// </summary>
	/// <param name="panel">Panel.</param>
	protected virtual void OnPanelFull(PiecesPanel panel)
	{
		EndLevel(false);
	}

	/// <summary>
	/// The last scene played before this one
	/// </summary>
	public static int lastLevelPlayed
	{
		get { return PlayerPrefs.GetInt("LastLevelPlayed", 0); }
	}

	/// <summary>
	/// Updates the last level played to the currentl level
	/// </summary>
	public static void UpdateLastLevelPlayed()
	{
		// Application.loadedLevel is the build index of the loaded scene; lastLevelPlayed reads it
		// back from the same key, defaulting to 0.
		PlayerPrefs.SetInt("LastLevelPlayed", Application.loadedLevel);
	}
}

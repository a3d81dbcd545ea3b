/*
 * Keeps the choices made in the menus (game mode, level, number of players and each player's
 * character) across scene loads, loads the chosen level, and puts the players on a board when
 * the board starts: each player is a copy of playerPrefab with the model of the character picked
 * for it, its playerID and the panel. In versus, player 1 goes on VersusRules.panelP1 and player
 * 2 on panelP2; in the other modes every player goes on the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSetupManager : MonoBehaviour
{
	public enum GameMode
	{
		Campaign,
		Survival,
		Versus
	}

	protected static GameSetupManager mInstance;
	public static GameSetupManager instance
	{
		get { return mInstance; }
	}

	public GameMode gameMode;
	public int levelIndex = -1;
	public string levelName;
	public int numberOfPlayers = 1;

	public GameObject playerPrefab;

	// The selection infos of players 1..n, the same objects the CharacterSelectors edit.
	protected List<CharacterSelectionInfo> characterInfos = new List<CharacterSelectionInfo>();

	void Awake()
	{
		if (mInstance != null && mInstance != this)
		{
			Destroy(gameObject);
			return;
		}

		mInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	public void StartGame()
	{
		KeepSelectorsInfo();

		if (!string.IsNullOrEmpty(levelName))
		{
			Application.LoadLevel(levelName);
		}
		else if (levelIndex >= 0)
		{
			Application.LoadLevel(levelIndex);
		}
	}

	public CharacterSelectionInfo CharacterInfoForPlayerID(int playerID)
	{
		KeepSelectorsInfo();

		for (int i = 0; i < characterInfos.Count; i++)
		{
			if (characterInfos[i].playerID == playerID)
			{
				return characterInfos[i];
			}
		}

		CharacterSelectionInfo info = new CharacterSelectionInfo();
		info.playerID = playerID;
		characterInfos.Add(info);
		return info;
	}

	public void InstantiatePlayersOnPanel(PiecesPanel panel)
	{
		VersusRules versusRules = gameMode == GameMode.Versus ? FindObjectOfType<VersusRules>() : null;

		for (int playerID = 1; playerID <= numberOfPlayers; playerID++)
		{
			if (versusRules != null && panel != (playerID == 1 ? versusRules.panelP1 : versusRules.panelP2))
			{
				continue;
			}

			InstantiatePlayer(playerID, panel);
		}
	}

	protected void InstantiatePlayer(int playerID, PiecesPanel panel)
	{
		// Made inactive, so the chosen look is its model before the player's scripts wake and look for its Animator.
		GameObject playerObject = GameObjectUtils.Instantiate(playerPrefab, false);
		if (playerObject == null)
		{
			return;
		}

		CharacterAppearanceManager appearanceManager = CharacterAppearanceManager.instance;
		if (appearanceManager != null)
		{
			CharacterAppearanceManager.CharacterAppearanceInfo appearance =
				appearanceManager.CharacterAppearanceForType(CharacterInfoForPlayerID(playerID).type);
			if (appearance != null)
			{
				GameObjectUtils.Instantiate(appearance.characterPrefab, true, playerObject.transform);
			}
		}
		playerObject.SetActive(true);

		// Set up before its Start, which places it on a free corner of its panel.
		playerObject.transform.position = panel.transform.position;
		PlayerActionManager player = playerObject.GetComponent<PlayerActionManager>();
		if (player != null)
		{
			player.playerID = playerID;
			player.panel = panel;
		}

		PlayerMoveController moveController = playerObject.GetComponent<PlayerMoveController>();
		if (moveController != null)
		{
			moveController.panel = panel;
		}
	}

	// The infos of the selectors on screen replace the kept ones of the same players.
	protected void KeepSelectorsInfo()
	{
		CharacterSelector[] selectors = FindObjectsOfType<CharacterSelector>();
		for (int i = 0; i < selectors.Length; i++)
		{
			CharacterSelectionInfo info = selectors[i].selectorInfo;
			if (info == null)
			{
				continue;
			}

			characterInfos.RemoveAll(kept => kept.playerID == info.playerID);
			characterInfos.Add(info);
		}
	}
}

/*
 * Sets up and referees a two-player versus match. Start binds VersusRequisites to both panels with
 * this object as its delegate, picks random piece items and types for the LevelManager, hooks the
 * combo event on every PanelValidator, and waits for the level to start. A combo on one panel
 * sends that many pieces to the opponent. A finished goal raises the opponent's level, and a
 * finished challenge lowers the finisher's own level. Each level change retunes how fast each
 * panel's PieceCreator spawns blocks. The first panel to fill loses: the results UI and scenery
 * are told the other player won, and the level ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class VersusRules : MonoBehaviour, VersusRequisitesInterface {
	
	public delegate void ChallengeEvent(VersusRules rules, PiecesPanel panel);
	
	public PiecesPanel panelP1;
	public PiecesPanel panelP2;
	
	public int pieceTypesAvailable = 4;
	public int pieceItemsAvailable = 4;
	
	public VersusRequisites versusRequisites;
	
	protected List<Piece.PieceItem> itemsLeft = new List<Piece.PieceItem>();
	protected List<Piece.PieceType> typesLeft = new List<Piece.PieceType>();
	
	public float minTimeBetweenPieces = 1.2f;
	public float maxTimeBetweenPieces = 2.2f;
	
	public float minimunTimeBetweenBlocks = 0.8f;
	
	public float singlePlayerMinimunTimeBetweenBlocks = 1.25f;
	
	public int maxLevel = 10;
	public float timeDifferenceBetweenLevels = 0.2f;
	
	protected int p1Level = 0;
	protected int p2Level = 0;
	
	/// <summary>
	/// The player's level as a fraction of maxLevel; for example, level 5 of 10 gives 0.5.
	/// </summary>
	public float p1LevelRatio {
		get {
			return ((float)p1Level) / ((float)maxLevel);
		}
	}
	
	public float p2LevelRatio {
		get {
			return ((float)p2Level) / ((float)maxLevel);
		}
	}
	
	
	public GameObject versusResultUIPrefab;
	
	// Events
	public ChallengeEvent challengeListeners;
	
	protected UISceneLoader sceneLoader;
	
	public GameObject tutorialPrefab;
	
	public AudioSource audio;
	
	public AudioClip lowerBarClip;
	
	public AudioClip riseBarClip;
	
	public UnityEngine.Events.UnityEvent endEvents;
	
	// Use this for initialization
	void Start () {
		if(versusRequisites != null) {
			versusRequisites.requisitesDelegate = this;
			versusRequisites.panelP1 = panelP1;
			versusRequisites.panelP2 = panelP2;
		}
		
		UpdateAvailableTypes();
		
		List<PanelValidator> validators = PanelValidator.GetPanelValidators();
		for(int i = 0; i < validators.Count; i++) {
			PanelValidator validator = validators[i];
			
			validator.comboListeners += OnComboDone;
		}
		
		// Handle the tutorial
		UISceneLoader[] allSceneLoaders = FindObjectsOfType<UISceneLoader>();
		for(int i = 0; i < allSceneLoaders.Length; i++) {
			// Uses the first active scene loader. The tutorial is then shown when that loader
			// reports the level loaded; without one, OnLevelStarted shows it directly.
			if(allSceneLoaders[i].active) {
				sceneLoader = allSceneLoaders[i];
				break;
			}
		}
		
		if(sceneLoader != null) {
			sceneLoader.levelLoadedListeners += ShowVersusTutorial;
		}
		
		LevelManager manager = LevelManager.instance;
		if(manager != null) {
			if(manager.hasStarted) {
				OnLevelStarted(null);
			} else {
				manager.startListeners += OnLevelStarted;
			}
		}
	}
	
	void OnDestroy() {
		if(sceneLoader != null) {
			sceneLoader.levelLoadedListeners -= ShowVersusTutorial;
		}
		
		LevelManager manager = LevelManager.instance;
		if(manager != null) {
			manager.startListeners -= OnLevelStarted;
		}

		List<PanelValidator> validators = PanelValidator.GetPanelValidators();
		for(int i = 0; i < validators.Count; i++) {
			PanelValidator validator = validators[i];
			
			validator.comboListeners -= OnComboDone;
		}
		
		if(panelP1 != null) {
			panelP1.panelFullListeners -= OnPanelFull;
		}
		if(panelP2 != null) {
			panelP2.panelFullListeners -= OnPanelFull;
		}
	}
	
	protected void UpdateAvailableTypes() {
		LevelManager manager = LevelManager.instance;
		if(manager == null) {
			return;
		}
		
		HashSet<Piece.PieceItem> itemsSet = new HashSet<Piece.PieceItem>();
		
		int maxItems = (int)Piece.PieceItem.Last;
		// Draws random enum values below Last until the requested count is reached. The loop is
		// capped at the number of available values, so asking for more than exist cannot loop
		// forever. For example, 4 requested from 6 values yields 4 distinct items.
		while(itemsSet.Count < pieceItemsAvailable && itemsSet.Count < maxItems) {
			Piece.PieceItem newItem = (Piece.PieceItem)Random.Range(0, maxItems);
			if(itemsSet.Contains(newItem)) {
				continue;
			}
			
			itemsSet.Add(newItem);
		}
		
		manager.pieceItemsAvailable.Clear();
		manager.pieceItemsAvailable.AddRange(itemsSet);
		
		HashSet<Piece.PieceType> typesSet = new HashSet<Piece.PieceType>();
		
		int maxTypes = (int)Piece.PieceType.Last;
		while(typesSet.Count < pieceTypesAvailable && typesSet.Count < maxTypes) {
			Piece.PieceType newType = (Piece.PieceType)Random.Range(0, maxTypes);
			if(typesSet.Contains(newType)) {
				continue;
			}
			
			typesSet.Add(newType);
		}
		
		manager.pieceTypesAvailable.Clear();
		manager.pieceTypesAvailable.AddRange(typesSet);
	}
	
	protected void LevelLost() {
		if(LevelManager.instance != null) {
			LevelManager.instance.EndLevel(false);
		}
	}
	
	protected void OnLevelStarted(LevelInfo level) {
		if(sceneLoader == null) {
			ShowVersusTutorial();
		}
		
		UpdateTimes();
		
		if(panelP1 != null) {
			// OnPanelFull is placed ahead of the existing handlers, so it runs before the panel's
			// other listeners.
			panelP1.panelFullListeners = new PiecesPanel.OnPanelFull(OnPanelFull) + panelP1.panelFullListeners;
		}
		if(panelP2 != null) {
			panelP2.panelFullListeners = new PiecesPanel.OnPanelFull(OnPanelFull) + panelP2.panelFullListeners;
		}
		
		// Clears leftover power-ups and empties each player's power-up slot at the start.
		PowerUp.RemovePowerUps();
		
		foreach(PlayerActionManager action in PlayerActionManager.GetPlayers()) {
			if(action == null) {
				continue;
			}
			
			action.powerUp = null;
		}
	}
	
	protected void ShowVersusTutorial() {
		// Shown only when LevelManager.lastLevelPlayed differs from the current scene index.
		if(LevelManager.lastLevelPlayed != Application.loadedLevel) {
			UIStack.instance.PushUI(tutorialPrefab);
		}
	}
	
	protected void OnPanelFull(PiecesPanel panel) {
		VersusResultsUI finalUI = null;
		// UI code
		if(versusResultUIPrefab != null) {
			UIStack uiStack = UIStack.instance;
			
			uiStack.PopAll();
			
			GameObject victoryUI = uiStack.PushUI(versusResultUIPrefab);
			
			finalUI = victoryUI.GetComponent<VersusResultsUI>();
		}
		
		if(finalUI != null) {
			// The full panel loses, so the winner is the other player: 2 when P1 filled up,
			// otherwise 1.
			finalUI.SetWinner(panelP1 == panel ? 2 : 1);
		}
		
		VersusResultsScenery scenery = FindObjectOfType<VersusResultsScenery>();
		if(scenery != null) {
			scenery.SetWinner(panelP1 == panel ? 2 : 1);
		}
		
		// endEvents fire before the level is ended.
		endEvents.Invoke();
		
		LevelManager manager = LevelManager.instance;
		
		if(manager != null) {
			manager.EndLevel(true);
		}
	}
	
	public void ModifyLevelForPanel(PiecesPanel panel, bool decrease = false) {
		if(panel == panelP1) {
			p1Level += decrease ? -1 : 1;
			// Clamped to the range 0 to maxLevel; for example, a decrease at level 0 stays at 0.
			p1Level = Mathf.Clamp(p1Level, 0, maxLevel);
		} else {
			p2Level += decrease ? -1 : 1;
			p2Level = Mathf.Clamp(p2Level, 0, maxLevel);
		}
		
		if(audio != null) {
			audio.PlayOneShot(decrease ? lowerBarClip : riseBarClip);
		}
		
		UpdateTimes();
	}
	
	protected void UpdateTimes() {
		// Interpolates from the maximum gap down to the minimum as the level rises. With defaults
		// 2.2 and 1.2, level 0 gives 2.2 s, level 5 of 10 gives 1.7 s, and level 10 gives 1.2 s.
		float timeTillCreatingSpace = Mathf.Lerp(maxTimeBetweenPieces, minTimeBetweenPieces, p1LevelRatio);
		
		PieceCreator creator = PieceCreator.GetPieceCreatorForPanel(panelP1);
		if(creator != null) {
			creator.timeBetweenBlocks = timeTillCreatingSpace;
		}
		
		timeTillCreatingSpace = Mathf.Lerp(maxTimeBetweenPieces, minTimeBetweenPieces, p2LevelRatio);
		
		creator = PieceCreator.GetPieceCreatorForPanel(panelP2);
		if(creator != null) {
			creator.timeBetweenBlocks = timeTillCreatingSpace;
		}
	}
	
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo) {
		// Pieces go to the opposite panel, one per point of combo score. A validator for any panel
		// other than P1 sends them to P1.
		if(validator.piecesPanel == panelP1) {
			SendPiecesToPanel(panelP2, comboInfo.score);
		} else {
			SendPiecesToPanel(panelP1, comboInfo.score);
		}
	}
	
	protected void SendPiecesToPanel(PiecesPanel panel, int numberOfPieces) {
		PieceCreator creator = PieceCreator.GetPieceCreatorForPanel(panel);
		
		if(creator == null) {
			return;
		}
		
		creator.CreateSeveralPieces(numberOfPieces, null);
	}
	
	#region VersusRequisitesInterface implementation
	public void OnRequisitesDone(VersusRequisites requisites, PiecesPanel panel) {
		// Finishing a goal raises the opponent's level, which shortens the gap between the
		// opponent's pieces.
		ModifyLevelForPanel(panel == panelP1 ? panelP2 : panelP1);
	}
	
	public void OnChallengeDone(VersusRequisites requisites, PiecesPanel panel) {
		if(challengeListeners != null) {
			challengeListeners(this, panel);
		}
		
		// Finishing a challenge lowers the finisher's own level, which lengthens the gap between
		// their pieces.
		ModifyLevelForPanel(panel, true);
	}
	#endregion
}

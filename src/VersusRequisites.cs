/*
 * Runs the versus-mode goals for two panels. Each panel works through its own queue of randomly
 * generated LevelRequisites, and at intervals both panels get an identical, timed challenge.
 * Completing a goal dequeues the next one for that panel, notifies requisitesDelegate and the
 * listeners, and tops up the queues when either runs empty. The current* property setters own the
 * wiring: they unhook the old component's completion listener, bind the new one to its panel's
 * validator and initialize it. The challenge setters also destroy the component they replace.
 * Update drives the challenge cycle, alternating between waiting for nextChallengeTime and waiting
 * for challengeDisablingTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VersusRequisites : MonoBehaviour {
	
	protected LevelRequisites mCurrentP1Requisites;
	protected LevelRequisites mCurrentP2Requisites;
	protected LevelRequisites mCurrentP1Challenge;
	protected LevelRequisites mCurrentP2Challenge;
	
	/// <summary>
	/// These are set from code and must be assigned before any goal is assigned, because the
	/// setters look up each panel's validator.
	/// </summary>
	[HideInInspector]
	public PiecesPanel panelP1;
	[HideInInspector]
	public PiecesPanel panelP2;
	
	public VersusRequisitesInterface requisitesDelegate;
	
	public int maxRequisites = 3;
	public int minRequisites = 1;
	public int maxAmountPerRequisite = 3;
	
	/// <summary>
	/// RefillQueues always enqueues in pairs, so the nth entry on panel 1 has the same requisites
	/// as the nth entry on panel 2. Each panel dequeues on its own, so one player can be further
	/// along than the other.
	/// </summary>
	protected Queue<LevelRequisites> queueOfRequisitesOnPanel1 = new Queue<LevelRequisites>(10);
	protected Queue<LevelRequisites> queueOfRequisitesOnPanel2 = new Queue<LevelRequisites>(10);
	
	[Tooltip("Seconds between challenges for players")]
	public float timeBetweenChallenges = 60.0f;
	/// <summary>
	/// Both this value and challengeDisablingTime are absolute Time.time moments, not durations.
	/// </summary>
	protected float nextChallengeTime = 60.0f;
	
	public float challengeTime = 20.0f;
	protected float challengeDisablingTime = 60.0f;
	
	protected GameObject challengesParent;
	protected GameObject p1RequisitesParent;
	protected GameObject p2RequisitesParent;
	
	// Events
	public delegate void RequisitesEvent(VersusRequisites versus, PiecesPanel panel);
	public delegate void ChallengeEvent(VersusRequisites versus, PiecesPanel panel);
	
	public RequisitesEvent requisitesDoneListeners;
	public ChallengeEvent challengeCreatedListeners;
	public ChallengeEvent challengeMissedListeners;
	public ChallengeEvent challengeDoneListeners;
	
	[Header("Performance only")]
	public int requisitesToEnqueue = 10;
	
	public LevelRequisites currentP1Requisites {
		get {
			return mCurrentP1Requisites;
		}
		
		protected set {
			// Assigning the component already held does nothing, so it is neither re-initialized
			// nor subscribed twice.
			if(mCurrentP1Requisites == value) {
				return;
			}
			
			if(mCurrentP1Requisites != null) {
				mCurrentP1Requisites.requisitesCompleteListeners -= OnRequisitesCompleted;
			}
			
			mCurrentP1Requisites = value;
			
			if(mCurrentP1Requisites != null) {
				mCurrentP1Requisites.panelValidator = PanelValidator.GetPanelValidatorForPanel(panelP1);
				mCurrentP1Requisites.requisitesCompleteListeners += OnRequisitesCompleted;
				
				mCurrentP1Requisites.Initialize(false);
			}
		}
	}
	
	public LevelRequisites currentP2Requisites {
		get {
			return mCurrentP2Requisites;
		}
		
		protected set {
			if(mCurrentP2Requisites == value) {
				return;
			}
			
			if(mCurrentP2Requisites != null) {
				mCurrentP2Requisites.requisitesCompleteListeners -= OnRequisitesCompleted;
			}
			
			mCurrentP2Requisites = value;
			
			if(mCurrentP2Requisites != null) {
				mCurrentP2Requisites.panelValidator = PanelValidator.GetPanelValidatorForPanel(panelP2);
				mCurrentP2Requisites.requisitesCompleteListeners += OnRequisitesCompleted;
				
				mCurrentP2Requisites.Initialize(false);
			}
		}
	}
	
	public LevelRequisites currentP1Challenge {
		get {
			return mCurrentP1Challenge;
		}
		
		protected set {
			if(mCurrentP1Challenge == value) {
				return;
			}
			
			if(mCurrentP1Challenge != null) {
				mCurrentP1Challenge.requisitesCompleteListeners -= OnChallengeCompleted;
				
				// Challenge components are destroyed when replaced or cleared, because
				// CreateChallenge adds fresh ones to challengesParent each time.
				Destroy(mCurrentP1Challenge);
			}
			
			mCurrentP1Challenge = value;
			
			if(mCurrentP1Challenge != null) {
				mCurrentP1Challenge.panelValidator = PanelValidator.GetPanelValidatorForPanel(panelP1);
				mCurrentP1Challenge.requisitesCompleteListeners += OnChallengeCompleted;
				
				mCurrentP1Challenge.Initialize(false);
			}
		}
	}
	
	public LevelRequisites currentP2Challenge {
		get {
			return mCurrentP2Challenge;
		}
		
		protected set {
			if(mCurrentP2Challenge == value) {
				return;
			}
			
			if(mCurrentP2Challenge != null) {
				mCurrentP2Challenge.requisitesCompleteListeners -= OnChallengeCompleted;
				
				Destroy(mCurrentP2Challenge);
			}
			
			mCurrentP2Challenge = value;
			
			if(mCurrentP2Challenge != null) {
				mCurrentP2Challenge.panelValidator = PanelValidator.GetPanelValidatorForPanel(panelP2);
				mCurrentP2Challenge.requisitesCompleteListeners += OnChallengeCompleted;
				
				mCurrentP2Challenge.Initialize(false);
			}
		}
	}
	
	void Awake() {
		// The child containers hold the generated LevelRequisites components for each player and
		// for challenges. They are created in Awake so they exist before any refill.
		p1RequisitesParent = new GameObject("Player 1 requisites");
		p1RequisitesParent.transform.parent = transform;
		
		p2RequisitesParent = new GameObject("Player 2 requisites");
		p2RequisitesParent.transform.parent = transform;
		
		challengesParent = new GameObject("Challenges requisites");
		challengesParent.transform.parent = transform;
	}

	// Use this for initialization
	void Start () {
		LevelManager manager = LevelManager.instance;
		if(manager != null) {
			// If the level started before this Start ran, setup happens at once; otherwise it
			// waits for the start event.
			if(manager.hasStarted) {
				OnLevelStarted(null);
			} else {
				manager.startListeners += OnLevelStarted;
			}
		}
	}
	
	void OnDestroy() {
		LevelManager manager = LevelManager.instance;
		if(manager != null) {
			manager.startListeners -= OnLevelStarted;
		}
		
		// Assigning null through the setters unhooks the completion listeners.
		currentP1Requisites = null;
		currentP2Requisites = null;
	}
	
	// Update is called once per frame
	void Update () {
		// Only the P1 challenge is checked, because both challenges are always created and cleared
		// together. For example, with the defaults and a level starting at t=5, a challenge
		// appears at about 65. It is withdrawn at about 85 unless completed, and the next one
		// comes at about 145.
		if(currentP1Challenge == null) {
			if(nextChallengeTime < Time.time) {
				CreateChallenge();
			}
		} else {
			if(challengeDisablingTime < Time.time) {
				DisableChallenge();
			}
		}
	}
	
	protected void OnLevelStarted(LevelInfo level) {
		RefillQueues();
		
		nextChallengeTime = Time.time + timeBetweenChallenges;
		
		// This relies on the refill above, because Queue.Dequeue throws on an empty queue.
		currentP1Requisites = queueOfRequisitesOnPanel1.Dequeue();
		currentP2Requisites = queueOfRequisitesOnPanel2.Dequeue();
	}
	
	public LevelRequisites RequisitesForPanel(PiecesPanel panel) {
		if(panel == null) {
			return null;
		}
		
		// Any panel other than panelP1, including an unregistered one, gets the P2 goal.
		return panel == panelP1 ? currentP1Requisites : currentP2Requisites;
	}
	
	protected void OnRequisitesCompleted(LevelRequisites requisite) {
		// Defaults to P1. Any requisite that is not the current P1 goal is treated as belonging to
		// P2.
		PiecesPanel panelDone = panelP1;
		
		if(requisite == currentP1Requisites) {
			currentP1Requisites = queueOfRequisitesOnPanel1.Dequeue();
		} else {
			currentP2Requisites = queueOfRequisitesOnPanel2.Dequeue();
			
			panelDone = panelP2;
		}
		
		if(requisitesDelegate != null) {
			requisitesDelegate.OnRequisitesDone(this, panelDone);
		}
		
		// The refill happens after the dequeue, so the next completion finds an entry. Each refill
		// adds to both queues, so the panel that is behind accumulates extra entries.
		if(queueOfRequisitesOnPanel1.Count == 0 || queueOfRequisitesOnPanel2.Count == 0) {
			RefillQueues();
		}
		
		if(requisitesDoneListeners != null) {
			requisitesDoneListeners(this, panelDone);
		}
	}
	
	// Challenges
	protected void CreateChallenge() {
		List<Piece.PieceType> typesAvailable = LevelManager.instance.pieceTypesAvailable;
		List<Piece.PieceItem> itemsAvailable = LevelManager.instance.pieceItemsAvailable;
		
		currentP1Challenge = challengesParent.AddComponent<LevelRequisites>();
		currentP2Challenge = challengesParent.AddComponent<LevelRequisites>();
		
		LevelRequisites.Requisite requisite1 = CreateRequisite(typesAvailable, itemsAvailable);
		
		// A separate Requisite with the same item, type and amount gives each player an identical
		// but independent challenge.
		LevelRequisites.Requisite requisite2 = new LevelRequisites.Requisite();
		requisite2.item = requisite1.item;
		requisite2.type = requisite1.type;
		requisite2.amount = requisite1.amount;
		
		currentP1Challenge.requisites.Add(requisite1);
		currentP2Challenge.requisites.Add(requisite2);
		
		// The setters already ran Initialize(false) on the still-empty components. This call comes
		// after the requisite has been added.
		currentP1Challenge.Initialize(true);
		currentP2Challenge.Initialize(true);
		
		challengeDisablingTime = Time.time + challengeTime;
		
		if(challengeCreatedListeners != null) {
			// Created and missed events pass a null panel because they concern both players. Done
			// events pass the panel that finished.
			challengeCreatedListeners(this, null);
		}
	}
	
	/// <summary>
	/// Runs when challengeTime expires with neither challenge completed. Clearing through the
	/// setters destroys both components and restarts the wait.
	/// </summary>
	protected void DisableChallenge() {
		currentP1Challenge = null;
		currentP2Challenge = null;
		
		nextChallengeTime = Time.time + timeBetweenChallenges;
		
		if(challengeMissedListeners != null) {
			challengeMissedListeners(this, null);
		}
	}
	
	protected void OnChallengeCompleted(LevelRequisites requisite) {
		PiecesPanel doneOnPanel = panelP1;
		
		// Any challenge other than the current P1 challenge is credited to P2.
		if(requisite != currentP1Challenge) {
			doneOnPanel = panelP2;
		}
		
		if(requisitesDelegate != null) {
			requisitesDelegate.OnChallengeDone(this, doneOnPanel);
		}
		
		if(challengeDoneListeners != null) {
			challengeDoneListeners(this, doneOnPanel);
		}
		
		// Clearing both ends the challenge for the other player too, so only the first completion
		// counts.
		currentP1Challenge = null;
		currentP2Challenge = null;
		
		nextChallengeTime = Time.time + timeBetweenChallenges;
	}
	
	
	protected void RefillQueues() {
		List<Piece.PieceType> typesAvailable = LevelManager.instance.pieceTypesAvailable;
		List<Piece.PieceItem> itemsAvailable = LevelManager.instance.pieceItemsAvailable;
		
		if(requisitesToEnqueue <= 0) {
			requisitesToEnqueue = 2;
		}
		
		for(int i = 0; i < requisitesToEnqueue; i++) {
			LevelRequisites requisites1 = p1RequisitesParent.AddComponent<LevelRequisites>();
			LevelRequisites requisites2 = p2RequisitesParent.AddComponent<LevelRequisites>();
			
			// Integer Random.Range excludes its upper bound, hence the +1: min 1 and max 3 give 1,
			// 2 or 3 requisites per goal.
			int amountOfRequisite = Random.Range(minRequisites, maxRequisites + 1);
			for(int j = 0; j < amountOfRequisite; j++) {
				LevelRequisites.Requisite newRequisite = CreateRequisite(typesAvailable, itemsAvailable);
				
				LevelRequisites.Requisite copiedRequisite = new LevelRequisites.Requisite();
				copiedRequisite.item = newRequisite.item;
				copiedRequisite.type = newRequisite.type;
				copiedRequisite.amount = newRequisite.amount;
				
				requisites1.requisites.Add(newRequisite);
				requisites2.requisites.Add(copiedRequisite);
			}
			
			queueOfRequisitesOnPanel1.Enqueue(requisites1);
			queueOfRequisitesOnPanel2.Enqueue(requisites2);
		}
	}
	
	protected LevelRequisites.Requisite CreateRequisite(List<Piece.PieceType> typesAvailable, List<Piece.PieceItem> itemsAvailable) {
		LevelRequisites.Requisite newRequisite = new LevelRequisites.Requisite();
		// Half the time the goal is a piece type with item None, otherwise an item with type None.
		// Whichever list is chosen must be non-empty. The amount ranges from 1 to
		// maxAmountPerRequisite inclusive, for example 1 to 3 with the default.
		if(Random.value < 0.5f) {
			newRequisite.item = Piece.PieceItem.None;
			newRequisite.type = typesAvailable[Random.Range(0, typesAvailable.Count)];
		} else {
			newRequisite.item = itemsAvailable[Random.Range(0, itemsAvailable.Count)];
			newRequisite.type = Piece.PieceType.None;
		}
		
		newRequisite.amount = Random.Range(1, maxAmountPerRequisite + 1);
		
		return newRequisite;
	}
}

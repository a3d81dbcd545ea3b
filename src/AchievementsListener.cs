/*
 * Turns gameplay events into platform achievement unlocks and increments. Start subscribes to the
 * scene enemy, the versus rules, the panel validators and the static power-up events, skipping
 * enemy and power-up groups whose achievements are all unlocked already, and marks survival
 * thresholds already earned. Update then polls survival time, and the handlers share the flags
 * versusMode, damagedBeforeDie and challengeDone. OnDestroy removes every subscription, which
 * matters most for the static events that would otherwise keep calling this component. Hammer
 * colour progress is kept in PlayerPrefs so it carries across sessions.
 */
using UnityEngine;
using PlatformTools;
using System.Collections.Generic;

public class AchievementsListener : MonoBehaviour {

	/// <summary>
	/// The panel validator to get combo information.
	/// </summary>
	public PanelValidator[] panelValidator;

	/// <summary>
	/// The scene enemy to check his damageable status.
	/// </summary>
	public EnemyDamageable sceneEnemy;
	
	/// <summary>
	/// The survival manager to get the current survival state.
	/// </summary>
	public SurvivalRules survivalManager;

	/// <summary>
	/// The versus manager to get the current versus state.
	/// </summary>
	public VersusRules versusManager;

	/// <summary>
	/// Compared with survivalManager.totalTime and passed only when the time is strictly greater,
	/// so exactly 120 does not yet count.
	/// </summary>
	private const int survivalTimeLow = 120;
	private const int survivalTimeMid = 300;
	private const int survivalTimeMax = 420;

	private bool versusMode;
	private bool damagedBeforeDie;
	private bool challengeDone;

	/// <summary>
	/// Each flag drops to false once its achievement is unlocked or known to be, so each unlock
	/// call runs at most once per scene.
	/// </summary>
	private bool checkSurvivalLow = true;
	private bool checkSurvivalMid = true;
	private bool checkSurvivalMax = true;
	
	void Start(){
		//Setup enemy listeners for "Black Hawk" related achievements
		if(sceneEnemy != null)
			if(!Platform.IsAchievementUnlocked(Achievements.BLACK_HAWK) || !Platform.IsAchievementUnlocked(Achievements.BLACK_HAWK_M)){
				// Subscribed while either Black Hawk achievement is still locked; both handlers
				// share damagedBeforeDie.
				sceneEnemy.deathListeners += OnEnemyKilled;
				sceneEnemy.damageListeners += OnEnemyDamaged;
				Debug.Log("Listener Set");
			}
		
		//Setup versus listeners for "No Chance" and "Duel" related achievements
		if(versusManager != null){
			// Must be set before the combo loop below, which reads it to decide whether to listen
			// for full panels.
			versusMode = true;
			versusManager.challengeListeners += OnChallengeDone;
		}

		//Setup combo listeners for combo-related achievements
		if(panelValidator.Length > 0){
			for(int i = 0; i < panelValidator.Length; i++){
				panelValidator[i].comboListeners += OnComboDone;
				
				if(versusMode)
					panelValidator[i].piecesPanel.panelFullListeners += OnPanelFull;
			}
		}
		else
			Debug.LogError("Panel Validator not set in the editor!");
		
		//Setup dynamite listeners for dynamite-related achievements
		if( !Platform.IsAchievementUnlocked(Achievements.BIG_BANG) || !Platform.IsAchievementUnlocked(Achievements.AREA_OF_EFFECT) || !Platform.IsAchievementUnlocked(Achievements.LABORAL_ACCIDENT) ) {
			// This is a static event, so the subscription outlives the scene unless OnDestroy
			// removes it.
			PowerUp_Dynamite.explodeListeners += OnDynamiteExploded;
		}

		//Setup hammer listeners for hammer-related achievements
		if( !Platform.IsAchievementUnlocked(Achievements.QUARRY) || !Platform.IsAchievementUnlocked(Achievements.MULTICOLOR) || !Platform.IsAchievementUnlocked(Achievements.DANGEROUS_FRIENDSHIP) ){
			PowerUp_Hammer.hitListeners += OnHammerHit;
		}

		//Setup powerups usage listeners for powerups related achievements
		if( !Platform.IsAchievementUnlocked(Achievements.GRENADIER) ) {
			PowerUp.useListeners += OnDynamitePlaced;
		}

		//Setup survive listeners for survival time achievements
		if(Platform.IsAchievementUnlocked(Achievements.DAMN_IM_GOOD)){
			// The tiers cascade. The top one means all three are done, so survivalManager is
			// cleared and Update skips every check. LETS_ROCK clears low and mid, and
			// PIECE_OF_CAKE clears only low.
			checkSurvivalLow = false;
			checkSurvivalMid = false;
			checkSurvivalMax = false;
			survivalManager = null;
		}
		else if(Platform.IsAchievementUnlocked(Achievements.LETS_ROCK)){
			checkSurvivalLow = false;
			checkSurvivalMid = false;
		}
		else if(Platform.IsAchievementUnlocked(Achievements.PIECE_OF_CAKE)){
			checkSurvivalLow = false;
		}
	}

	/// <summary>
	/// Example: with all flags true and totalTime 301, PIECE_OF_CAKE and LETS_ROCK unlock in the
	/// same frame; above 420 DAMN_IM_GOOD unlocks and the manager is dropped, ending the checks.
	/// </summary>
	void Update (){
		//Check survival time table
		if(survivalManager != null){
			//Check if total time is above each threshold
			if(checkSurvivalLow && survivalManager.totalTime > survivalTimeLow){
				Platform.UnlockAchievement(Achievements.PIECE_OF_CAKE);
				checkSurvivalLow = false;
			}
			if(checkSurvivalMid && survivalManager.totalTime > survivalTimeMid){
				Platform.UnlockAchievement(Achievements.LETS_ROCK);
				checkSurvivalMid = false;
			}
			if(checkSurvivalMax && survivalManager.totalTime > survivalTimeMax){
				Platform.UnlockAchievement(Achievements.DAMN_IM_GOOD);
				checkSurvivalMax = false;

				//Remove survival manager to stop Update.
				survivalManager = null;
			}
		}
	}

	public void OnEnemyDamaged(EnemyDamageable enemy, int damageReceived){
		// Never reset by this component, so any earlier damage event rules out BLACK_HAWK_M for a
		// later kill.
		damagedBeforeDie = true;
	}

	public void OnEnemyKilled(EnemyDamageable enemy, int damageReceived){
		Platform.UnlockAchievement(Achievements.BLACK_HAWK);
		
		// BLACK_HAWK unlocks on any kill, BLACK_HAWK_M only when no damage event arrived first.
		if(!damagedBeforeDie){
			Platform.UnlockAchievement(Achievements.BLACK_HAWK_M);
		}
	}

	public void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo){
		// Only a combo of exactly five counts; four or six unlock nothing. GIVE_ME_FIVE is
		// incremented once per such combo.
		if(comboInfo.amount == 5){
			Platform.UnlockAchievement(Achievements.REPOKER);
			Platform.IncrementAchievement(Achievements.GIVE_ME_FIVE);

			if(versusMode){
				Platform.UnlockAchievement(Achievements.TAKE_THIS);
			}
		}
	}

	public void OnPanelFull(PiecesPanel panel){

		// Keeps the versusManager reads below from running outside versus mode.
		if(!versusMode || versusManager == null)
			return;

		Platform.IncrementAchievement(Achievements.RANDOM_FIGHTERS);
		Platform.UnlockAchievement(Achievements.DUEL);
		
		// NO_CHANCE requires that no challenge event fired before this panel filled.
		if(!challengeDone)
			Platform.UnlockAchievement(Achievements.NO_CHANCE);

		// Example: ratios 1.0 and 0.0 give max 1 and low 0, unlocking OVER_9000; ratios 0.9 and
		// 0.0 do not.
		float lowLevel = Mathf.Min(versusManager.p1LevelRatio, versusManager.p2LevelRatio);
		float maxLevel = Mathf.Max(versusManager.p1LevelRatio, versusManager.p2LevelRatio);

		if(maxLevel >= 1f && lowLevel <= 0f){
			Platform.UnlockAchievement(Achievements.OVER_9000);
		}
	}

	public void OnChallengeDone(VersusRules vs, PiecesPanel panel){
		challengeDone = true;
	}

	public void OnDynamitePlaced(PowerUp dynamite){
		// useListeners fires for every power-up; the exact type comparison ignores all others,
		// subclasses of PowerUp_Dynamite included.
		if(dynamite.GetType() == typeof(PowerUp_Dynamite)){

			Platform.IncrementAchievement(Achievements.GRENADIER);

			// Once the increments unlock GRENADIER, the handler removes itself so later uses no
			// longer call it.
			if(Platform.IsAchievementUnlocked(Achievements.GRENADIER))
				PowerUp.useListeners -= OnDynamitePlaced;
		}
	}

	public void OnDynamiteExploded(PowerUp_Dynamite dynamite, Collider[] targets, int numberOfPieces){
		// Only an explosion reporting exactly nine pieces counts.
		if(numberOfPieces == 9) {
			Platform.UnlockAchievement(Achievements.BIG_BANG);
		}

		// Targets without PlayerActionManager are skipped. Hitting the player whose ID matches the
		// dynamite owner's gives LABORAL_ACCIDENT, and any other player gives AREA_OF_EFFECT. One
		// blast can give both.
		for(int i = 0; i < targets.Length; i++){
			PlayerActionManager playerPlayingActions = targets[i].gameObject.GetComponent<PlayerActionManager>();

			if(playerPlayingActions != null){
				if(dynamite.player.playerID == playerPlayingActions.playerID){
					Platform.UnlockAchievement(Achievements.LABORAL_ACCIDENT);
				}
				else{
					Platform.UnlockAchievement(Achievements.AREA_OF_EFFECT);
				}
			}
		}
	}

	public void OnHammerHit(PowerUp_Hammer hammer, Transform target){
		// A target with a Piece component is treated as a piece even if it also has
		// PlayerActionManager.
		Piece hitPiece = target.gameObject.GetComponent<Piece>();
		PlayerActionManager hitPlayer = target.gameObject.GetComponent<PlayerActionManager>();
		//Set proper achievements related with hammer
		if(hitPiece != null){

			Platform.IncrementAchievement(Achievements.QUARRY);
			// Marks this piece type under MulticolorAchievement plus the type name; the check
			// reads seven fixed names, so only those types count.
			PlayerPrefs.SetInt("MulticolorAchievement"+hitPiece.type.ToString(), 1);
			checkSpecialAchievement(Achievements.MULTICOLOR);

		}else if(hitPlayer != null){
			Platform.IncrementAchievement(Achievements.DANGEROUS_FRIENDSHIP);
		}
	}

	//Helper function to check if the achievements related to hammer were done
	private void checkSpecialAchievement(Achievements achievement){	
		// Only MULTICOLOR is handled; any other argument, or an achievement already unlocked, does
		// nothing.
		if(!Platform.IsAchievementUnlocked(achievement) && achievement == Achievements.MULTICOLOR){
			byte amountChecked = 0;
			
			if(PlayerPrefs.GetInt("MulticolorAchievementWater", 0) == 1){
				amountChecked+=1;
			}
			if(PlayerPrefs.GetInt("MulticolorAchievementBrick", 0) == 1){
				amountChecked+=1;
			}
			if(PlayerPrefs.GetInt("MulticolorAchievementStone", 0) == 1){
				amountChecked+=1;
			}
			if(PlayerPrefs.GetInt("MulticolorAchievementWood", 0) == 1){
				amountChecked+=1;
			}
			if(PlayerPrefs.GetInt("MulticolorAchievementSand", 0) == 1){
				amountChecked+=1;
			}
			if(PlayerPrefs.GetInt("MulticolorAchievementGrass", 0) == 1){
				amountChecked+=1;
			}
			if(PlayerPrefs.GetInt("MulticolorAchievementGem", 0) == 1){
				amountChecked+=1;
			}

			// All seven types must be marked; six of seven leaves the count at 6 and nothing
			// unlocks.
			if(amountChecked == 7){
				Platform.UnlockAchievement(achievement);
			}
		}
	}

	/// <summary>
	/// Removes every handler Start may have added; removing a handler that was never added leaves
	/// the delegate unchanged, so the unconditional removals are harmless.
	/// </summary>
	void OnDestroy(){
		if(sceneEnemy != null){
			sceneEnemy.deathListeners -= OnEnemyKilled;
			sceneEnemy.damageListeners -= OnEnemyDamaged;
		}

		for(int i = 0; i < panelValidator.Length; i++){
			if(panelValidator[i] != null){
				panelValidator[i].comboListeners -= OnComboDone;
				panelValidator[i].piecesPanel.panelFullListeners -= OnPanelFull;
			}
		}

		if(versusManager != null){
			versusManager.challengeListeners -= OnChallengeDone;
		}

		PowerUp_Dynamite.explodeListeners -= OnDynamiteExploded;
		PowerUp.useListeners -= OnDynamitePlaced;
		PowerUp_Hammer.hitListeners -= OnHammerHit;
	}
}

/*
 * Plays at most one feedback sound per frame for combos and level endings. Start hooks the level
 * manager's start and end events and the combo events of the panel's validator. The current level
 * requisites are tracked through a property that moves its listener to the new object. Events call
 * PlayAudioClip, which queues a clip only when its priority is higher than what is already queued
 * this frame: combo scores 1 to 3, requisite 4, level end 5. LateUpdate plays the queued clip with
 * PlayOneShot and clears the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboSounds : MonoBehaviour {
    public AudioSource audio;
    public PiecesPanel panel;
    protected PanelValidator panelValidator;
    protected LevelRequisites mCurrentRequisites;
    public LevelRequisites currentRequisites {
        get {return mCurrentRequisites;}
        set {
            // Returning early on the same value avoids a double subscription; the old requisites
            // lose the listener before the new ones get it.
            if(mCurrentRequisites == value)
                return;
            
            if(mCurrentRequisites != null){
                mCurrentRequisites.requisitesProgressListeners -= OnRequisiteDone;
            }

            mCurrentRequisites = value;
            
            if(mCurrentRequisites != null){
                mCurrentRequisites.requisitesProgressListeners += OnRequisiteDone;
            }
        }
    }

    public AudioClip combo1Clip;
    public AudioClip combo2Clip;
    public AudioClip combo3Clip;
    public AudioClip requisiteCompleteClip;
    public AudioClip levelCompleteClip;

    protected int comboLevelDetected;

    protected AudioClip currentComboClip;

    protected LevelManager levelManager;

    void Start () {
        levelManager = LevelManager.instance;

        if(levelManager != null){
            levelManager.startListeners += OnLevelStarted;
            levelManager.levelEndListeners += OnLevelEnded;

            // The panel comes from the level manager first, and otherwise from a scene search
            // below.
            if(panel == null)
                panel = levelManager.panel;
        
            UpdateRequisites();
        }

        if(audio == null)
            audio = GetComponent<AudioSource>();

        if(panel == null)
            panel = GameObject.FindObjectOfType<PiecesPanel>();

        if(panel != null){
            panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);
            if(panelValidator != null){
                panelValidator.comboListeners += OnComboDone;
            }
        }
    }

    void OnDestroy() {
        // Assigning null through the property detaches the requisites listener.
        currentRequisites = null;

        if(levelManager != null){
            levelManager.startListeners -= OnLevelStarted;
            levelManager.levelEndListeners -= OnLevelEnded;
        }

        if(panelValidator != null){
            panelValidator.comboListeners -= OnComboDone;
        }
    }

    protected void UpdateRequisites(){
        if(levelManager != null && levelManager.currentLevelInfo != null)
            currentRequisites = levelManager.currentLevelInfo.requisites;
    }

    protected void OnLevelStarted(LevelInfo level){
        UpdateRequisites();
    }

    protected void OnLevelEnded(LevelInfo level){
        PlayAudioClip(levelCompleteClip, 5);

        UpdateRequisites();
    }

    protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo){
        // Combo scores outside 1 to 3 play no sound.
        switch(comboInfo.score){
            case 1:
                PlayAudioClip(combo1Clip, comboInfo.score);
                break;
            case 2:
                PlayAudioClip(combo2Clip, comboInfo.score);
                break;
            case 3:
                PlayAudioClip(combo3Clip, comboInfo.score);
                break;
        }
    }

    protected void OnRequisiteDone(LevelRequisites requisite, int score){

    }

    protected void OnRequisiteComplete(LevelRequisites requisite){
        PlayAudioClip(requisiteCompleteClip, 4);
    }

    protected void PlayAudioClip(AudioClip clip, int level){
        // Only a higher level replaces the queued clip. For example, combo 2 followed by combo 1
        // in the same frame keeps combo 2, and a level end (5) overrides both.
        if(level <= comboLevelDetected)
            return;
        
        currentComboClip = clip;
        comboLevelDetected = level;
    }

    void LateUpdate() {
        if(currentComboClip != null){
            if(audio != null)
                audio.PlayOneShot(currentComboClip);

            currentComboClip = null;
            // The reset lets any level queue again next frame; when no AudioSource exists, the
            // queued clip is dropped all the same.
            comboLevelDetected = 0;
        }
    }
}

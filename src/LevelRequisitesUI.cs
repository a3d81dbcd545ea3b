/*
 * Shows the current level's requisites as a vertical stack of RequisiteUI rows. Rows are reused by
 * index, created as needed and trimmed when the list shrinks, and a bottom placeholder slides down
 * when the list outgrows the panel. The level's requisites are re-read when the level starts, when
 * it ends and each time a row disappears; a row's update plays a sound, shakes the animator and
 * redraws. Every instance lists itself in a static registry from Awake until OnDestroy so callers
 * can find it by PanelValidator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelRequisitesUI : MonoBehaviour {
    public UILabel requisitesLabel;
    protected UIPanel panel;
    public Transform bottomPlaceholder;
    protected Vector3 bottomPlaceholderInitialPosition;

    public GameObject requisiteUIPrefab;
    
    public Transform requisitesParent;
    
    public LevelRequisites currentRequisites { get; set; }
    
    public List<RequisiteUI> requisiteUIs = new List<RequisiteUI>();

    /// <summary>
    /// The setter moves the combo subscription from the old validator to the new one, so only one
    /// validator notifies this UI at a time.
    /// </summary>
    protected PanelValidator mPanelValidator;
    public PanelValidator panelValidator {
        get {
            return mPanelValidator;
        }
        set {
            if (mPanelValidator == value) {
                return;
            }
            
            if (mPanelValidator != null) {
                mPanelValidator.comboListeners -= OnComboDone;
            }
            
            mPanelValidator = value;
            
            if (mPanelValidator != null) {
                mPanelValidator.comboListeners += OnComboDone;
            }
        }
    }
    
    public int minRequisitesToIncreasePanel = 4;
    public float scrollSpeed = 3f;
    public float spaceBetweenRequisites = 128f;

    protected LevelManager levelManager;
    
    /// <summary>
    /// Shared across all instances; entries are added in Awake and removed in OnDestroy.
    /// </summary>
    protected static List<LevelRequisitesUI> mCurrentRequisitesUI = new List<LevelRequisitesUI>();
    public static List<LevelRequisitesUI> currentRequisitesUI {
        get {
            return mCurrentRequisitesUI;
        }
    }
    /// <summary>
    /// Returns the first registered instance bound to the validator, or null if none is.
    /// </summary>
    public static LevelRequisitesUI RequisitesUIForPanelValidator(PanelValidator validator_) {
        for (int i = 0; i < currentRequisitesUI.Count; ++i) {
            if (currentRequisitesUI[i].panelValidator == validator_) {
                return currentRequisitesUI[i];
            }
        }
        
        return null;
    }
    
    public bool shouldUpdate = true;
    
    protected Animator animator;
    public static int hashed_TR_Shake = Animator.StringToHash("TR_Shake");
    public AudioSource audio;
    public AudioClip comboDoneClip;
    
    protected void Awake() {
        currentRequisitesUI.Add(this);
        
        panel = GetComponentInChildren<UIPanel>();
    }

    protected virtual void Start() {
        animator = GetComponentInChildren<Animator>();
        
        levelManager = LevelManager.instance;
        
        panelValidator = PanelValidator.GetPanelValidatorForPanel(levelManager.panel);
        if (panelValidator == null) {
            Debug.LogError("No PanelValidator");
        }
        
        // Waits for the level to start when it has not yet; otherwise applies the current level
        // immediately.
        if (!levelManager.hasStarted) {
            levelManager.startListeners += OnLevelStart;
        } else {
            OnLevelStart(levelManager.currentLevelInfo);
        }
        
        if (bottomPlaceholder != null) {
            // Captured before UpdateUI so placeholder targets are measured from the layout's
            // starting position.
            bottomPlaceholderInitialPosition = bottomPlaceholder.localPosition;
        }
        
        UpdateUI();
    }
    
    protected virtual void OnDestroy() {
        if (levelManager != null) {
            levelManager.startListeners -= OnLevelStart;
            levelManager.levelEndListeners -= OnLevelEnd;
        }
        
        if (currentRequisitesUI.Contains(this)) {
            currentRequisitesUI.Remove(this);
        }
        
        // Going through the setter detaches OnComboDone from the validator.
        panelValidator = null;
    }
    
    /// <summary>
    /// Hides the object when there are no requisites; the coroutine is started only when the object
    /// is active in the hierarchy and the component is enabled.
    /// </summary>
    public virtual void UpdateUI() {
        if (currentRequisites == null) {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        
        if (gameObject.activeInHierarchy && enabled) {
            StopCoroutine(InternalUpdateUI());
            StartCoroutine(InternalUpdateUI());
        }
    }
    
    protected virtual IEnumerator InternalUpdateUI() {
        int requisitesAmount = currentRequisites.requisites.Count;
        
        int i = 0;
        
        // Set label numbers
        for (i = 0; i < requisitesAmount; ++i) {
            LevelRequisites.Requisite requirement = currentRequisites.requisites[i];
            GameObject requisiteUIObject;
            // Rows are reused by index, and a new one is created only when the list is longer than
            // any earlier one.
            if (i < requisiteUIs.Count) {
                requisiteUIObject = requisiteUIs[i].gameObject;
            } else {
                requisiteUIObject = GameObjectUtils.Instantiate(requisiteUIPrefab, true, requisitesParent);
            }

            requisiteUIObject.transform.localScale = Vector3.one;
            
            // Rows stack downwards, e.g. with 128 spacing the third row (i = 2) sits at y = -256.
            requisiteUIObject.transform.localPosition = new Vector3(0f, -i * spaceBetweenRequisites, 0f);
            
            RequisiteUI requisite = requisiteUIObject.GetComponent<RequisiteUI>();
            if (requisite != null) {
                requisite.ShowRequisite(requirement);

                if (shouldUpdate) {
                    if (panel != null) {
                        panel.SetDirty();
                        panel.RebuildAllDrawCalls();
                    }
                    
                    // A vanishing row re-reads the level's requisites and redraws.
                    requisite.callOnDisappear = (RequisiteUI r) => {
                        OnRequisiteDone(requisite);
                    };
                    
                    requisite.callOnUpdate = () => {
                        if (audio != null) {
                            audio.PlayOneShot(comboDoneClip);
                        }
                        
                        if (animator != null) {
                            animator.SetTrigger(hashed_TR_Shake);
                        }
                        
					    UpdateUI();
                    };
                }
                    
                // Only new rows are recorded; objects without a RequisiteUI component are never
                // recorded.
                if (i >= requisiteUIs.Count) {
                    requisiteUIs.Add(requisite);
                }
            }
        }

        int requisitesCount = requisiteUIs.Count;
        if (requisitesCount > requisitesAmount) {
            // Surplus rows from a longer earlier list are destroyed and dropped from the list.
            for (int j = requisitesAmount; j < requisitesCount; ++j) {
                Destroy(requisiteUIs[j].gameObject);
            }
            
            requisiteUIs.RemoveRange(requisitesAmount, requisitesCount - requisitesAmount);
        }
        
        // Only requisites beyond minRequisitesToIncreasePanel lower the placeholder, e.g. 6
        // requisites, minimum 4, spacing 128 and parent scale 1 give a drop of 256.
        Vector3 bottomTargetPosition = bottomPlaceholderInitialPosition - Vector3.up * Mathf.Max(0, currentRequisites.requisites.Count - minRequisitesToIncreasePanel) * spaceBetweenRequisites * requisitesParent.localScale.y;
        
        StopCoroutine(MovePlaceholder(bottomTargetPosition));
        StartCoroutine(MovePlaceholder(bottomTargetPosition));
        
        yield break;
    }
    
    /// <summary>
    /// Eases the placeholder towards the target each frame by a factor of scrollSpeed times
    /// deltaTime, then snaps once within about 2.24 units (squared distance 5).
    /// </summary>
    protected IEnumerator MovePlaceholder(Vector3 position) {
        while (true) {
            if (bottomPlaceholder == null || (bottomPlaceholder.localPosition - position).sqrMagnitude <= 5f) {
                break;
            }
            
            bottomPlaceholder.localPosition = Vector3.Lerp(bottomPlaceholder.localPosition, position, scrollSpeed * Time.deltaTime);
            
            yield return null;
        }

        if (bottomPlaceholder != null) {
            bottomPlaceholder.localPosition = position;
        }
    }
    
    /// <summary>
    /// Returns the first row whose requisite matches the combo's piece type, for Type or All
    /// results, or its item, for Item or All results; null when no row matches.
    /// </summary>
    public RequisiteUI RequisiteUIForComboInfo(ComboInfo comboInfo) {
        Piece.PieceItem item = comboInfo.pieceItem;
        Piece.PieceType type = comboInfo.pieceType;
        Piece.ComboResult resultType = comboInfo.comboType;
        
        for (int i = 0; i < requisiteUIs.Count; ++i) {
            LevelRequisites.Requisite requisite = requisiteUIs[i].requisite;
            if ((requisite.type == type && (resultType == Piece.ComboResult.Type || resultType == Piece.ComboResult.All)) || 
                (requisite.item == item && (resultType == Piece.ComboResult.Item || resultType == Piece.ComboResult.All))) {
                return requisiteUIs[i];
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Swaps the start subscription for the end one, so the start handler runs once per level.
    /// </summary>
    public void OnLevelStart(LevelInfo level) {
        levelManager.startListeners -= OnLevelStart;
        levelManager.levelEndListeners += OnLevelEnd;
        
        if (levelManager.currentLevelInfo != null) {
            currentRequisites = levelManager.currentLevelInfo.requisites;
        }
        
        UpdateUI();
    }
    
    public void OnLevelEnd(LevelInfo level) {
        if (levelManager != null && levelManager.currentLevelInfo != null) {
            currentRequisites = levelManager.currentLevelInfo.requisites;
        }
    }

    protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo) {
    }
    
    protected virtual void OnRequisiteDone(RequisiteUI requisiteUI) {
        if (levelManager.currentLevelInfo != null) {
            currentRequisites = levelManager.currentLevelInfo.requisites;
        }
        
        UpdateUI();
    }
}

/*
 * Shows one LevelRequisites at a time, keeping one more queued in nextRequisites. ShowRequisites
 * shows the new one at once only when nothing is current; otherwise it waits until a requisite
 * finishes. UpdateUI plays the hide or show animation and restarts the display coroutine. When an
 * animation ends, the widget's alpha matches whether anything is shown.
 */
using UnityEngine;

public class VersusRequisitesUI : LevelRequisitesUI {

    public static int hashed_TR_Show = Animator.StringToHash("TR_Show");
    public static int hashed_TR_Hide = Animator.StringToHash("TR_Hide");

    protected LevelRequisites nextRequisites;
    
    public UIWidget widget;

    protected override void Start() {
        animator = GetComponentInChildren<Animator>();

		if (bottomPlaceholder != null) {
			bottomPlaceholderInitialPosition = bottomPlaceholder.localPosition;
		}
	
        UpdateUI();
    }

    void OnEnable() {
        UpdateUI();
    }

    public void ShowRequisites(LevelRequisites requisites_) {
        nextRequisites = requisites_;

        if (panel != null) {
            panel.SetDirty();
        }

        // If requisites are already shown, the new ones wait for OnRequisiteDone.
        if (currentRequisites == null) {
            currentRequisites = nextRequisites;
            UpdateUI();
        }
    }

    public void Clear() {
        currentRequisites = null;
        UpdateUI();
    }

    protected override void OnRequisiteDone(RequisiteUI requisiteUI) {
        // nextRequisites is kept, so if nothing new was queued the same requisites stay current
        // and are shown again.
        currentRequisites = nextRequisites;
        UpdateUI();
    }

    public override void UpdateUI() {
        if (currentRequisites == null) {

            if (animator != null) {
                animator.SetTrigger(hashed_TR_Hide);
            }

            return;
        } else {
            if (animator != null) {
                // Clearing a pending hide stops an earlier Clear from hiding the panel right after
                // it is shown.
                animator.ResetTrigger(hashed_TR_Hide);
                animator.SetTrigger(hashed_TR_Show);
            }
        }

        // Coroutines can start only on an active, enabled behaviour; OnEnable calls UpdateUI again
        // to cover that case.
        if (gameObject.activeInHierarchy && enabled) {
            StopCoroutine(InternalUpdateUI());
            StartCoroutine(InternalUpdateUI());
        }
    }

    public void OnAnimationEnded() {
        // Alpha 0 keeps a hidden panel invisible after its animation; alpha 1 restores it.
        if (currentRequisites == null) {
            if (widget != null) {
                widget.alpha = 0;
            }
        } else {
            if (widget != null) {
                widget.alpha = 1;
            }
        }
    }
}

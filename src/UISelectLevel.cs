/*
 * Locks level-select buttons above the highest unlocked level, but never below startingLevelIndex,
 * then has the sibling navigator rebuild its buttons.
 */
using UnityEngine;

public class UISelectLevel : MonoBehaviour {

    public int startingLevelIndex = 1;

	// Use this for initialization
	void Awake () {
		ActionSelectGameMode[] actions = GetComponentsInChildren<ActionSelectGameMode>();
        int currentLevel = Mathf.Max(UnlockNextLevel.MaxUnlockedLevel(), startingLevelIndex);

        for (int i = 0; i < actions.Length; i++) {
			ActionSelectGameMode selectActions = actions[i];
			
			UIButton button = selectActions.GetComponent<UIButton>();
			
			if (button == null) {
				continue;
			}

            // E.g. with level 3 unlocked, level 4 and above are shown disabled and can't be used.
            bool locked = selectActions.levelIndex > currentLevel;

			button.SetState(locked ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal, true);
			button.enabled = !locked;
		}

        UIControllerNavigable navigator = GetComponent<UIControllerNavigable>();

        if (navigator != null) {
            // This runs after every enabled flag has been set, so the rebuild sees the final
            // states.
            navigator.UpdateButtons();
        }
	}
}

/*
 * Drives a controls-remapping screen for one Rewired player. Changing playerId swaps the player,
 * and the player setter saves the old player's controller choice before loading the new one's data
 * and maps. The keyboard-or-joystick choice is kept in PlayerPrefs under "CTYPE_" plus the player
 * id (1 joystick, 0 keyboard, -1 or absent for none saved), and each rebuild re-reads it.
 * CreateLayout refreshes the controller selector, enables the matching controller maps and
 * rebuilds the grid of UIMappingButtons. OnDisable saves Rewired's user data store.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputsControllerForPlayer : MonoBehaviour {
    public UIOptionsSelector playerSelector;
    public UILabel playerLabel;
    public UIOptionsSelector controllerTypeSelector;
    public UILabel controllerTypeLabel;
    
    /// <summary>
    /// Zero-based Rewired player index; UserInputManager is queried with this value plus one.
    /// </summary>
    protected int mPlayerId;
    protected Rewired.Player mPlayer;
    
    public int playerId {
        get {
            return mPlayerId;
        }
        set {
            // Returning early on an unchanged id avoids re-saving and reloading maps for the same
            // player.
            if (mPlayerId == value) {
                // Same Player, do nothing
                return;
            }
            
            // Clamped to the valid Rewired range, e.g. with 4 players a request for 7 becomes 3.
            mPlayerId = Mathf.Clamp(value, 0, Rewired.ReInput.players.allPlayerCount - 1);
            player = Rewired.ReInput.players.GetPlayer(playerId);
            userInput = UserInputManager.instance.UserInputForID(mPlayerId + 1, false);
        }
    }
    
    public Rewired.Player player {
        get { return mPlayer; }
        set {
            if (mPlayer == value) {
                return;
            }
            if (value == null) {
                return;
            }
            
            // Runs before mPlayer changes, so the current controllerType is stored under the
            // outgoing player's id, not the incoming one's.
            SaveControllerForPlayer();
            
            mPlayer = value;
            
            if (Rewired.ReInput.userDataStore != null) {
                Rewired.ReInput.userDataStore.Load();
            }
            
            if (playerLabel != null) {
                playerLabel.text = Localization.Get("PLAYER" + (playerId + 1));
            }
            
            SetupControllerMaps();
        }
    }
    
    public GameObject mappingButtonPrefab;
    public GameObject axisPrefab;

    public UIGrid buttonsGrid;
    
    /// <summary>
    /// Controller that will be connected to.
    /// </summary>
    protected Rewired.Player selectionPlayer;
    /// <summary>
    /// Controller type used by selected player.
    /// </summary>
    protected Rewired.ControllerType controllerType;
    
    /// <summary>
    /// Menu where this controller is used.
    /// </summary>
    public UIMenuController menuController;

    protected List<UIMappingButton> mappingButtons = new List<UIMappingButton>();
    
    public bool showAxisForControllers = true;
    
    protected UserInput userInput;
    
    /// <summary>
    /// Registers the player selector, then builds the layout; because the player setter ignores an
    /// unchanged player, re-enabling with the same player skips its save and reload.
    /// </summary>
    protected void OnEnable() {
        if (playerSelector != null) {
            // One less than the player count; the selector's indexing convention is not visible
            // here.
            playerSelector.numberOfOptions = Rewired.ReInput.players.allPlayerCount - 1;
            playerSelector.selectedListeners += OnPlayerChanged;
        }
        
        // Always Rewired's first player, whatever playerId holds.
        selectionPlayer = Rewired.ReInput.players.GetPlayer(0);
        
        player = Rewired.ReInput.players.GetPlayer(playerId);

        CreateLayout();
    }
    
    /// <summary>
    /// Persists any remaps to the user data store and detaches the handler that OnEnable attached,
    /// so repeated enable cycles do not stack subscriptions.
    /// </summary>
    protected void OnDisable() {
        if (Rewired.ReInput.userDataStore != null) {
            Rewired.ReInput.userDataStore.Save();
        }
        
        if (playerSelector != null) {
            playerSelector.selectedListeners -= OnPlayerChanged;
        }
        
        if (UserInputManager.instance != null) {
            UserInputManager.instance.UpdateInputsStatus();
        }
    }

    public void CreateLayout() {
        CreateGridsForAssignableButtons();
    }
    
    protected void CreateGridsForAssignableButtons() {
        if (Rewired.ReInput.players == null) {
            return;
        }

        if (controllerTypeSelector != null) {
            // -1 marks a player with no saved choice; only 1 counts as joystick.
            int controllerTypeSavedForPlayer = PlayerPrefs.GetInt("CTYPE_" + player.id, -1);
            bool usesJoystick = controllerTypeSavedForPlayer == 1;
            if (userInput != null) {
                // A saved joystick choice falls back to keyboard while userInput reports the
                // joystick disconnected.
                usesJoystick = usesJoystick && !userInput.joystickDisconnected;
            }
            
            controllerType = usesJoystick ? Rewired.ControllerType.Joystick : Rewired.ControllerType.Keyboard;
            
            // Detaching before the selector is reconfigured and attaching again afterwards keeps
            // exactly one subscription, however often the layout is rebuilt.
            controllerTypeSelector.selectedListeners -= OnControllerTypeChanged;
            
            int availableControllers = ControllersAvailableForPlayer(player);
            
            // Keyboard plus at most one joystick, so 1 or 2 options; index 0 is keyboard and index
            // 1 joystick, matching OnControllerTypeChanged.
            controllerTypeSelector.numberOfOptions = 1 + availableControllers;
            
            // May be -1 when nothing has been saved for this player.
            controllerTypeSelector.currentIndex = controllerTypeSavedForPlayer;
            controllerTypeSelector.userInput = UserInputManager.instance.DefaultUIUserInput();
            controllerTypeSelector.selectedListeners += OnControllerTypeChanged;
            
            string controllerKey = controllerType == Rewired.ControllerType.Keyboard ? "KEYBOARD" : "GAMEPAD";
            if (availableControllers <= 0) {
                controllerKey = "CONTROLS_CONTROLLER_NOT_AVAILABLE";
                controllerType = Rewired.ControllerType.Keyboard;
            } else {
                int joystickID = UserInputManager.AvailableControllerIdForPlayer(player);
                // The controller of the chosen type and id is added to both this player and
                // Rewired's system player if this player lacks it.
                if (!player.controllers.ContainsController(controllerType, joystickID)) {
                    player.controllers.AddController(controllerType, joystickID, false);
                    Rewired.ReInput.players.SystemPlayer.controllers.AddController(controllerType, joystickID, false);
                }
            }

            if (controllerTypeLabel != null) {
                controllerTypeLabel.text = Localization.Get(controllerKey);
            }
        }
        
        SetupControllerMaps();

        PopulateGridWithPlayer(buttonsGrid, player);
    }
    
    /// <summary>
    /// Destroys every existing grid child and forgets the old buttons before rebuilding, so the
    /// grid never mixes buttons from two players or controller types.
    /// </summary>
    protected void PopulateGridWithPlayer(UIGrid grid, Rewired.Player player) {
        if (grid == null || player == null) {
            return;
        }
        
        // Clear child grid
        List<Transform> children = grid.GetChildList();
        for (int i = 0; i < children.Count; ++i) {
            grid.RemoveChild(children[i]);
            Object.Destroy(children[i].gameObject);
        }
        
        mappingButtons.Clear();

        UpdateGridValues(grid);
    }

    protected void UpdateGridValues(UIGrid grid) {
        // Only user-assignable actions of the in-game category get a row; actions that are neither
        // Axis nor Button are skipped.
        IEnumerable<Rewired.InputAction> actionsInCategory = Rewired.ReInput.mapping.UserAssignableActionsInCategory(InputMappings.CategoryInGame, true);
        foreach (Rewired.InputAction action in actionsInCategory) {
            if (action.type == Rewired.InputActionType.Axis) {
                CreateInputForAxis(player, action, grid, controllerType);
            } else if (action.type == Rewired.InputActionType.Button) {
                CreateAssignableButton(player, action, grid, controllerType);
            }
        }
        
        grid.repositionNow = true;
        
        // Expects menuController to be assigned, since it is dereferenced without a check.
        menuController.UpdateButtons();
    }
    
    protected void CreateAssignableButton(Rewired.Player player, Rewired.InputAction action, UIGrid grid, Rewired.ControllerType controllerType) {
        GameObject item = GameObjectUtils.Instantiate(mappingButtonPrefab);
        if (item == null) {
            return;
        }

        // Get control and assign context
        UIMappingButton mappingButton = item.GetComponent<UIMappingButton>();
        if (mappingButton != null) {
            mappingButton.controllerType = controllerType;
            mappingButton.player = player;
            mappingButton.inputAction = action;
            mappingButton.menuController = menuController;
            // Context must be set before Initialize is called.
            mappingButton.Initialize();
            
            mappingButtons.Add(mappingButton);
        }

        // Reposition
        grid.AddChild(item.transform);
        // Scale is reset after parenting to the grid so the item shows at unit scale.
        item.transform.localScale = Vector3.one;
    }

    protected void CreateInputForAxis(Rewired.Player player, Rewired.InputAction action, UIGrid grid, Rewired.ControllerType controllerType) {
        // With showAxisForControllers off, axis rows appear only for the keyboard.
        if (!showAxisForControllers && controllerType == Rewired.ControllerType.Joystick) {
            return; // Should not to be changed
        }

        // Creation
        GameObject item = GameObjectUtils.Instantiate(axisPrefab);
        if (item == null) {
            return;
        }

        // Get control & assign context
        UIMappingButton mappingButton = item.GetComponent<UIMappingButton>();
        if (mappingButton != null) {
            mappingButton.controllerType = controllerType;
            mappingButton.player = player;
            mappingButton.inputAction = action;
            mappingButton.menuController = menuController;
            mappingButton.Initialize();
            
            mappingButtons.Add(mappingButton);
        }

        // Organize
        grid.AddChild(item.transform);
        
        item.transform.localScale = Vector3.one;
    }

    protected void OnControllerTypeChanged(UIOptionsSelector selector, int current) {
        // Index 0 is keyboard; any other index is joystick.
        controllerType = current == 0 ? Rewired.ControllerType.Keyboard : Rewired.ControllerType.Joystick;
        
        // Must be saved before CreateLayout, because the rebuild reads the controller type back
        // from PlayerPrefs and would otherwise restore the old choice.
        SaveControllerForPlayer();
        
        // Reload Layout
        CreateLayout();
        SetupControllerMaps();
        
        SaveControllerForPlayer();
        PopulateGridWithPlayer(buttonsGrid, player);
    }
    
    /// <summary>
    /// Saves the controller selection for the current player
    /// </summary>
    protected void SaveControllerForPlayer() {
        if (player == null) {
            return;
        }

        // Writes 1 for joystick and 0 for keyboard, so a saved value is never -1.
        int currentSettings = controllerType == Rewired.ControllerType.Joystick ? 1 : 0;
        PlayerPrefs.SetInt("CTYPE_" + player.id, currentSettings);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Mapping for player changed
    /// </summary>
    /// <param name="selector"></param>
    /// <param name="current"></param>
    protected void OnPlayerChanged(UIOptionsSelector selector, int current) {
        playerId = Mathf.Clamp(current, 0, Rewired.ReInput.players.allPlayerCount);
        
        CreateLayout();
    }

    /// <summary>
    /// Re-derives controllerType from PlayerPrefs and enables the matching maps. Keyboard maps use
    /// layout player.id + 1 when a choice was saved and layout 0 otherwise; joystick maps use
    /// layout 0. Example: player id 2 with keyboard saved enables keyboard maps of layout 3 and
    /// disables the other non-common ones.
    /// </summary>
    protected void SetupControllerMaps() {
        int controllerTypeSavedForPlayer = PlayerPrefs.GetInt("CTYPE_" + player.id, -1);
        bool usesJoystick = controllerTypeSavedForPlayer == 1;
        if (userInput != null) {
            usesJoystick = usesJoystick && !userInput.joystickDisconnected;
        }
        
        controllerType = usesJoystick ? Rewired.ControllerType.Joystick : Rewired.ControllerType.Keyboard;
        
        int joystickID = 0;
        int layoutID = 0;
        if (controllerType == Rewired.ControllerType.Keyboard) {
            if (controllerTypeSavedForPlayer != -1) {
                layoutID = player.id + 1;
            }
        } else {
            joystickID = UserInputManager.AvailableControllerIdForPlayer(player);
            // No joystick is available, so the keyboard is used with layout 0.
            if (joystickID == -1) {
                controllerType = Rewired.ControllerType.Keyboard;
            }
        }
        
        // Starting candidate, category 0 with layout playerId + 1; the loop below replaces it with
        // any map whose layout matches layoutID.
        Rewired.ControllerMap mapToEnable = player.controllers.maps.GetMap(controllerType, joystickID, 0, playerId + 1);
        
        Rewired.ControllerMap defaultMapForKeyboard = null;
        foreach (Rewired.ControllerMap map in player.controllers.maps.GetAllMaps()) {
            if (map.categoryId == 1) { // Common maps are always enabled;
                map.enabled = true;
                continue;
            }
            
            if (defaultMapForKeyboard == null && map.controllerType == Rewired.ControllerType.Keyboard) {
                defaultMapForKeyboard = map;
            }
            
            // Without a saved choice, the first joystick map found switches this player to
            // joystick for the rest of the loop.
            if (controllerTypeSavedForPlayer == -1 && map.controllerType == Rewired.ControllerType.Joystick) {
                // No preferences for the player, but there a joystick available; use it.
                controllerTypeSavedForPlayer = 1;
                controllerType = Rewired.ControllerType.Joystick;
                map.enabled = true;
            }
            
            // With keyboard chosen, each joystick met among the maps is detached from this player.
            if (controllerType == Rewired.ControllerType.Keyboard && map.controllerType == Rewired.ControllerType.Joystick) {
                Debug.Log("Removing joystick from " + player.id);
                player.controllers.RemoveController(map.controllerType, map.controllerId);
            } else {
                if (map.layoutId == layoutID) {
                    mapToEnable = map;
                    map.enabled = true;
                } else {
                    map.enabled = false;
                }
            }
        }
        
        // Existing buttons are kept in step with the new type and player without being rebuilt.
        foreach (UIMappingButton mappingButton in mappingButtons) {
            if (mappingButton == null) {
                continue;
            }
            
            mappingButton.controllerType = controllerType;
            mappingButton.player = player;
        }

        if (controllerTypeLabel != null) {
            string key = controllerType == Rewired.ControllerType.Keyboard ? "KEYBOARD" : "GAMEPAD";
            controllerTypeLabel.text = Localization.Get(key);
        }

        // Enabled last, so the chosen map ends up enabled even if the loop turned it off.
        if (mapToEnable != null) {
            mapToEnable.enabled = true;
        }
    }

    /// <summary>
    /// Returns 0 or 1, since at most one joystick id is looked up for the player.
    /// </summary>
    protected int ControllersAvailableForPlayer(Rewired.Player player) {
        int joystickID = UserInputManager.AvailableControllerIdForPlayer(player);
        if (joystickID == -1) {
            return 0;
        }

        return 1;
    }
    
    public void RestoreToDefaultsForCurrentPlayer() {
        if (player == null) {
            return;
        }

        RestoreToDefaults(player);
    }

    /// <summary>
    /// Reloads default joystick and keyboard maps, then acts as if keyboard (index 0) were picked:
    /// it is saved and the layout is rebuilt.
    /// </summary>
    public void RestoreToDefaults(Rewired.Player player_) {
        if (player_ == null) {
            return;
        }

        player_.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Joystick);
        player_.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
        
        OnControllerTypeChanged(controllerTypeSelector, 0);
    }
}

/*
 * Lets each player pick a character on a shared selection screen. Every instance registers in a
 * static list, and UpdateUI redraws the UI of all registered selectors whenever one player's state
 * changes. OnEnable binds to the UserInput for the player's ID. Horizontal UI joystick moves cycle
 * the character type. A Submit release moves a player from enabled to selected, and then starts
 * the game. A Back release goes the other way and finally pops the UI stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelector : MonoBehaviour {
    /// <summary>
    /// Shared by every selector; instances are added in Awake and removed in OnDestroy.
    /// </summary>
    static protected List<CharacterSelector> characterSelectors = new List<CharacterSelector>();

    public CharacterType characterType {
        get {return selectorInfo.type;}
        set {
            selectorInfo.type = value;

            // This setter and the color setter redraw the UI of every selector, not only this one.
            UpdateUI();
        }
    }
    public Color characterColor{
        get {return selectorInfo.color;}
        set {
            selectorInfo.color = value;

            UpdateUI();
        }
    }

    public CharacterSelectionUI selectionUI;
    public GameObject previousUI;
    public GameObject parentUI;
    public CharacterSelectionInfo selectorInfo;

    void Awake(){
        characterSelectors.Add(this);
    }

    void OnDestroy() {
        if(characterSelectors.Contains(this)){
            characterSelectors.Remove(this);
        }
    }

    protected UserInput userInput;

    protected Directions lastDirection;

    protected GameSetupManager setupManager;

    void OnEnable(){
        setupManager = GameSetupManager.instance;

        userInput = UserInputManager.instance.UserInputForID(selectorInfo.playerID, true);

        if(userInput != null){
            userInput.joystickListeners += OnJoystickEvent;
            userInput.keyListeners += OnKeyEvent;
        }

        UpdateUI();
    }

    void OnDisable(){
        if(userInput != null){
            userInput.joystickListeners -= OnJoystickEvent;
            userInput.keyListeners -= OnKeyEvent;
        }
    }

    protected void OnKeyEvent(ActionKeys actionKey, KeyState keyState, float downTime){
        // Keys act only on release.
        if(keyState != KeyState.Up)
            return;
        
        switch(actionKey){
            case ActionKeys.MenuSubmit:
                ConfirmCharacterForPlayer();
                break;
            case ActionKeys.MenuBack:
                DeselectCharacterForPlayer();
                break;
        }
    }

    protected void OnJoystickEvent(Directions direction, Vector3 rawMovement, bool uiMove){
        if(selectorInfo.selected || !selectorInfo.selectionEnabled || !uiMove)
            return;

        // Storing lastDirection makes a held stick step only once until the direction changes.
        // Going back to None re-arms it; for example, Right, Right, None, Right gives two steps.
        if(direction == lastDirection) // Same movement, return
            return;

        lastDirection = direction;

        if(direction == Directions.None) // No movement
            return;

        Vector3 dirVector = DirectionUtilities.DirectionToVector(direction);

        if(dirVector.x != 0){
            // The x component of the direction vector, cast to int, is the step passed to
            // IterateTo; vertical moves change nothing.
            characterType = CharacterAppearanceManager.instance.IterateTo(characterType, (int)dirVector.x);
        }
        else if(dirVector.y != 0){
        }
    }

    public void ConfirmCharacterForPlayer(){
        CharacterAppearanceManager manager = CharacterAppearanceManager.instance;
        CharacterAppearanceManager.CharacterAppearanceInfo info = manager.CharacterAppearanceForType(selectorInfo.type);
        // A locked character cannot be confirmed.
        if(info != null && info.locked)
            return;

        // The first Submit only turns selection on for this player.
        if(!selectorInfo.selectionEnabled){
            selectorInfo.selectionEnabled = true;

            UpdateUI();

            return;
        }

        // The check runs before this player is marked, and it includes this player. So the Submit
        // that completes the last selection does not start the game. For example, with two
        // players, P2's first selecting Submit finds P2 unselected; the next Submit from either
        // player starts the game.
        bool allSelected = true;

        for(int i = 0; i < characterSelectors.Count; i++){
            CharacterSelectionInfo selectionInfo = characterSelectors[i].selectorInfo;
            if(!selectionInfo.selected){
                allSelected = false;
            }
        }

        if(!selectorInfo.selected){
            selectorInfo.selected = true;

            UpdateUI();
        }

        if(allSelected){
            GameSetupManager.instance.StartGame();
        }
    }

    public void DeselectCharacterForPlayer(){
        // Back from an enabled but unselected state turns selection off.
        if(selectorInfo.selectionEnabled && !selectorInfo.selected){
            selectorInfo.selectionEnabled = false;
            
            UpdateUI();
            
            return;
        }

        // The check runs before this player is deselected, and a selected player is always
        // enabled, so the stack pops only when Back comes from a player whose selection is already
        // off and no other selector has selection on.
        bool allDeselected = true;

        for(int i = 0; i < characterSelectors.Count; i++){
            CharacterSelectionInfo selectionInfo = characterSelectors[i].selectorInfo;
            if(selectionInfo.selectionEnabled){
                allDeselected = false;
            }
        }

        if(selectorInfo.selected){
            selectorInfo.selected = false;
            
            UpdateUI();
        }

        if(allDeselected){
            UIStack.instance.Pop();
        }
    }

    protected void UpdateUI(){
        for(int i = 0; i < characterSelectors.Count; i++){
            CharacterSelectionUI ui = characterSelectors[i].selectionUI;
            if(ui != null)
                ui.ShowCharacterInfo(characterSelectors[i].selectorInfo);
        }
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    static public bool AllPlayersSelected(){
        for(int i = 0; i < characterSelectors.Count; i++){
            CharacterSelectionInfo info = characterSelectors[i].selectorInfo;
            if(!info.selected){
                return false;
            }
        }

        return true;
    }
}

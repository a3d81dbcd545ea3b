/*
 * Per-player selection state: a player ID set in the Inspector, plus runtime flags, chosen type
 * and color hidden from it.
 */
using UnityEngine;

[System.Serializable]
public class CharacterSelectionInfo {
    public int playerID;
    [HideInInspector]
    public bool selected;
    [HideInInspector]
    public bool selectionEnabled;
    [HideInInspector]
    public CharacterType type;
    [HideInInspector]
    public Color color;
}

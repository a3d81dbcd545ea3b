/*
 * Refreshes one player's slot from that player's selection info, fetched from GameSetupManager by
 * playerID whenever the slot is enabled. Each refresh replaces the model under modelParent, tints
 * the picture and picks a single prompt.
 */
using UnityEngine;

public class CharacterSelectionUI : MonoBehaviour
{
	public int playerID = 1;
	public Transform modelParent;
	public GameObject currentCharacterObject;
	public UITexture characterUITexture;
	public UILabel instructionsLabel;
	public UILabel warnLabel;

	protected CharacterAppearanceManager appearanceManager;

	void OnEnable()
	{
		ShowCharacterInfo(GameSetupManager.instance.CharacterInfoForPlayerID(playerID));
	}
	
	/// <summary>
	/// Returns early, leaving the previous model, picture and text, when the info or its appearance
	/// entry is null.
	/// </summary>
	public void ShowCharacterInfo(CharacterSelectionInfo info)
	{
		if(info == null)
		{
			return;
		}

		if(appearanceManager == null)
		{
			appearanceManager = CharacterAppearanceManager.instance;
		}

		CharacterAppearanceManager.CharacterAppearanceInfo charInfo = appearanceManager.CharacterAppearanceForType(info.type);
		if(charInfo == null)
		{
			return;
		}

		if(modelParent != null && charInfo.characterPrefab != null) 
		{
			// Destroys the previous model first so only one stays under modelParent.
			if(currentCharacterObject != null)
			{
				Destroy(currentCharacterObject);
			}

			currentCharacterObject = GameObjectUtils.Instantiate(charInfo.characterPrefab, true, modelParent);
		}

		if(characterUITexture != null)
		{
			characterUITexture.mainTexture = charInfo.texture;
			// Shows unconfirmed picks in gray and confirmed ones in white.
			if(info.selected)
			{
				characterUITexture.color = Color.white;
			}
			else
			{
				characterUITexture.color = Color.gray;
			}
		}

		warnLabel.text = string.Empty;
		instructionsLabel.text = string.Empty;

		// Only the first matching case sets text, so the start prompt wins even over a locked
		// character.
		if(CharacterSelector.AllPlayersSelected())
		{
			warnLabel.text = "Press _USE_ to start!";
		}
		else if(charInfo.locked)
		{
			warnLabel.text = "Character locked";
		}
		else if(!info.selectionEnabled)
		{
			warnLabel.text = "Press _USE_ to join";
		}
		else if(!info.selected)
		{
			instructionsLabel.text = "Press _USE_ to confirm";
		}
	}
}

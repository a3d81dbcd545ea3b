/*
 * The versus result screen: SetWinner(1 or 2) names the winning player and shows the picture of
 * the character that player picked.
 */
using UnityEngine;

public class VersusResultsUI : MonoBehaviour
{
	public UILabel winnerLabel;
	public UITexture winnerTexture;

	public void SetWinner(int playerID)
	{
		if (winnerLabel != null)
		{
			winnerLabel.text = Localization.Get("PLAYER" + playerID);
		}

		GameSetupManager setupManager = GameSetupManager.instance;
		CharacterAppearanceManager appearanceManager = CharacterAppearanceManager.instance;
		if (winnerTexture == null || setupManager == null || appearanceManager == null)
		{
			return;
		}

		CharacterAppearanceManager.CharacterAppearanceInfo appearance =
			appearanceManager.CharacterAppearanceForType(setupManager.CharacterInfoForPlayerID(playerID).type);
		if (appearance != null)
		{
			winnerTexture.mainTexture = appearance.texture;
		}
	}
}

/// <summary>
/// Listener told when a panel's requisites are met or its challenge is completed.
/// </summary>
public interface VersusRequisitesInterface
{
	void OnRequisitesDone(VersusRequisites requisites, PiecesPanel panel);
	void OnChallengeDone(VersusRequisites requisites, PiecesPanel panel);
}

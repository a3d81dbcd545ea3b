/*
 * Drives the two-player screen from a VersusRules found in the scene: each player's goal panel, a
 * shared challenge panel and two level sliders. Start subscribes to the versus requisites events
 * and gives each player panel the validator for its board. Update fills any empty player panel and
 * eases both sliders toward their level ratios. The events show or clear the challenge and refresh
 * both player panels when goals are done.
 */
using UnityEngine;

public class VersusUI : MonoBehaviour
{
	public VersusRequisitesUI p1RequisitesUI;
	public VersusRequisitesUI p2RequisitesUI;
	public VersusRequisitesUI challengeRequisitesUI;
	public UISlider p1LevelSlider;
	public UISlider p2LevelSlider;

	protected VersusRules versusRules;
	protected VersusRequisites versusRequisites;

	public float slidersSpeed = 5f;

	// Use this for initialization
	void Start ()
	{
		versusRules = FindObjectOfType<VersusRules>();
		if(versusRules == null)
		{
			return;
		}

		versusRequisites = versusRules.versusRequisites;
		if(versusRequisites != null)
		{	
			versusRequisites.challengeCreatedListeners += OnChallengeCreated;
			versusRequisites.challengeDoneListeners += OnChallengeDone;
			versusRequisites.challengeMissedListeners += OnChallengeMissed;
			versusRequisites.requisitesDoneListeners += OnRequisitesDone;
		}

		if(p1RequisitesUI != null)
		{	
			p1RequisitesUI.panelValidator = PanelValidator.GetPanelValidatorForPanel(versusRules.panelP1);
		}

		if(p2RequisitesUI != null)
		{	
			p2RequisitesUI.panelValidator = PanelValidator.GetPanelValidatorForPanel(versusRules.panelP2);
		}
	}

	void OnDestroy()
	{
		if(versusRequisites != null)
		{
			versusRequisites.challengeCreatedListeners -= OnChallengeCreated;
			versusRequisites.challengeDoneListeners -= OnChallengeDone;
			versusRequisites.challengeMissedListeners -= OnChallengeMissed;
			versusRequisites.requisitesDoneListeners -= OnRequisitesDone;
		}
	}

	void Update()
	{
		if(versusRules == null)
		{
			return;
		}

		if(versusRequisites != null)
		{
			// Fills a panel only while it shows nothing; later changes arrive through
			// OnRequisitesDone.
			if(p1RequisitesUI != null && p1RequisitesUI.currentRequisites == null)
			{
				p1RequisitesUI.ShowRequisites(versusRequisites.currentP1Requisites);
			}

			if(p2RequisitesUI != null && p2RequisitesUI.currentRequisites == null)
			{
				p2RequisitesUI.ShowRequisites(versusRequisites.currentP2Requisites);
			}
		}

		if(p1LevelSlider != null)
		{	
			// Moves deltaTime * slidersSpeed of the remaining gap each frame, e.g. about 8% per
			// frame at 60 fps with speed 5.
			p1LevelSlider.value = Mathf.Lerp(p1LevelSlider.value, versusRules.p1LevelRatio, Time.deltaTime * slidersSpeed);
		}

		if(p2LevelSlider != null)
		{	
			p2LevelSlider.value = Mathf.Lerp(p2LevelSlider.value, versusRules.p2LevelRatio, Time.deltaTime * slidersSpeed);
		}
	}

	protected void OnChallengeCreated(VersusRequisites versus, PiecesPanel panel)
	{
		// Always shows the P1 challenge, whichever panel raised the event.
		challengeRequisitesUI.ShowRequisites(versusRequisites.currentP1Challenge);
	}

	protected void OnChallengeDone(VersusRequisites versus, PiecesPanel panel)
	{
		// Done and missed challenges both just clear the panel.
		challengeRequisitesUI.Clear();
	}

	protected void OnChallengeMissed(VersusRequisites versus, PiecesPanel panel)
	{
		challengeRequisitesUI.Clear();
	}

	protected void OnRequisitesDone(VersusRequisites versus, PiecesPanel panel)
	{
		if(p1RequisitesUI != null)
		{
			p1RequisitesUI.ShowRequisites(versus.currentP1Requisites);
		}

		if(p2RequisitesUI != null)
		{				
			p2RequisitesUI.ShowRequisites(versus.currentP2Requisites);
		}
	}
}

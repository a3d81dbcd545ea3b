/*
 * Turns combos on one panel into extra survival time. Start finds the panel's validator and
 * subscribes OnComboDone, which grants seconds through survivalRules, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurvivalComboListener : MonoBehaviour
{
	public PiecesPanel panel;
	protected PanelValidator panelValidator;

	public SurvivalRules survivalRules;

	public float secondsPerCombo = 10f;
	public float comboFactor = 1f;

	void Start ()
	{
		if (panel != null)
		{
			panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);
		}
		if (panelValidator != null)
		{
			panelValidator.comboListeners += OnComboDone;
		}
	}

	void OnDestroy()
	{
		if (panelValidator != null)
		{
			panelValidator.comboListeners -= OnComboDone;
		}
	}

	protected void OnComboDone (PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		if (survivalRules != null)
		{
			// The bonus grows with each piece beyond three: with 10 seconds and factor 1, a
			// 5-piece combo adds 10 * (1 + 2) = 30 seconds.
			survivalRules.AddTime(secondsPerCombo * (1f + comboFactor * (pieces.Count - 3)));
		}
	}
}

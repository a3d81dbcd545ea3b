/*
 * Counts combos reported by the PanelValidator of the assigned panel and passes once
 * numberOfCombos have been counted. Initialization resets the count and rebinds the listener, so
 * calling it again restarts counting without a double subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using UI.Panels;

public class ConditionComboPerformed : ICondition 
{
	public PiecesPanel  	panel;
	public int				minimunPiecesPerCombo = 3;
	public Piece.ComboResult	comboTypesAccepted = Piece.ComboResult.All;
	
	public int				numberOfCombos = 1;
	
	protected PanelValidator	validator;
	protected int				currentNumberOfCombos;
	
	void OnDestroy()
	{
		if(validator != null)
			validator.comboListeners -= OnComboDone;
	}
	
	public override void InitializeCondition()
	{
		// Without a panel, the count is not reset and no listener is bound.
		if(panel == null)
			return;
		
		currentNumberOfCombos = 0;
		
		if(validator != null)
			validator.comboListeners -= OnComboDone;
		
		validator = PanelValidator.GetPanelValidatorForPanel(panel);
		if(validator == null)
			return;
		
		validator.comboListeners += OnComboDone;
	}
	
	public override void FinalizeCondition()
	{
		if(validator != null)
			validator.comboListeners -= OnComboDone;
	}
	
	public override bool Test()
	{
		return currentNumberOfCombos >= numberOfCombos;
	}
	
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		// Combos with fewer pieces are ignored, so with the default 3 a 2-piece combo does not
		// count.
		if(pieces.Count < minimunPiecesPerCombo)
			return;
		// Rejects a combo whose type has any flag outside comboTypesAccepted. With All every type
		// passes, while accepting a single flag rejects a combo that mixes it with another.
		if(	(comboInfo.comboType & comboTypesAccepted) != comboInfo.comboType )
			return;
		currentNumberOfCombos++;
	}
}

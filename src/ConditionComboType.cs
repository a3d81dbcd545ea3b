/*
 * Watches the panel's combo events and passes when the latest combo matches the wanted piece type
 * or piece item. Each combo overwrites the result, so a later combo that does not match makes Test
 * false again.
 */
using UnityEngine;
using System.Collections.Generic;
using UI.Panels;

public class ConditionComboType : ICondition 
{
	public PiecesPanel  	panel;
	public Piece.ComboResult	comboType;

	public Piece.PieceType	pieceType = Piece.PieceType.None;
	public Piece.PieceItem	pieceItem = Piece.PieceItem.None;

	protected PanelValidator	validator;
	protected bool				conditionMet;
	
	void OnDestroy()
	{
		if(validator != null)
			validator.comboListeners -= OnComboDone;
	}
	
	public override void InitializeCondition()
	{
		conditionMet=false;
		if(panel == null)
			return;
		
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
		// Binding is lazy: while no validator exists, each Test retries initialization, which also
		// clears conditionMet.
		if(validator == null)
			InitializeCondition();
		return conditionMet;
	}
	
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		conditionMet = false;
		// The type check applies only when both comboType and the combo carry the Type flag. For
		// example, with pieceType None, a Type combo of any other piece type leaves the result
		// false.
		if((comboType & comboInfo.comboType & Piece.ComboResult.Type) == Piece.ComboResult.Type)
			conditionMet |= (comboInfo.pieceType == pieceType);
		
		// The item check is ORed in, so when both flags are set either match is enough.
		if((comboType & comboInfo.comboType & Piece.ComboResult.Item) == Piece.ComboResult.Item)
			conditionMet |= (comboInfo.pieceItem == pieceItem);
	}
}

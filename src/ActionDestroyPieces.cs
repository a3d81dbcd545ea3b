/*
 * Runs PerformCombo(1) on every Piece found in the scene, but only when a panel is assigned.
 */
using UnityEngine;
using UI.Panels;

public class ActionDestroyPieces : IAction
{
	public PiecesPanel	panel;

	public override void Act()
	{
		if(panel == null)
			return;
		
		Piece[] pieces = FindObjectsOfType<Piece>();
		for(int i=0; i < pieces.Length; i++)
			pieces[i].PerformCombo(1);
	}
}

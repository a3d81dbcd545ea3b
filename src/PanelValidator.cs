/*
 * Finds lines of matching pieces on a panel after moves and announces them. Awake registers the
 * validator in a static list, subscribes to move events and disables it. A finished piece move on
 * this panel re-enables it, so the next LateUpdate runs one combo check and disables it again, and
 * several moves in one frame lead to a single check. The check scans rows and then columns, tracks
 * type runs and item runs independently, and reports each run with a ComboInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelValidator : MonoBehaviour 
{
	public delegate void ComboEvent(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo);

	public PiecesPanel piecesPanel;
	public ComboEvent comboListeners;
	public int piecesForCombo = 3;

	/// <summary>
	/// Shared by all validators for lookup by panel; each validator removes its own entry in
	/// OnDestroy.
	/// </summary>
	protected static List<PanelValidator> validators = new List<PanelValidator>();

	/// <summary>
	/// Get the PanelValidator attached to a particular PieceSpawner
	/// </summary>
	/// <returns>The panel validator for panel.</returns>
	/// <param name="panel">Panel.</param>
	public static PanelValidator GetPanelValidatorForPanel(PiecesPanel panel)
	{
		for (int i = 0; i < validators.Count; i++)
		{
			if (validators[i].piecesPanel == panel)
			{
				return validators[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Get all validators
	/// </summary>
	/// <returns>The panel validators.</returns>
	public static List<PanelValidator> GetPanelValidators()
	{
		return validators;
	}

	void Awake()
	{
		MoveController.moveListeners += OnMoveControllerMoved;
		validators.Add(this);
		enabled = false;
	}

	void OnDestroy()
	{
		MoveController.moveListeners -= OnMoveControllerMoved;
		validators.Remove(this);
	}

	/// <summary>
	/// Check the combos in the panel
	/// </summary>
	/// <returns>false if no move is made and combos are done, true otherwise</returns>
	public bool CheckCombos()
	{
		List<List<Piece>> piecesInCombo = new List<List<Piece>>();
		List<Piece.ComboResult> comboTypeDone = new List<Piece.ComboResult>();
		List<Piece.ComboResult> comboTypes = new List<Piece.ComboResult>();

		// GetCombosFromPanel clears and refills comboTypes, so its contents are copied after each
		// call to keep comboTypeDone aligned by index with piecesInCombo.
		piecesInCombo.AddRange(GetCombosFromPanel(piecesPanel, true, comboTypes));
		comboTypeDone.AddRange(comboTypes);
		piecesInCombo.AddRange(GetCombosFromPanel(piecesPanel, false, comboTypes));
		comboTypeDone.AddRange(comboTypes);

		if (piecesInCombo.Count > 0)
		{
			if (comboListeners != null)
			{
				for (int j = 0; j < piecesInCombo.Count; j++)
				{
					// The extra multiplier grows with run length: 3 pieces give 1, and 5 give 3.
					int comboMultiplierAdd = piecesInCombo[j].Count - 2;

					for (int z = 0; z < piecesInCombo[j].Count; z++)
					{
						piecesInCombo[j][z].PerformCombo(comboMultiplierAdd);
					}

					comboListeners(this, piecesInCombo[j], new ComboInfo(piecesInCombo[j], comboTypeDone[j], piecesForCombo));
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Gets lists of pieces that have 3 or more of the same type/item adjacent to each other
	/// </summary>
	/// <returns>The combos from panel.</returns>
	/// <param name="horizontal">If set to <c>true</c> horizontal (false, vertical).</param>
	private List<List<Piece>> GetCombosFromPanel(PiecesPanel panel, bool horizontal, List<Piece.ComboResult> comboTypes)
	{
		List<List<Piece>> combos = new List<List<Piece>>();

		comboTypes.Clear();

		if (panel == null)
		{
			return combos;
		}

		// Horizontal mode scans each row across its columns, and vertical mode scans each column
		// down its rows; PieceAt takes the column index first.
		int mainLoopLength = (horizontal ? piecesPanel.rows : piecesPanel.columns);
		int mainLoopWidth = (horizontal ? piecesPanel.columns : piecesPanel.rows);

		for (int loopCounter = 0; loopCounter < mainLoopLength; loopCounter++)
		{
			List<Piece> piecesTypeMatched = new List<Piece>(0);
			List<Piece> piecesItemMatched = new List<Piece>(0);

			for (int piecesCounter = 0; piecesCounter < mainLoopWidth; piecesCounter++)
			{
				// The last cell has no neighbour to compare with, so it only joins a run through
				// the pair before it.
				if (piecesCounter + 1 >= mainLoopWidth)
				{
					continue;
				}

				Piece controller = null;
				Piece nextController = null;

				if (horizontal)
				{
					controller = piecesPanel.PieceAt(piecesCounter, loopCounter);
					nextController = piecesPanel.PieceAt(piecesCounter + 1, loopCounter);
				}
				else
				{
					controller = piecesPanel.PieceAt(loopCounter, piecesCounter);
					nextController = piecesPanel.PieceAt(loopCounter, piecesCounter + 1);
				}

				bool isNull = controller == null;

				bool match = (isNull) ? false : (controller.CheckComboWithPiece(nextController, Piece.ComboResult.Type) != Piece.ComboResult.None);
				// A null cell or a mismatch ends the current run. A run long enough is stored and
				// replaced with a fresh list, because clearing it would empty the stored combo.
				if (isNull || !match)
				{
					if (piecesTypeMatched.Count >= piecesForCombo)
					{
						combos.Add(piecesTypeMatched);
						comboTypes.Add(Piece.ComboResult.Type);
						piecesTypeMatched = new List<Piece>(0);
					}
					piecesTypeMatched.Clear();
				}
				else if (match)
				{
					// A run starts with both pieces of its first matching pair and then grows by
					// the next piece each time; types A A A B give pieces 0, 1 and 2 when pair 2–3
					// fails.
					if (piecesTypeMatched.Count == 0)
					{
						piecesTypeMatched.Add(controller);
					}
					piecesTypeMatched.Add(nextController);
				}

				// Item runs are tracked separately, so the same pieces can form both a type combo
				// and an item combo, and a piece can appear in both a row and a column combo.
				match = (isNull ) ? false : (controller.CheckComboWithPiece(nextController, Piece.ComboResult.Item) != Piece.ComboResult.None);
				if (isNull || !match )
				{
					if (piecesItemMatched.Count >= piecesForCombo)
					{
						combos.Add(piecesItemMatched);
						comboTypes.Add(Piece.ComboResult.Item);
						piecesItemMatched = new List<Piece>(0);
					}
					piecesItemMatched.Clear();
				}
				else if (match)
				{
					if (piecesItemMatched.Count == 0)
					{
						piecesItemMatched.Add(controller);
					}
					piecesItemMatched.Add(nextController);
				}
			}

			// Runs that reach the end of the line are stored here, because no mismatch closed
			// them.
			if (piecesTypeMatched.Count >= piecesForCombo)
			{
				combos.Add(piecesTypeMatched);
				comboTypes.Add(Piece.ComboResult.Type);
			}

			if (piecesItemMatched.Count >= piecesForCombo)
			{
				combos.Add(piecesItemMatched);
				comboTypes.Add(Piece.ComboResult.Item);
			}
		}

		return combos;
	}

	void LateUpdate()
	{
		CheckCombos();
		enabled = false;
	}

	protected void OnMoveControllerMoved(MoveController moveController, bool willMove)
	{
		// Only a finished move, with willMove false, of a Piece on this panel flags a check.
		if (willMove) { return; }

		if (moveController == null || moveController.panel != piecesPanel) { return; }

		if (moveController.GetComponent<Piece>() == null) { return; }

		// It's a Piece potentially moving in this panel

		enabled = true; // Move is done, flag for combos to be checked
	}
}

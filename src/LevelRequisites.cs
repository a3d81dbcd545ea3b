/*
 * Tracks a level's goals as countdowns that combos from a PanelValidator reduce. Initialize
 * subscribes to the validator and resets each goal to its full amount. Each matching combo
 * subtracts its score, finished goals are removed, and when none remain the completion listeners
 * fire.
 */
using System.Collections.Generic;

public class LevelRequisites : UnityEngine.MonoBehaviour
{
	public PanelValidator panelValidator;

	public delegate void RequisiteCompleteEvent(LevelRequisites requisite);
	public RequisiteCompleteEvent requisitesCompleteListeners;

	public delegate void RequisiteProgressEvent(LevelRequisites requisite, int amount);
	public RequisiteProgressEvent requisitesProgressListeners;

	public List<Requisite> requisites = new List<Requisite>();

	protected bool initialized;

	[System.Serializable]
	public class Requisite
	{
		public delegate void RequisiteEvent(Requisite requisite);
		public int amount = 0;
		public Piece.PieceItem item;
		public Piece.PieceType type;

		protected int mCurrentAmount = 0;

		public RequisiteEvent requisiteListeners;

		public bool isDone
		{
			// Done at zero or below, so a combo worth more than what remains still completes the
			// goal.
			get { return currentAmount <= 0; }
		}

		public int currentAmount
		{
			get { return mCurrentAmount; }
			set
			{
				mCurrentAmount = value;
				if (requisiteListeners != null)
				{
					requisiteListeners(this);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (panelValidator != null)
		{
			panelValidator.comboListeners -= OnComboDone;
		}
	}

	public void Initialize(bool forceReinitialize = false)
	{
		if (initialized && !forceReinitialize)
		{
			return;
		}

		initialized = true;

		// Removing before adding keeps a forced reinitialize from subscribing the handler twice.
		panelValidator.comboListeners -= OnComboDone;
		panelValidator.comboListeners += OnComboDone;

		for (int i = 0; i < requisites.Count; i++)
		{
			requisites[i].currentAmount = requisites[i].amount;
		}
	}

	/// <summary>
	/// PanelValidator found a combo
	/// </summary>
	/// <param name="validator"></param>
	/// <param name="pieces"></param>
	/// <param name="comboInfo"></param>
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		// Stops when no goals remain; in that case the check itself calls the completion listeners
		// again.
		if (CheckRequirementsMet())
		{
			return;
		}

		Piece.PieceItem item = comboInfo.pieceItem;
		Piece.PieceType type = comboInfo.pieceType;
		Piece.ComboResult comboType = comboInfo.comboType;

		Requisite requisite;
		for (int i = 0; i < requisites.Count; i++)
		{
			requisite = requisites[i];

			// A goal matches on type only for a Type or All combo, and on item only for an Item or
			// All combo, so one combo can reduce several goals.
			if ((requisite.type == type && (comboType == Piece.ComboResult.Type || comboType == Piece.ComboResult.All)) ||
				(requisite.item == item && (comboType == Piece.ComboResult.Item || comboType == Piece.ComboResult.All)))
			{
				// For example, a goal of 5 hit by a 4-piece combo with piecesForCombo 3 drops to
				// 3.
				requisite.currentAmount -= comboInfo.score;
				requisites[i] = requisite;

				if (requisitesProgressListeners != null)
				{
					requisitesProgressListeners(this, comboInfo.score);
				}

				if (requisite.isDone)
				{
					// Stepping i back keeps the following goal from being skipped after the
					// removal. The check fires completion once the last goal is gone.
					requisites.RemoveAt(i);
					i--;
					CheckRequirementsMet();
				}
			}
		}
	}

	/// <summary>
	/// Triggers requisitesCompleteListeners if all requirements are met
	/// </summary>
	public bool CheckRequirementsMet()
	{
		if (requisites.Count > 0)
		{
			return false;
		}

		if (requisitesCompleteListeners != null)
		{
			requisitesCompleteListeners(this);
		}

		return true;
	}
}

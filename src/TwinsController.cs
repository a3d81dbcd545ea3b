/*
 * Runs a two-twin enemy as a state machine driven from Update. Idle waits secondsBetweenMagic,
 * Magic has the twins alternate casting and supporting, and Damaged notifies both twins and
 * returns to Idle. At level start it marks a random straight line of tiles with TwinTileEffect
 * overlays. A Type or All combo of specialPieceType lying mostly on those tiles hits the
 * damageable once and moves the marks. Newly created pieces of that type receive the current
 * marked tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class TwinsController : MonoBehaviour {

	public enum State {
		Idle,
		Magic,
		Damaged,
		Dead,
	}

	public bool vulnerable { get { return true; } }

	public Twin twinA, twinB;
	protected Twin nextTwinToCastSpell;

	public Piece.PieceType specialPieceType;
	public GameObject tileEffectPrefab;
	public LightEffect darkenEffect;
	public PiecesPanel panel;
	protected int twinsPendingAnimation;

	protected State previousState;
	protected State mState;
	/// <summary>
	/// Setting a new state raises changedState. LateUpdate keeps it for one more frame, so the next
	/// Update runs the state's entry step exactly once.
	/// </summary>
	public State state {
		get { return mState; }
		protected set {
			if (mState == value)
				return;
			previousState = mState;
			mState = value;
			changedState = true;
			mSecondsInState = 0;
		}
	}

	protected float mSecondsInState;
	public float secondsInState {
		get { return mSecondsInState; }
		protected set { mSecondsInState = value; }
	}

	public EnemyDamageable damageable;
	protected bool wasDamaged;
	public bool changedState {
		get { return mChangedState; }
		protected set {
			mChangedState = value;
			if (mChangedState) {
				mSecondsInState = 0f;
			}
		}
	}

	protected bool mChangedState;
	protected bool animatorChanged;

	protected TwinTileEffect[] tileOverlayEffects = new TwinTileEffect[0];
	public float secondsBetweenMagic = 20f;

	protected PieceTile[] tilesForCombo = new PieceTile[0];
	public int numberOfPiecesPerCombo = 3;

	private void Start() {
		LevelManager.instance.startListeners += OnLevelStarted;
		Piece.creationListeners += OnPieceCreated;
	}

	private void OnDestroy() {
		if (LevelManager.instance != null)
			LevelManager.instance.startListeners -= OnLevelStarted;

		Piece.creationListeners -= OnPieceCreated;

		if (panel != null) {
			var validator = PanelValidator.GetPanelValidatorForPanel (panel);
			if (validator != null) {
				validator.comboListeners -= OnComboDone;
			}
		}
	}

	void OnLevelStarted(LevelInfo level) {
		if (panel == null) {
			Debug.LogError ("No panel for " + transform.name);
			return;
		}

		// initial values
		nextTwinToCastSpell = Random.value < 0.5f ? twinA : twinB;

		var validator = PanelValidator.GetPanelValidatorForPanel (panel);
		if (validator == null) {
			Debug.LogError ("No panel validator for " + transform.name);
			return;
		}

		// The twin links and the combo listener are set only once a validator is found; either
		// early return above leaves them unset.
		if (twinA != null)
			twinA.twinsController = this;

		if (twinB != null)
			twinB.twinsController = this;

		validator.comboListeners += OnComboDone;

		UpdateTilesPosition ();
	}

	void Update() {
		secondsInState += Time.deltaTime;
		switch (state) {
		case State.Idle:
			Idle ();
			break;
		case State.Magic:
			Magic ();
			break;
		case State.Damaged:
			Damaged ();
			break;
		}
	}

	protected void Idle() {
		if (secondsInState > secondsBetweenMagic) {
			state = State.Magic;
		}
	}

	protected void Magic() {
		if (changedState) {
			// The twin is flipped before casting, so the one picked at level start is the second
			// to cast.
			nextTwinToCastSpell = nextTwinToCastSpell == twinA ? twinB : twinA;
			nextTwinToCastSpell.OnCastMagic ();
			if (nextTwinToCastSpell == twinA)
				twinB.OnPerformSupport ();
			else
				twinA.OnPerformSupport ();
		}

		// Magic ends on the first frame twinsPendingAnimation is zero or below.
		if (twinsPendingAnimation <= 0)
			state = State.Idle;
	}

	protected void Damaged() {
		if (changedState) {
			if(twinA != null)
				twinA.OnDamageReceived ();
			
			if(twinB != null)
				twinB.OnDamageReceived ();

			state = State.Idle;
		}

		if (animatorChanged) {
			state = State.Idle;
			animatorChanged = false;
		}
	}

	void LateUpdate() {
		if (previousState != state) {
			previousState = state;
		} else if(changedState) {
			changedState = false;
		}
	}

	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo) {
		if (comboInfo.comboType == Piece.ComboResult.Type || comboInfo.comboType == Piece.ComboResult.All) {
			if (comboInfo.pieceType == specialPieceType) {
				// Too few pieces can never supply the required number on marked tiles.
				if (pieces.Count < numberOfPiecesPerCombo)
					return;

				// to consider a combo valid, numberOfPiecesPerCombo of its pieces should be on the correct place
				int offMarks = 0;
				// Up to pieces.Count - numberOfPiecesPerCombo pieces may sit off the marks. With 5
				// pieces and 3 required, the third off-mark piece rejects the combo.
				for (int i = 0; i < pieces.Count; ++i) {
					var tile = pieces [i].tile;
					var valid = false;
					for (int j = 0; j < tilesForCombo.Length; ++j) {
						if (tile == tilesForCombo [j]) {
							valid = true;
							break;
						}
					}
					if (!valid && ++offMarks > pieces.Count - numberOfPiecesPerCombo) {
						return;
					}
				}

				// damage
				damageable.OnHitReceived (1);

				// effects
				UpdateTilesPosition ();
			}
		}
	}

	public void OnTwinMagicEnded() {
		if (state != State.Damaged) {
			state = State.Idle;
		}
	}

	public void OnTwinDamaged() {
		state = State.Damaged;
	}

	protected void UpdateTilesPosition() {
		int rows = panel.rows;
		int columns = panel.columns;
		// Random.Range with ints excludes the maximum, so the origin lies in columns 1 to
		// columns-2 and rows 1 to rows-2, off the border.
		var origin = panel.GetTileAt (Random.Range (1, columns - 1), Random.Range (1, rows - 1));

		// will try to put the pieces horizontally or vertically
		int rowIncrement = Random.Range (-1, 2);
		// Only one increment is ever nonzero: rowIncrement steps x and columnIncrement steps y,
		// giving a horizontal or vertical line.
		int columnIncrement = 0;
		if (rowIncrement == 0) {
			columnIncrement = Random.value < 0.5f ? -1 : 1;
			// A step toward a near edge is reversed: with 3 pieces and origin.y 2, a -1 step
			// becomes +1, giving y 2, 3, 4.
			if (columnIncrement < 0 && origin.y < numberOfPiecesPerCombo) {
				columnIncrement *= -1;
			}
			else if(columnIncrement > 0 && origin.y > rows - 1 - numberOfPiecesPerCombo) {
				columnIncrement *= -1;
			}
		} else if (rowIncrement < 0 && origin.x < numberOfPiecesPerCombo) {
			rowIncrement *= -1;
		}
		else if(rowIncrement > 0 && origin.x > columns - 1 - numberOfPiecesPerCombo) {
			rowIncrement *= -1;
		}

		// destroy all previous tiles
		for (int i = 0; i < tileOverlayEffects.Length; ++i) {
			var tile = tileOverlayEffects [i];
			if (tile != null)
				tile.FadeAndDestroy ();
		}

		// create the required number of effects
		int tileX = origin.x;
		int tileY = origin.y;
		// Fresh arrays are allocated, so pieces given the previous tilesForCombo keep that old
		// array.
		tileOverlayEffects = new TwinTileEffect[numberOfPiecesPerCombo];
		tilesForCombo = new PieceTile[numberOfPiecesPerCombo];

		for (int i = 0; i < numberOfPiecesPerCombo; ++i) {
			tilesForCombo [i] = panel.GetTileAt (tileX, tileY);

			var fx      = GameObjectUtils.Instantiate (tileEffectPrefab, true);
			var fxTileEffect = fx.GetComponent<TwinTileEffect>();
			if (fxTileEffect != null) {
				fxTileEffect.darkenEffect = darkenEffect;
				tileOverlayEffects [i] = fxTileEffect;
				// An overlay is placed only if the prefab carries a TwinTileEffect; otherwise its
				// slot stays null.
				fxTileEffect.transform.position = tilesForCombo [i].transform.position;
			}

			tileX += rowIncrement;
			tileY += columnIncrement;
		}
	}

	private void OnPieceCreated(Piece piece) {
		if (piece.type != specialPieceType)
			return;

		MagicPiece magicPiece = piece.GetComponent<MagicPiece> ();
		if (magicPiece != null) {
			// The piece receives a reference to the current array, not a copy.
			magicPiece.magicTiles = tilesForCombo;
			magicPiece.UpdateMagicPiece ();
		}
	}
}

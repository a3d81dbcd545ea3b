using UnityEngine;

public class NextTileMarker : MonoBehaviour {

	public MeshRenderer tileMarkerMesh;
	public MeshRenderer errorTileMarkerMesh;
	private float mTime;
	public float fadeoutTime = 0.5f;
	private bool animatingAlpha;

	private MeshRenderer activeTileMarker;
	private float defaultPositionY;
	private bool markersEnabled = true;
	void Start () {
		activeTileMarker = tileMarkerMesh;
		PauseInGame.listeners += OnPause;
		CheckMarkersEnabled ();
	}

	public void Initialize (PiecesPanel panel) {
		//set the rotation to be the same as the panel
		transform.rotation = panel.transform.rotation;
	}
	
	void OnDestroy() {
		PauseInGame.listeners -= OnPause;
	}
	
	public void OnPause(bool paused) {
		if(!paused) {
			CheckMarkersEnabled();
		}
	}
	
	void CheckMarkersEnabled () {
		markersEnabled = SettingsController.ShouldMarkTiles();
		if(!markersEnabled) {
			errorTileMarkerMesh.enabled = false;
			tileMarkerMesh.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		// Do not run most logic if disabled
		if (!markersEnabled)
		{
			return;
		}
	
		if (animatingAlpha) {
			var alpha = Mathf.Lerp (1f, 0f, mTime);
			if (!activeTileMarker.enabled) {
				activeTileMarker.enabled = true;
			}
			activeTileMarker.material.SetFloat ("_Opacity", alpha);

			if (mTime < 1f) {
				mTime += Time.deltaTime / fadeoutTime;
			} else {
				mTime = 0;
				activeTileMarker.enabled = false;

				animatingAlpha = false;
			}
		}
	}

	public void ChangeTile(PieceTile nextTile, bool onTop = false) {
		if (!markersEnabled)
		{
			return;
		}

		activeTileMarker.enabled = false;
		activeTileMarker = tileMarkerMesh;

		//get the position of the tile and set our transform along with a bit of a height offset
		PositionTile (nextTile, onTop);
	}

	public void ErrorTile(PieceTile nextTile, bool onTop = false) {
		if (!markersEnabled)
		{
			return;
		}

		activeTileMarker.enabled = false;
		activeTileMarker = errorTileMarkerMesh;

		PositionTile (nextTile, onTop);
	}

	void PositionTile(PieceTile nextTile, bool onTop) {
		Vector3 newPos = nextTile.transform.position;

		if(onTop) newPos.y += 0.85f;
		else newPos.y += 0.05f;

		transform.position = newPos;

		animatingAlpha = true;
		mTime = 0f;
	}
}

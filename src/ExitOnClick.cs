/*
 * Quits the application when either its click handler or ExitGame is called.
 */
using UnityEngine;

public class ExitOnClick : MonoBehaviour {

	public void OnClick () {
		ExitGame();
	}
	
	public void ExitGame() {
		Application.Quit();
	}
}

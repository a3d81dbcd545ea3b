/*
 * Has an empty Update, performs no action and does not derive from IAction.
 */
using UnityEngine;

public class ActionPlayMusic : MonoBehaviour {
	
	void Update (){
	}
}

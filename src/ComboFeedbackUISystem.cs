/*
 * Singleton that turns combo events from PanelValidators into pooled score labels placed at the
 * average position of the combo's pieces. When a label finishes, MessageEnded spawns a pooled
 * requisite feedback at the label's tweened position, gives it the combo info and the requisites
 * UI for the same validator, and returns the label to its pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboFeedbackUISystem : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy only by the object that owns it; the static methods
	/// dereference it directly, so they need Start to have run.
	/// </summary>
	protected static ComboFeedbackUISystem instance;
	
	protected EntityPool pool;
	protected EntityPool requisiteFeedbackPool;
	
	public GameObject messagePrefab;
	public GameObject requisiteFeedbackPrefab;
	
	// Use this for initialization
	void Start ()
	{
		instance = this;

		pool = EntityPool.GetPoolForGameObject(messagePrefab);
		requisiteFeedbackPool = EntityPool.GetPoolForGameObject(requisiteFeedbackPrefab);
		
		List<PanelValidator> validators = PanelValidator.GetPanelValidators();
		
		for(int i = 0; i < validators.Count; i ++)
		{
			// Only validators that exist when Start runs get subscribed.
			validators[i].comboListeners += OnComboDone;
		}
	}
	
	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
			pool.Clear();
		}
		
		List<PanelValidator> validators = PanelValidator.GetPanelValidators();
		
		for(int i = 0; i < validators.Count; i ++)
		{
			validators[i].comboListeners -= OnComboDone;
		}
	}
	
	public static void ShowCombo(PanelValidator validator, ComboInfo comboInfo, Vector3 position, MessageMood mood = MessageMood.Normal)
	{
		GameObject newMessageObject = instance.pool.Create();
		
		ComboFeedbackUI newMessage = newMessageObject.GetComponent<ComboFeedbackUI>();
		
		if(newMessage != null)
		{
			newMessage.validator = validator;
			newMessage.ShowCombo(comboInfo, mood, position);
		}
		else
		{
			// A pooled object without a ComboFeedbackUI is handed straight back to the pool.
			instance.pool.Destroy(newMessageObject);
		}
	}
	
	public static void ShowCombo(PanelValidator validator, ComboInfo comboInfo, Transform objectToFollow, MessageMood mood = MessageMood.Normal)
	{
		GameObject newMessageObject = instance.pool.Create();
		
		ComboFeedbackUI newMessage = newMessageObject.GetComponent<ComboFeedbackUI>();
		
		if(newMessage != null)
		{
			newMessage.validator = validator;
			newMessage.ShowCombo(comboInfo, mood, objectToFollow);
		}
		else
		{
			instance.pool.Destroy(newMessageObject);
		}
	}
	
	public static void MessageEnded(ComboFeedbackUI message)
	{
		if(message == null) return;
		
		GameObject newMessageObject = instance.requisiteFeedbackPool.Create();
		
		RequisiteFeedbackUI newMessage = newMessageObject.GetComponent<RequisiteFeedbackUI>();
		
		if(newMessage != null)
		{
			newMessage.requisitesUI = LevelRequisitesUI.RequisitesUIForPanelValidator(message.validator);
			
			newMessage.transform.position = message.PosterPosition();
			newMessage.comboInfo = message.comboInfo;			
		}
		else
		{
			instance.requisiteFeedbackPool.Destroy(newMessageObject);
		}
		
		// The label goes back to its pool only after its position and combo info have been copied
		// to the follow-up feedback.
		instance.pool.Destroy(message.gameObject);
	}
	
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		// Combos scoring zero or less show nothing; otherwise pieces at x 0, 2 and 4 give a center
		// x of 2.
		if(comboInfo.score <= 0) return;
		
		Vector3 center = Vector3.zero;
		
		for(int i = 0; i < pieces.Count; i ++)
		{
			center += pieces[i].transform.position;
		}
		
		center /= pieces.Count;
		
		ShowCombo(validator, comboInfo, center, MessageMood.Happy);
	}
}

/*
 * A floating "+score" number that flies to the matching goal counter. Setting comboInfo activates
 * it, picks the first LevelRequisitesUI if none was given, asks that for the RequisiteUI matching
 * the combo and aims the steering seek at it. On arrival it updates that counter and destroys
 * itself; with no target, the object is destroyed.
 */
using UnityEngine;

public class RequisiteFeedbackUI : MonoBehaviour
{
	protected RequisiteUI mTargetRequisiteUI;
	protected ComboInfo mComboInfo;

	public UnityEngine.UI.Text messageLabel;
	protected int initialFontSize;
	protected SteeringSeek seek;
	public LevelRequisitesUI requisitesUI { get; set; }

	protected SteeringAgent mAgent;
	protected Camera uiCamera;

	protected RequisiteUI targetRequisiteUI
	{
		get
		{
			return mTargetRequisiteUI;
		}
		set
		{
			mTargetRequisiteUI = value;
			if(mTargetRequisiteUI != null && seek != null)
			{
				// The target is in UI-camera space; convert it through viewport coordinates into
				// main-camera world space at this object's own depth so the agent can steer to it.
				Vector3 targetV = uiCamera.WorldToViewportPoint(targetRequisiteUI.transform.position);
				targetV.z = Camera.main.transform.InverseTransformPoint(transform.position).z;

				targetV = Camera.main.ViewportToWorldPoint(targetV);
				seek.targetPos = targetV;
				agent.Play();
			}
			else
			{
				agent.Stop();
				Destroy(gameObject);
			}
		}
	}

	public ComboInfo comboInfo
	{
		get
		{
			return mComboInfo;
		}
		set
		{
			mComboInfo = value;
			if(mComboInfo != null)
			{
				gameObject.SetActive(true);
				if(requisitesUI == null && LevelRequisitesUI.currentRequisitesUI.Count > 0)
				{
					requisitesUI = LevelRequisitesUI.currentRequisitesUI[0];
				}

				if(requisitesUI != null)
				{
					targetRequisiteUI = requisitesUI.RequisiteUIForComboInfo(mComboInfo);
				}
				else
				{
					// With no requisites panel, finish immediately.
					OnRequisiteReached();
				}

				messageLabel.text = "+" + comboInfo.score;
				// Bigger scores get bigger text, e.g. base size 20 and score 3 give 20 * 2 = 40;
				// score 1 keeps 20.
				messageLabel.fontSize = (int)(initialFontSize * (1 + (comboInfo.score - 1) / 2f));
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	public Vector3 velocity
	{
		get
		{
			if(agent != null)
			{
				return agent.velocity;
			}
			return Vector3.zero;
		}
		set
		{
			agent.velocity = Camera.main.WorldToViewportPoint(value);
		}
	}

	public SteeringAgent agent
	{
		get
		{
			return mAgent;
		}
		protected set
		{
			mAgent = value;
		}
	}

	// Use this for initialization
	void Awake()
	{
		if(messageLabel != null)
		{
			initialFontSize = messageLabel.fontSize;
		}

		uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		agent = GetComponent<SteeringAgent>();
		seek = GetComponentInChildren<SteeringSeek>();
		if(seek != null)
		{
			seek.callOnArrive = OnRequisiteReached;
		}
		// Stays hidden until comboInfo is set.
		gameObject.SetActive(false);
	}

	protected void OnRequisiteReached()
	{
		if(targetRequisiteUI != null)
		{
			targetRequisiteUI.UpdateUI();
		}
		Destroy(gameObject);
	}
}

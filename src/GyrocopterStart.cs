using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class GyrocopterStart : MonoBehaviour 
{
	public Camera mainCamera;
	public Camera backgroundCamera;
	public Camera focusCamera;
	public AnimationCurve fovCurve;
	public float fovChangeDuration = 1;
	public float targetFOV = 10;

	public GameObject followCameraParent;
	public Camera followCamera;

	public Vector3[] positionsToMoveGyrocopterTo = new Vector3[0];
	public float movementSpeed = 50;
	protected float initialMovementSpeed;
	protected float initialAcceleration;
	public ISteeringAlgorithm gyrocopterSteeringAlgorithm;
	protected ISteeringAlgorithm initialSteeringAlgorithm;
	protected SteeringSeek seek;

	public Camera michaelBayCamera;
	public Vector3 finalPosition;
	public AnimationCurve timeScaleCurve;
	public float timeScaleChangeDuration;
	public float timeBeforeFlare = 0.75f;

	protected Gyrocopter gyrocopter;

	protected bool step;

	public GameObject skipIntroUIPrefab;
	public UnityEvent endEvents;

	public LensFlare flare;
	public float brightnessIncrement;

	void Start()
	{
		gyrocopter = FindObjectOfType<Gyrocopter>();
		initialMovementSpeed = gyrocopter.agent.maxSpeed;
		initialAcceleration = gyrocopter.agent.maxAcceleration;
		initialSteeringAlgorithm = gyrocopter.agent.steeringAlgorithm;
		seek = gyrocopterSteeringAlgorithm.GetComponent<SteeringSeek>();
		StartCoroutine(AnimationCycle());
	}

	void OnDestroy()
	{
		Time.timeScale = 1;
	}

	public void Step()
	{
		step = true;
	}

	public void StopAnimation()
	{
		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().enabled = false;
		}
	}

	protected IEnumerator AnimationCycle()
	{
		if (GetComponent<Animation>() == null)
		{
			yield break;
		}
		if (skipIntroUIPrefab != null)
		{
			// Push skip UI
			UIStack.instance.PushUI(skipIntroUIPrefab);
		}
		GetComponent<Animation>().Stop();
		GetComponent<Animation>().Play();
		int positionIndex = 0;
		gyrocopter.transform.position = positionsToMoveGyrocopterTo[positionIndex++];
		gyrocopter.agent.Play();
		if (focusCamera != null)
		{
			Camera.main.gameObject.SetActive(false);
			focusCamera.gameObject.SetActive(true);
			focusCamera.transform.LookAt(gyrocopter.transform);
			focusCamera.enabled = true;
		}
		yield return StartCoroutine(WaitForAnimationEvent());
		LookAtMovementDirection gyrocopterLookAtDirection = gyrocopter.GetComponent<LookAtMovementDirection>();
		LookAtPosition gyrocopterLookAtPosition = gyrocopter.GetComponent<LookAtPosition>();
		if (gyrocopterLookAtPosition != null && gyrocopterLookAtDirection != null)
		{
			gyrocopterLookAtDirection.enabled = false;
			gyrocopterLookAtPosition.targetTransform = null;
			PiecesPanel panel = FindObjectOfType<PiecesPanel>();
			if (panel != null)
			{
				gyrocopterLookAtPosition.targetTransform = panel.transform;
			}
		}
		gyrocopter.agent.steeringAlgorithm = gyrocopterSteeringAlgorithm;
		gyrocopter.agent.maxSpeed = movementSpeed;
		gyrocopter.agent.maxAcceleration = movementSpeed * 2.5f;
		seek.targetPos = positionsToMoveGyrocopterTo[positionIndex++];
		seek.callOnArrive = () => {gyrocopter.agent.velocity = Vector3.zero;};
		yield return StartCoroutine(WaitForAnimationEvent());
		if (focusCamera != null)
		{
			LookAtTarget lookAtTarget = focusCamera.gameObject.AddComponent<LookAtTarget>();
			lookAtTarget.target = gyrocopter.transform;
			lookAtTarget.speed = 5;
		}
		StartCoroutine(ModifyFov());
		yield return StartCoroutine(WaitForAnimationEvent());
		if (followCameraParent != null)
		{
			if (focusCamera != null)
			{
				Destroy(focusCamera.gameObject);
			}
			followCameraParent.gameObject.SetActive(true);
			followCameraParent.transform.parent = gyrocopter.transform;
			followCameraParent.transform.localPosition = Vector3.zero;
			followCameraParent.transform.localRotation = Quaternion.identity;
			followCamera.gameObject.SetActive(true);
			followCamera.enabled = false;
			SteeringSeek followCameraSeek = followCamera.GetComponentInChildren<SteeringSeek>();
			if (followCameraSeek != null)
			{
				followCamera.transform.position = followCameraSeek.target.position;
			}
			followCamera.enabled = true;
			SteeringAgent followCameraAgent = followCamera.GetComponentInChildren<SteeringAgent>();
			if (followCameraAgent != null)
			{
				followCameraAgent.Play();
			}
		}
		while (positionIndex < positionsToMoveGyrocopterTo.Length)
		{
			yield return StartCoroutine(GoToPosition(positionsToMoveGyrocopterTo[positionIndex]));
			positionIndex++;
		}
		gyrocopter.agent.velocity = Vector3.zero;
		if (michaelBayCamera != null)
		{
			gyrocopter.transform.LookAt(michaelBayCamera.transform.position);
		}
		yield return StartCoroutine(WaitForAnimationEvent());
		if (michaelBayCamera != null)
		{
			Destroy(followCamera.gameObject);
			Destroy(followCameraParent);
			michaelBayCamera.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(timeBeforeFlare);
		StartCoroutine(ModifyTimeScale());
		yield return StartCoroutine(GoToPosition(finalPosition));
		yield return new WaitForSeconds(0.2f);
		float time = 0;
		while (time < 4)
		{
			time += Time.unscaledDeltaTime;
			flare.brightness += (flare.brightness + brightnessIncrement) * Time.unscaledDeltaTime;			
			yield return null;
		}
		if (skipIntroUIPrefab != null)
		{
			// Pop skip UI
			UIStack.instance.Pop();
		}
		EndSequence();
	}

	protected IEnumerator WaitForAnimationEvent()
	{
		if (GetComponent<Animation>() != null && GetComponent<Animation>().enabled)
		{
			while (!step)
			{
				yield return null;
			}
			step = false;
		}
	}

	public void EndSequence()
	{
		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().Stop();
		}
		StopAllCoroutines();
		Time.timeScale = 1;
		endEvents.Invoke();
	}

	protected IEnumerator ModifyFov()
	{
		if (focusCamera == null)
		{
			yield break;
		}
		float time = 0;
		float initialFov = focusCamera.fieldOfView;
		while (time < fovChangeDuration)
		{
			time += Time.deltaTime;
			float timeValue = fovCurve.Evaluate(time/fovChangeDuration);
			focusCamera.fieldOfView = Mathf.Lerp(initialFov, targetFOV, timeValue);
			yield return null;
		}
	}

	protected IEnumerator ModifyTimeScale()
	{
		float time = 0;
		while (time < timeScaleChangeDuration)
		{
			time += Time.deltaTime;
			Time.timeScale = timeScaleCurve.Evaluate(time/timeScaleChangeDuration);
			yield return null;
		}
	}

	public IEnumerator GoToPosition(Vector3 position)
	{
		seek.targetPos = position;
		bool goingToPosition = true;
		seek.callOnArrive = () => {goingToPosition = false;};
		while (goingToPosition)
		{
			yield return null;
		}
	}
}

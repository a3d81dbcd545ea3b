/*
 * A firework launched by a fireworks piece combo. GoToGyrocopter sends it flying at the gyrocopter
 * (the one in the scene when none is given), following it as it moves. On reaching it the firework
 * takes one life, raises the static hitListeners and destroys itself; with no gyrocopter to reach
 * it just destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Firework : MonoBehaviour
{
	public delegate void HitEvent();
	public static HitEvent hitListeners;

	public float speed = 15f;
	public float hitDistance = 0.5f;

	public void GoToGyrocopter(Gyrocopter gyrocopter)
	{
		if (gyrocopter == null)
		{
			gyrocopter = FindObjectOfType<Gyrocopter>();
		}

		StopAllCoroutines();
		StartCoroutine(FlyTo(gyrocopter));
	}

	protected IEnumerator FlyTo(Gyrocopter gyrocopter)
	{
		while (gyrocopter != null && gyrocopter.gameObject.activeInHierarchy)
		{
			Vector3 target = gyrocopter.transform.position;
			transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			if (target != transform.position)
			{
				transform.LookAt(target);
			}

			if (Vector3.Distance(transform.position, target) <= hitDistance)
			{
				if (gyrocopter.damageable != null)
				{
					gyrocopter.damageable.OnHitReceived(1);
				}
				if (hitListeners != null)
				{
					hitListeners();
				}
				break;
			}
			yield return null;
		}

		Destroy(gameObject);
	}
}

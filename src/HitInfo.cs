/*
 * Holds a direction vector together with the raycast hit it belongs to.
 */
using UnityEngine;

using Type = System.Type;

public class HitInfo
{
	public Vector3 direction;
	public RaycastHit hit;

	public HitInfo(Vector3 direction_, RaycastHit hit_)
	{
		direction = direction_;
		hit = hit_;
	}
}

/*
 * Instantiation helpers. Instantiate(prefab, active, parent) makes a copy of prefab that starts
 * active or not (an inactive copy is made from the original switched off, so nothing on it wakes
 * until it is activated: UIMoneyBannerManager configures banners before their OnEnable), placed
 * under parent with the prefab's local position, rotation and scale. A null prefab gives null.
 */
using UnityEngine;

public static class GameObjectUtils
{
	public static GameObject Instantiate(this GameObject prefab, bool active = true, Transform parent = null)
	{
		if (prefab == null)
		{
			return null;
		}

		GameObject copy;
		if (active)
		{
			copy = Object.Instantiate(prefab);
		}
		else
		{
			bool wasActive = prefab.activeSelf;
			prefab.SetActive(false);
			copy = Object.Instantiate(prefab);
			prefab.SetActive(wasActive);
		}

		if (parent != null)
		{
			copy.transform.SetParent(parent, false);
		}

		copy.SetActive(active);
		return copy;
	}

	public static T Instantiate<T>(T original) where T : Object
	{
		if (original == null)
		{
			return null;
		}

		return Object.Instantiate<T>(original);
	}
}

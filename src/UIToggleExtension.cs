/*
 * Adds a Toggle() call to UIToggle that inverts its current value.
 */
using UnityEngine;

public static class UIToggleExtension
{
	public static void Toggle(this UIToggle toggle)
	{
		toggle.value = !toggle.value;
	}
}

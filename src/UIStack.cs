/*
 * The stack of UI screens shown over the scene. PushUI makes a copy of a screen prefab under this
 * object and puts it on top; the screen below stays shown but its UIControllerNavigable is turned
 * off, so only the top screen takes input. Pop destroys the top screen and gives the one below its
 * input back; PopAll destroys every screen. Screens that destroy themselves drop out of the stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStack : MonoBehaviour
{
	protected static UIStack mInstance;
	public static UIStack instance
	{
		get { return mInstance; }
	}

	protected List<GameObject> screens = new List<GameObject>();

	public GameObject currentUI
	{
		get
		{
			screens.RemoveAll(screen => screen == null);
			return screens.Count > 0 ? screens[screens.Count - 1] : null;
		}
	}

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	public GameObject PushUI(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}

		GameObject below = currentUI;
		if (below != null)
		{
			SetInputEnabled(below, false);
		}

		GameObject screen = GameObjectUtils.Instantiate(prefab, true, transform);
		screens.Add(screen);
		return screen;
	}

	public void Pop()
	{
		GameObject top = currentUI;
		if (top == null)
		{
			return;
		}

		screens.RemoveAt(screens.Count - 1);
		Close(top);

		GameObject below = currentUI;
		if (below != null)
		{
			SetInputEnabled(below, true);
		}
	}

	public void PopAll()
	{
		for (GameObject top = currentUI; top != null; top = currentUI)
		{
			screens.RemoveAt(screens.Count - 1);
			Close(top);
		}
	}

	// Switched off at once (its OnDisable resumes a paused game, gives the controls back...), then destroyed.
	protected void Close(GameObject screen)
	{
		screen.SetActive(false);
		Destroy(screen);
	}

	protected void SetInputEnabled(GameObject screen, bool enabled_)
	{
		UIControllerNavigable controller = screen.GetComponent<UIControllerNavigable>();
		if (controller != null)
		{
			controller.enabled = enabled_;
		}
	}
}

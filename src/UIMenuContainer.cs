/*
 * Holds the sub-menus of a screen: UIMenuControllers among its children that open when their
 * controller is switched on (UIMenuController.OnClick) and stop the screen's navigable controller
 * meanwhile. currentMenu is the open one; CloseCurrentMenu switches its controller off and gives
 * the input back to the screen, as a menu outside a container does by itself.
 */
using UnityEngine;

public class UIMenuContainer : MonoBehaviour
{
	public GameObject currentMenu
	{
		get
		{
			UIMenuController menu = OpenMenu();
			return menu != null ? menu.gameObject : null;
		}
	}

	public void CloseCurrentMenu()
	{
		UIMenuController menu = OpenMenu();
		if (menu == null)
		{
			return;
		}

		menu.enabled = false;
		if (menu.parentControllerNavigable != null)
		{
			menu.parentControllerNavigable.stopInteraction = false;
		}
	}

	protected UIMenuController OpenMenu()
	{
		UIMenuController[] menus = GetComponentsInChildren<UIMenuController>();
		for (int i = 0; i < menus.Length; i++)
		{
			if (menus[i].enabled)
			{
				return menus[i];
			}
		}

		return null;
	}
}

/*
 * One remappable action in the controls menu. It shows the action's name and the element bound to
 * it in the player's enabled map of the chosen controller type. A click starts polling that
 * controller and stops the menu's navigation; the next element pressed replaces the action's
 * binding, and the frame after, the menu gets its input back (with its click state cleared, so
 * the press that was just bound does not click again).
 */
using UnityEngine;
using Rewired;

public class UIMappingButton : MonoBehaviour
{
	public ControllerType controllerType;
	public Player player;
	public InputAction inputAction;
	public UIMenuController menuController;

	public UILabel actionLabel;
	public UILabel elementLabel;

	protected bool mPolling;
	public bool polling
	{
		get { return mPolling; }
	}

	protected bool bound;

	public void Initialize()
	{
		if (actionLabel != null && inputAction != null)
		{
			actionLabel.text = inputAction.descriptiveName;
		}

		ShowElement();
	}

	void OnClick()
	{
		if (mPolling || player == null || inputAction == null)
		{
			return;
		}

		mPolling = true;
		SetMenuInteraction(false);
		if (elementLabel != null)
		{
			elementLabel.text = "...";
		}
	}

	void Update()
	{
		if (!mPolling)
		{
			return;
		}

		if (bound)
		{
			StopPolling();
			return;
		}

		ControllerMap map = MapForController();
		if (map == null)
		{
			StopPolling();
			return;
		}

		ControllerPollingInfo pollingInfo = ReInput.controllers.polling.PollControllerForFirstElementDown(map.controllerType, map.controllerId);
		if (!pollingInfo.success)
		{
			return;
		}

		map.DeleteElementMapsWithAction(inputAction.id);
		map.CreateElementMap(inputAction.id, Pole.Positive, pollingInfo.elementIdentifierId, pollingInfo.elementType, AxisRange.Full, false);
		bound = true;
		ShowElement();
	}

	void OnDisable()
	{
		if (mPolling)
		{
			StopPolling();
		}
	}

	protected void StopPolling()
	{
		mPolling = false;
		bound = false;
		SetMenuInteraction(true);
		ShowElement();
	}

	protected void SetMenuInteraction(bool interaction)
	{
		if (menuController != null)
		{
			menuController.stopInteraction = !interaction;
		}
	}

	protected void ShowElement()
	{
		if (elementLabel == null)
		{
			return;
		}

		ControllerMap map = MapForController();
		ActionElementMap element = map != null && inputAction != null ? map.GetFirstElementMapWithAction(inputAction.id) : null;
		elementLabel.text = element != null ? element.elementIdentifierName : "-";
	}

	// The player's enabled map for this controller type in category 0, the category of the
	// assignable actions the menu lists.
	protected ControllerMap MapForController()
	{
		if (player == null)
		{
			return null;
		}

		foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
		{
			if (map.enabled && map.controllerType == controllerType && map.categoryId == 0)
			{
				return map;
			}
		}

		return null;
	}
}

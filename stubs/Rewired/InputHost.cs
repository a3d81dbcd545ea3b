// Plain stand-in for Rewired, written from this project's calls.
// The host's side (the example and tests): players, the action table, button and axis states, pressed elements, joysticks.
using UnityEngine;

namespace Rewired
{
	public static class InputHost
	{
		public const int SystemPlayerId = ReInput.systemPlayerId;

		public static void ConfigurePlayers(int count)
		{
			ReInput.playerCount = count;
		}

		public static void RegisterAction(int id, string name, InputActionType type, bool userAssignable, int categoryId = 0)
		{
			ReInput.actions.RemoveAll(a => a.id == id);
			ReInput.actions.Add(new InputAction { id = id, descriptiveName = name, type = type, userAssignable = userAssignable, categoryId = categoryId });
		}

		public static void SetButton(int playerId, int actionId, bool pressed)
		{
			ReInput.ActionState s = ReInput.State(playerId, actionId, true);
			if (pressed && !s.pressed)
			{
				s.down = true;
				s.pressTime = Time.unscaledTime;
			}
			s.up |= s.pressed && !pressed;
			s.pressed = pressed;
		}

		public static void SetAxis(int playerId, int actionId, float value)
		{
			ReInput.State(playerId, actionId, true).axis = value;
		}

		public static void PressElement(ControllerType type, int controllerId, int elementId, string elementName)
		{
			ReInput.pressedElements.Add((type, controllerId, elementId));
			ReInput.elementNames[(type, elementId)] = elementName;
		}

		public static void ConnectJoystick(int id)
		{
			ReInput.Connect(id);
		}

		public static void DisconnectJoystick(int id)
		{
			ReInput.Disconnect(id);
		}
	}
}

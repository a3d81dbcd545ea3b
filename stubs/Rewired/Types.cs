// Plain stand-in for Rewired, written from this project's calls.
// Controllers, maps and their element bindings, actions, polling results, event arguments and the user data store.
using System.Collections.Generic;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Joystick,
	}

	public enum InputActionType
	{
		Axis,
		Button,
	}

	public enum ControllerElementType
	{
		Axis,
		Button,
	}

	public enum Pole
	{
		Positive,
		Negative,
	}

	public enum AxisRange
	{
		Full,
		Positive,
		Negative,
	}

	public class Controller
	{
		public int id { get; internal set; }
		public ControllerType type { get; internal set; }
		public bool isConnected { get; internal set; }
	}

	public class Joystick : Controller
	{
	}

	public class ControllerMap
	{
		public bool enabled = true;
		public int categoryId { get; internal set; }
		public int layoutId { get; internal set; }
		public int controllerId { get; internal set; }
		public ControllerType controllerType { get; internal set; }
		internal List<ActionElementMap> elements = new List<ActionElementMap>();

		public ActionElementMap GetFirstElementMapWithAction(int actionId)
		{
			return elements.Find(e => e.actionId == actionId);
		}

		public bool DeleteElementMapsWithAction(int actionId)
		{
			return elements.RemoveAll(e => e.actionId == actionId) > 0;
		}

		/// <summary>
		/// Only the action id and an element name are kept, and the call always returns true; pole,
		/// element type, axis range and invert are ignored, whereas Rewired records them on the new
		/// map.
		/// </summary>
		public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
		{
			string name;
			ReInput.elementNames.TryGetValue((controllerType, elementIdentifierId), out name);
			elements.Add(new ActionElementMap { actionId = actionId, elementIdentifierName = name ?? elementIdentifierId.ToString() });
			return true;
		}
	}

	public class ActionElementMap
	{
		internal int actionId;
		public string elementIdentifierName { get; internal set; }
	}

	public struct ControllerPollingInfo
	{
		public bool success { get; internal set; }
		public int elementIdentifierId { get; internal set; }
		public ControllerElementType elementType { get; internal set; }
	}

	public class InputAction
	{
		public int id { get; internal set; }
		public string descriptiveName { get; internal set; }
		public InputActionType type { get; internal set; }
		public int categoryId { get; internal set; }
		public bool userAssignable { get; internal set; }
	}

	public class ControllerStatusChangedEventArgs
	{
		public int controllerId { get; internal set; }
		public ControllerType controllerType { get; internal set; }
	}

	public interface IUserDataStore
	{
		void Load();
		void Save();
	}
}

// Plain stand-in for Rewired, written from this project's calls.
// ReInput: the players, connected controllers, action table and user data store; reset with the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		internal class ActionState
		{
			public bool pressed, down, up;
			public float pressTime, axis;
		}

		internal const int systemPlayerId = 9999999;
		internal static int playerCount;
		internal static readonly List<Player> all = new List<Player>();
		internal static readonly List<InputAction> actions = new List<InputAction>();
		internal static readonly List<Controller> connected = new List<Controller>();
		internal static readonly Dictionary<(int, int), ActionState> states = new Dictionary<(int, int), ActionState>();
		internal static readonly List<(ControllerType type, int controllerId, int elementId)> pressedElements = new List<(ControllerType, int, int)>();
		internal static readonly Dictionary<(ControllerType, int), string> elementNames = new Dictionary<(ControllerType, int), string>();
		static readonly ActionState idle = new ActionState();
		static readonly PlayerHelper playerHelper = new PlayerHelper();

		public static bool isReady { get; private set; }
		public static PlayerHelper players { get { return isReady ? playerHelper : null; } }
		public static ControllerHelper controllers { get; } = new ControllerHelper();
		public static MappingHelper mapping { get; } = new MappingHelper();
		public static IUserDataStore userDataStore { get; private set; }
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

		static ReInput()
		{
			Clear();
			EngineHost.resetListeners += Clear;
			EngineHost.frameEndListeners += () =>
			{
				foreach (ActionState s in states.Values)
				{
					s.down = s.up = false;
				}
				pressedElements.Clear();
			};
		}

		static void Clear()
		{
			isReady = false;
			playerCount = 2;
			all.Clear();
			actions.Clear();
			states.Clear();
			pressedElements.Clear();
			elementNames.Clear();
			connected.Clear();
			connected.Add(new Controller { id = 0, type = ControllerType.Keyboard, isConnected = true });
			userDataStore = null;
			ControllerConnectedEvent = null;
			ControllerPreDisconnectEvent = null;
		}

		internal static void Start()
		{
			if (isReady)
			{
				return;
			}
			isReady = true;
			userDataStore = new MemoryDataStore();
			for (int i = 0; i < playerCount; i++)
			{
				all.Add(new Player(i));
			}
			all.Add(new Player(systemPlayerId));
			foreach (Player p in all)
			{
				// Every player, the system player included, gets keyboard 0 here, and joysticks go
				// to the first non-system player without one; Rewired assigns controllers by the
				// rules set in its own editor data.
				p.controllers.AddController(ControllerType.Keyboard, 0, false);
			}
			foreach (Joystick j in controllers.GetJoysticks())
			{
				AutoAssign(j);
			}
		}

		internal static ActionState State(int playerId, int actionId, bool create = false)
		{
			ActionState s;
			if (!states.TryGetValue((playerId, actionId), out s))
			{
				s = create ? states[(playerId, actionId)] = new ActionState() : idle;
			}
			return s;
		}

		internal static IEnumerable<int> Categories()
		{
			return actions.Count == 0 ? new int[] { 0 } : actions.Select(a => a.categoryId).Distinct().OrderBy(c => c);
		}

		static void AutoAssign(Joystick j)
		{
			Player free = all.Find(p => p.id != systemPlayerId && !p.controllers.list.Exists(c => c.type == ControllerType.Joystick));
			if (free != null)
			{
				free.controllers.AddController(ControllerType.Joystick, j.id, false);
			}
		}

		internal static void Connect(int id)
		{
			if (controllers.GetController(ControllerType.Joystick, id) != null)
			{
				return;
			}
			Joystick j = new Joystick { id = id, type = ControllerType.Joystick, isConnected = true };
			connected.Add(j);
			if (isReady)
			{
				AutoAssign(j);
			}
			ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs { controllerId = id, controllerType = ControllerType.Joystick });
		}

		internal static void Disconnect(int id)
		{
			Controller j = controllers.GetController(ControllerType.Joystick, id);
			if (j == null)
			{
				return;
			}
			j.isConnected = false;
			ControllerPreDisconnectEvent?.Invoke(new ControllerStatusChangedEventArgs { controllerId = id, controllerType = ControllerType.Joystick });
			connected.Remove(j);
			foreach (Player p in all)
			{
				p.controllers.RemoveController(ControllerType.Joystick, id);
			}
		}

		public class PlayerHelper
		{
			public int allPlayerCount { get { return all.Count; } }
			public Player SystemPlayer { get { return GetSystemPlayer(); } }

			public Player GetPlayer(int playerId)
			{
				return all.Find(p => p.id == playerId);
			}

			public IList<Player> GetPlayers(bool includeSystemPlayer)
			{
				return all.FindAll(p => includeSystemPlayer || p.id != systemPlayerId);
			}

			public Player GetSystemPlayer()
			{
				return GetPlayer(systemPlayerId);
			}
		}

		public class ControllerHelper
		{
			public PollingHelper polling { get; } = new PollingHelper();

			public class PollingHelper
			{
				public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType type, int controllerId)
				{
					int i = pressedElements.FindIndex(e => e.type == type && e.controllerId == controllerId);
					// Every hit is reported as a Button element here, while Rewired can also
					// return an axis element.
					return i < 0 ? new ControllerPollingInfo() : new ControllerPollingInfo { success = true, elementIdentifierId = pressedElements[i].elementId, elementType = ControllerElementType.Button };
				}
			}

			public Controller GetController(ControllerType type, int id)
			{
				return connected.Find(c => c.type == type && c.id == id);
			}

			public Controller[] GetControllers(ControllerType type)
			{
				return connected.FindAll(c => c.type == type).ToArray();
			}

			public Joystick[] GetJoysticks()
			{
				return connected.OfType<Joystick>().ToArray();
			}

			public bool IsControllerAssigned(ControllerType type, int id)
			{
				return all.Exists(p => p.controllers.ContainsController(type, id));
			}

			public bool IsControllerAssignedToPlayer(ControllerType type, int id, int playerId)
			{
				Player p = playerHelper.GetPlayer(playerId);
				return p != null && p.controllers.ContainsController(type, id);
			}
		}

		public class MappingHelper
		{
			public IEnumerable<InputAction> UserAssignableActionsInCategory(int categoryId, bool sort)
			{
				IEnumerable<InputAction> found = actions.Where(a => a.userAssignable && a.categoryId == categoryId);
				return (sort ? found.OrderBy(a => a.id) : found).ToArray();
			}
		}

		/// <summary>
		/// Saved maps live only in this dictionary for the life of the process and are dropped on
		/// engine reset, unlike Rewired's PlayerPrefs data store, which writes them to PlayerPrefs.
		/// </summary>
		class MemoryDataStore : IUserDataStore
		{
			readonly Dictionary<string, (bool, ActionElementMap[])> saved = new Dictionary<string, (bool, ActionElementMap[])>();

			static IEnumerable<(string, ControllerMap)> Maps()
			{
				return all.SelectMany(p => p.controllers.maps.list.Select(m => (p.id + "/" + m.controllerType + "/" + m.controllerId + "/" + m.categoryId + "/" + m.layoutId, m)));
			}

			public void Load()
			{
				foreach ((string key, ControllerMap map) in Maps())
				{
					(bool, ActionElementMap[]) kept;
					if (saved.TryGetValue(key, out kept))
					{
						map.enabled = kept.Item1;
						map.elements = new List<ActionElementMap>(kept.Item2);
					}
				}
			}

			public void Save()
			{
				saved.Clear();
				foreach ((string key, ControllerMap map) in Maps())
				{
					saved[key] = (map.enabled, map.elements.ToArray());
				}
			}
		}
	}
}

// Plain stand-in for Rewired, written from this project's calls.
// Player: button and axis states by action id, its controllers and their maps.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		public int id { get; private set; }
		public ControllerHelper controllers { get; private set; }

		internal Player(int id)
		{
			this.id = id;
			controllers = new ControllerHelper(this);
		}

		public float GetAxis(int actionId)
		{
			return ReInput.State(id, actionId).axis;
		}

		public bool GetButton(int actionId)
		{
			return ReInput.State(id, actionId).pressed;
		}

		public bool GetButtonDown(int actionId)
		{
			return ReInput.State(id, actionId).down;
		}

		public bool GetButtonUp(int actionId)
		{
			return ReInput.State(id, actionId).up;
		}

		public float GetButtonTimePressed(int actionId)
		{
			ReInput.ActionState s = ReInput.State(id, actionId);
			return s.pressed ? Time.unscaledTime - s.pressTime : 0f;
		}

		public class ControllerHelper
		{
			readonly Player player;
			internal readonly List<Controller> list = new List<Controller>();
			public MapHelper maps { get; private set; }

			internal ControllerHelper(Player player)
			{
				this.player = player;
				maps = new MapHelper(this);
			}

			public void AddController(ControllerType type, int id, bool removeFromOtherPlayers)
			{
				Controller c = ReInput.controllers.GetController(type, id);
				if (c == null || list.Contains(c))
				{
					return;
				}
				if (removeFromOtherPlayers)
				{
					foreach (Player other in ReInput.all)
					{
						if (other != player)
						{
							other.controllers.RemoveController(type, id);
						}
					}
				}
				list.Add(c);
				maps.AddDefaults(c);
			}

			public void AddController<T>(int id, bool removeFromOtherPlayers) where T : Controller
			{
				// Any type other than Joystick is treated as the keyboard here. Rewired instead
				// takes the controller type from T, so a mouse would be added as a mouse.
				AddController(typeof(T) == typeof(Joystick) ? ControllerType.Joystick : ControllerType.Keyboard, id, removeFromOtherPlayers);
			}

			public bool ContainsController(Controller controller)
			{
				return list.Contains(controller);
			}

			public bool ContainsController(ControllerType type, int id)
			{
				return list.Exists(c => c.type == type && c.id == id);
			}

			public bool RemoveController(ControllerType type, int id)
			{
				maps.list.RemoveAll(m => m.controllerType == type && m.controllerId == id);
				return list.RemoveAll(c => c.type == type && c.id == id) > 0;
			}

			public class MapHelper
			{
				readonly ControllerHelper owner;
				internal readonly List<ControllerMap> list = new List<ControllerMap>();

				internal MapHelper(ControllerHelper owner)
				{
					this.owner = owner;
				}

				public ControllerMap GetMap(ControllerType type, int controllerId, int categoryId, int layoutId)
				{
					return list.Find(m => m.controllerType == type && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
				}

				public IEnumerable<ControllerMap> GetAllMaps()
				{
					return list.ToArray();
				}

				public void LoadDefaultMaps(ControllerType type)
				{
					list.RemoveAll(m => m.controllerType == type);
					foreach (Controller c in owner.list)
					{
						if (c.type == type)
						{
							AddDefaults(c);
						}
					}
				}

				// The keyboard is shared out: each player's keyboard maps are in its own layout (player id + 1), joystick maps in the default one.
				internal void AddDefaults(Controller c)
				{
					foreach (int category in ReInput.Categories())
					{
						list.Add(new ControllerMap { categoryId = category, controllerId = c.id, controllerType = c.type, layoutId = c.type == ControllerType.Keyboard ? owner.player.id + 1 : 0 });
					}
				}
			}
		}
	}
}

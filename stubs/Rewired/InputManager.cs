// Plain stand-in for Rewired, written from this project's calls.
// The InputManager component (ReInput gets ready when it wakes) and the ControlMapper screen.
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
		protected void Awake()
		{
			DontDestroyOnLoad(gameObject);
			ReInput.Start();
		}
	}
}

namespace Rewired.UI.ControlMapper
{
	public class ControlMapper : MonoBehaviour
	{
		public InputManager rewiredInputManager;
		public bool isOpen { get; private set; }

		public void Open()
		{
			isOpen = true;
		}
	}
}

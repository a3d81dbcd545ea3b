// Plain stand-in for UnityEngine, written from this project's calls.
// UnityEngine.Events.UnityEvent/UnityAction (a scene builder adds its calls with AddListener) and UnityEngine.UI.Text.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			calls.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			calls.Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public int fontSize = 14;
	}
}

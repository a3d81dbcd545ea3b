// Plain stand-in for UnityEngine, written from this project's calls.
// Behaviour: enabled, with OnEnable/OnDisable when it changes on an active object.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (!awoken || !gameObject.activeInHierarchy) return;
				if (value) Wake(); else Sleep(false);
			}
		}

	}
}

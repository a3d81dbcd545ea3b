// Plain stand-in for UnityEngine, written from this project's calls.
// MonoBehaviour: coroutines and Invoke; its Unity messages (Awake, Start, Update...) are found by reflection.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			EngineHost.routines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost.routines.ToArray())
			{
				if (c.owner == this && c.root == routine) c.Finish();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.Finish();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.routines.ToArray())
			{
				if ((object)c.owner == this) c.Finish();
			}
		}

		/// <summary>
		/// A method name that does not exist is skipped silently when due, because Call returns
		/// false, unlike Unity, which logs that the method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add((this, methodName, Time.time + time));
		}

		public void CancelInvoke()
		{
			EngineHost.invokes.RemoveAll(i => (object)i.owner == this);
		}
	}
}

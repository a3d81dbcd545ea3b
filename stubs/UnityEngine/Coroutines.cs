// Plain stand-in for UnityEngine, written from this project's calls.
// Coroutine and the yield instructions; the player loop resumes coroutines through Coroutine.Run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal bool done;
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float until;
		int frame, tick;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			this.owner = owner;
			this.root = root;
			stack.Push(root);
		}

		// Runs until the next yield that waits; nested IEnumerators run at once, a finished one resumes its parent.
		internal void Step()
		{
			while (!done)
			{
				if (owner.destroyed || !owner.gameObject.activeInHierarchy)
				{
					Finish();
					return;
				}
				IEnumerator e = stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception x)
				{
					Debug.LogError(x);
					Finish();
					return;
				}
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) Finish();
					continue;
				}
				wait = e.Current;
				if (wait is IEnumerator n)
				{
					stack.Push(n);
					continue;
				}
				frame = EngineHost.frameCount;
				tick = EngineHost.tick;
				if (wait is WaitForSeconds w) until = Time.time + w.seconds;
				return;
			}
		}

		internal void Finish()
		{
			if (done) return;
			done = true;
			foreach (Coroutine r in EngineHost.routines.ToArray())
			{
				if (!r.done && r.wait == this) r.Step();
			}
		}

		// kind 0: after Update (yield null, WaitForSeconds), 1: end of frame, 2: after a fixed step.
		bool Ready(int kind)
		{
			if (wait is WaitForEndOfFrame) return kind == 1 && tick < EngineHost.tick;
			if (wait is WaitForFixedUpdate) return kind == 2 && tick < EngineHost.tick;
			if (wait is Coroutine c && !c.done || kind != 0 || frame >= EngineHost.frameCount) return false;
			return !(wait is WaitForSeconds) || Time.time >= until;
		}

		internal static void Run(int kind)
		{
			EngineHost.tick++;
			foreach (Coroutine r in EngineHost.routines.ToArray())
			{
				if (!r.done && r.Ready(kind)) r.Step();
			}
			EngineHost.routines.RemoveAll(r => r.done);
		}
	}
}

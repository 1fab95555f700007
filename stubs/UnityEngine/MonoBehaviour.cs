// Stand-in for the engine's Behaviour, MonoBehaviour and coroutines: stepped by Engine.Step.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool awoken;
		internal bool started;
		// The children Populate made for its null fields, until Awake has run.
		internal readonly List<GameObject> made = new List<GameObject>();
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Routine r = new Routine(this, routine);
			if (r.Run())
				Engine.routines.Add(r);
		}

		public void StopAllCoroutines()
		{
			Engine.routines.RemoveAll(r => ReferenceEquals(r.owner, this));
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A running coroutine: nested enumerators on a stack, and what its last yield waits for.
	internal class Routine
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float until;
		int frame;

		internal Routine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				WWW www = wait as WWW;
				return Engine.frameCount > frame && Time.time >= until && (www == null || www.isDone);
			}
		}

		// Runs to the next yield; false when the coroutine has ended.
		internal bool Run()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				wait = top.Current;
				frame = Engine.frameCount;
				WaitForSeconds w = wait as WaitForSeconds;
				until = w != null ? Time.time + w.seconds : 0;
				return true;
			}
			return false;
		}
	}
}

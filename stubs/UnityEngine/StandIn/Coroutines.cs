// Stand-in for the Unity engine's coroutine scheduler: runs each coroutine to its next yield and resumes it when its wait ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Coroutines
	{
		public enum Phase
		{
			Fixed,
			Update,
			EndOfFrame
		}

		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Clear()
		{
			running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(c);
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			if (c.owner != null)
				c.owner.coroutines.Remove(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in owner.coroutines.ToArray())
				Stop(c);
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0)
				{
					Stop(c);
					return;
				}
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(c);
					return;
				}
				if (c.done)
					return;
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					c.stack.Push(nested);
					continue;
				}
				Wait(c, current);
				return;
			}
		}

		static void Wait(Coroutine c, object instruction)
		{
			c.wait = instruction;
			c.readyFrame = Time.frameCount + 1;
			WaitForSeconds seconds = instruction as WaitForSeconds;
			if (seconds != null)
				c.until = Time.time + seconds.seconds;
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.wait;
			if (w is WaitForFixedUpdate)
				return phase == Phase.Fixed;
			if (w is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame;
			if (phase != Phase.Update)
				return false;
			if (Time.frameCount < c.readyFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= c.until;
			Coroutine other = w as Coroutine;
			if (other != null)
				return other.done;
			AsyncOperation op = w as AsyncOperation;
			if (op != null)
				return op.isDone;
			CustomYieldInstruction custom = w as CustomYieldInstruction;
			if (custom != null)
				return !custom.keepWaiting;
			if (w != null)
			{
				// A WWW and the like: wait until its isDone says so.
				System.Reflection.PropertyInfo isDone = w.GetType().GetProperty("isDone");
				if (isDone != null && isDone.PropertyType == typeof(bool))
					return (bool)isDone.GetValue(w, null);
			}
			return true;
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done)
					continue;
				if (c.owner == null || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					Stop(c);
					continue;
				}
				if (Ready(c, phase))
					Advance(c);
			}
		}
	}
}

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int readyFrame;
		internal float until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		float until = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (until < 0f)
					until = Time.realtimeSinceStartup + waitTime;
				return Time.realtimeSinceStartup < until;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;

		public bool isDone
		{
			get { return done; }
		}

		/// <summary>
		/// Progress jumps straight from 0 to 1 when the load completes in this stub; Unity reports
		/// intermediate progress.
		/// </summary>
		public float progress
		{
			get { return done ? 1f : 0f; }
		}

		/// <summary>
		/// This value is stored but ignored in this stub: the scene still loads and isDone turns
		/// true. Unity instead holds the load at progress 0.9 until this is set true.
		/// </summary>
		public bool allowSceneActivation { get; set; }

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}

		internal void Complete()
		{
			done = true;
		}
	}
}

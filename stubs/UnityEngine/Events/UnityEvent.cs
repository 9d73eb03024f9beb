// Stand-in for UnityEngine.Events (Unity engine): events that call their listeners when invoked: first the persistent calls (wired like the inspector does, kept through Instantiate), then the ones added in code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		internal void InvokePersistent(object dynamicArgument, bool hasDynamic)
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
				call.Invoke(dynamicArgument, hasDynamic);
		}
	}

	/// <summary>A call set up as in the inspector: a method of an object by name, with a fixed argument or the event's own.</summary>
	internal class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;

		public void Invoke(object dynamicArgument, bool hasDynamic)
		{
			if (target == null)
				return;
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.Name != methodName)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args;
				if (ps.Length == 0 && argument == null)
					args = new object[0];
				else if (ps.Length == 1 && argument != null && ps[0].ParameterType.IsInstanceOfType(argument))
					args = new object[] { argument };
				else if (ps.Length == 1 && argument == null && hasDynamic && (dynamicArgument == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(dynamicArgument)))
					args = new object[] { dynamicArgument };
				else
					continue;
				try
				{
					m.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
				return;
			}
			Debug.LogError("UnityEvent: " + target.GetType().Name + " has no method " + methodName + " that fits");
		}
	}

	public class UnityEvent : UnityEventBase
	{
		UnityAction calls;

		public void AddListener(UnityAction call)
		{
			calls += call;
		}

		public void RemoveListener(UnityAction call)
		{
			calls -= call;
		}

		public void Invoke()
		{
			InvokePersistent(null, false);
			UnityAction c = calls;
			if (c != null)
				c();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		UnityAction<T0> calls;

		public void AddListener(UnityAction<T0> call)
		{
			calls += call;
		}

		/// <summary>Removes the listeners added in code (the persistent calls stay).</summary>
		public void RemoveAllListeners()
		{
			calls = null;
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0, true);
			UnityAction<T0> c = calls;
			if (c != null)
				c(arg0);
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's side of events: what the inspector wires in Unity.</summary>
	public static class EventWiring
	{
		/// <summary>
		/// Adds a persistent call: on Invoke, the public method of the target named methodName is called with the argument, or,
		/// when the argument is null and the method takes one, with the event's own argument. Instantiate points a target inside
		/// the copied objects at its copy.
		/// </summary>
		public static void AddPersistentListener(Events.UnityEventBase unityEvent, Object target, string methodName, object argument = null)
		{
			Events.PersistentCall call = new Events.PersistentCall();
			call.target = target;
			call.methodName = methodName;
			call.argument = argument;
			unityEvent.persistentCalls.Add(call);
		}
	}
}

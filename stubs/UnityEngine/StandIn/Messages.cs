// Stand-in for the Unity engine's message dispatch: calls a script's method by name (Awake, Update, SendMessage, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				cache[type] = byName;
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
							list.Add(m);
					}
					if (list.Count > 0)
						break;
				}
				found = list.ToArray();
				byName[name] = found;
			}
			return found;
		}

		/// <summary>Calls the method; a coroutine method is started as a coroutine when startCoroutine is false,
		/// and its enumerator returned when it is true. An exception is logged, as Unity does.</summary>
		public static object Call(Component target, string name, object value, bool returnEnumerator)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0)
				return null;
			MethodInfo method = methods[0];
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
				{
					method = m;
					break;
				}
				if (value == null && ps.Length == 0)
				{
					method = m;
					break;
				}
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args;
			if (parameters.Length == 0)
				args = new object[0];
			else if (value != null && !parameters[0].ParameterType.IsInstanceOfType(value))
				args = new object[] { System.Convert.ChangeType(value, parameters[0].ParameterType) };
			else
				args = new object[] { value ?? DefaultArgument(parameters[0].ParameterType) };
			object result;
			try
			{
				result = method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !returnEnumerator && target is MonoBehaviour)
				return Coroutines.Start((MonoBehaviour)target, routine, name);
			return result;
		}

		/// <summary>Calls a parameterless method of any object by name, if it has one.</summary>
		public static void CallAny(object target, string name)
		{
			MethodInfo m = target.GetType().GetMethod(name, Flags, null, Type.EmptyTypes, null);
			if (m == null)
				return;
			try
			{
				m.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		/// <summary>What a method's parameter gets when the message carries no value: its type's default, and for a
		/// string the empty string, as an animation event gives.</summary>
		static object DefaultArgument(Type type)
		{
			if (type == typeof(string))
				return "";
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		/// <summary>SendMessage: every script of the object that has the method receives it.</summary>
		public static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour) || Find(c.GetType(), name).Length == 0)
					continue;
				received = true;
				Call(c, name, value, false);
			}
			return received;
		}
	}
}

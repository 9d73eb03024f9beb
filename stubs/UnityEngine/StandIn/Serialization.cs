// Stand-in for the Unity engine's serializer, as far as it shows at run time: serialized fields get their defaults
// (empty arrays and lists, new [Serializable] objects), and Instantiate copies serialized fields with references
// inside the copied tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine.StandIn
{
	public static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		static bool IsEngineType(Type t)
		{
			return t.Assembly == engineAssembly;
		}

		/// <summary>The fields that Unity would serialize (for the engine's own stand-in types: all their fields).</summary>
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (fieldCache.TryGetValue(type, out found))
				return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsNotSerialized && !engine)
						continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (t == typeof(Transform) || t == typeof(Behaviour))
						continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
						continue;
					if (!engine && !Serializable(f.FieldType))
						continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			fieldCache[type] = found;
			return found;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			// Jagged arrays and lists of lists pass this check, since only the element type is
			// tested; Unity does not serialize nested containers.
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsInterface || t.IsAbstract)
				return false;
			if (IsEngineType(t))
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>Gives null serialized arrays, lists, strings and [Serializable] objects their default value.</summary>
		public static void FillDefaults(object target)
		{
			Fill(target, 0);
		}

		static void Fill(object target, int depth)
		{
			// Defaults stop five levels down here, whereas Unity's serializer goes to a depth
			// limit of 10.
			if (depth > 4)
				return;
			Type type = target.GetType();
			if (IsEngineType(type))
				return;
			foreach (FieldInfo f in Fields(type))
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType))
					continue;
				object value = DefaultFor(f.FieldType, depth);
				if (value != null)
					f.SetValue(target, value);
			}
		}

		static object DefaultFor(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(t);
			if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object o = Activator.CreateInstance(t);
				Fill(o, depth + 1);
				return o;
			}
			return null;
		}

		/// <summary>Copies the serialized fields of one component onto its copy.</summary>
		internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			Behaviour fb = from as Behaviour;
			if (fb != null)
				((Behaviour)to).enabledFlag = fb.enabledFlag;
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Clone(f.GetValue(from), map));
		}

		static object Clone(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType)
				return value;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object)
				return value;
			if (value is Delegate)
				return null;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Clone(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object item in list)
					copy.Add(Clone(item, map));
				return copy;
			}
			if (value is IDictionary || t.IsGenericType)
				return value;
			object clone = FormatterServices.GetUninitializedObject(t);
			// Registering the clone keeps shared references shared in the copy. Unity copies a
			// plain [Serializable] object by value at each field that holds it.
			map[value] = clone;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(Flags))
				{
					if (!f.IsLiteral)
						f.SetValue(clone, Clone(f.GetValue(value), map));
				}
			}
			return clone;
		}

		/// <summary>Instantiate of an asset that is no GameObject (a material, a ScriptableObject, ...).</summary>
		internal static Object CloneAsset(Object original)
		{
			Type t = original.GetType();
			Object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? (Object)Activator.CreateInstance(t, true)
				: (Object)FormatterServices.GetUninitializedObject(t);
			Dictionary<object, object> map = new Dictionary<object, object>();
			map[original] = copy;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(Flags))
				{
					// Every writable field is copied here, serialized or not, whereas Unity's
					// Instantiate copies only serialized fields.
					if (f.IsLiteral || f.IsInitOnly)
						continue;
					if (bt == typeof(Object))
						continue;
					f.SetValue(copy, Clone(f.GetValue(original), map));
				}
			}
			ScriptableObject so = copy as ScriptableObject;
			if (so != null)
				ScriptableObject.live.Add(so);
			return copy;
		}
	}
}

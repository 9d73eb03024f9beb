/*
 * Stores any serializable object in the prefs store as a Base64 string of its BinaryFormatter
 * bytes, and reads it back as T. Deserialization goes through SavedTypesBinder. The binder
 * resolves each type named in the stream and throws SerializationException for any type outside
 * its allowed set, which stops the load.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PreviewLabs;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class PlayerPrefsSerializer
{
	private static BinaryFormatter bf = new BinaryFormatter { Binder = new SavedTypesBinder() };

	public static void Save(string prefKey, object serializableObject) {
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		using(var fs = new MemoryStream()) {
			bf.Serialize(fs, serializableObject);
			string Base64String = Convert.ToBase64String(fs.ToArray());
			PlayerPrefs.SetString(prefKey, Base64String);
		}
	}
	
	/// <summary>
	/// A missing key yields default(T) boxed as object: null for classes, 0 for an int.
	/// </summary>
	public static object Load<T>(string prefKey) {
		if(!PlayerPrefs.HasKey(prefKey))
			return default(T);
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		string Base64String = PlayerPrefs.GetString(prefKey, string.Empty);
		using(var fs = new MemoryStream(Convert.FromBase64String(Base64String))) {
			return (T) bf.Deserialize(fs);
		}
	}

	private sealed class SavedTypesBinder : SerializationBinder {

		public override Type BindToType(string assemblyName, string typeName) {
			var type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
				throw new SerializationException("Type not allowed in saved data: " + typeName);
			return type;
		}

		/// <summary>
		/// Arrays and generic arguments are checked recursively. A type from this assembly passes.
		/// From the core library only primitives, enums, string, DateTime, decimal, TimeSpan,
		/// Nullable&lt;&gt; and System.Collections.Generic types pass. So List&lt;PlayStats&gt;
		/// passes, Dictionary&lt;string, Type&gt; fails on Type, and anything from UnityEngine
		/// fails.
		/// </summary>
		private static bool IsAllowed(Type type) {
			if (type.IsArray)
				return IsAllowed(type.GetElementType());

			if (type.IsGenericType) {
				foreach (var argument in type.GetGenericArguments()) {
					if (!IsAllowed(argument))
						return false;
				}
				if (type.GetGenericTypeDefinition() == typeof(Nullable<>))
					return true;
			}

			if (type.Assembly == typeof(PlayerPrefsSerializer).Assembly)
				return true;

			if (type.Assembly != typeof(object).Assembly)
				return false;

			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(TimeSpan))
				return true;

			return type.Namespace == "System.Collections.Generic";
		}
	}
}

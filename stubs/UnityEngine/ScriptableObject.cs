// Stand-in for UnityEngine.ScriptableObject (Unity engine): a settings asset, created in code or registered as a resource.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> live = new List<ScriptableObject>();

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			StandIn.Serialization.FillDefaults(so);
			live.Add(so);
			StandIn.Messages.CallAny(so, "Awake");
			StandIn.Messages.CallAny(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly string content;
		readonly byte[] data;

		public TextAsset()
		{
			content = "";
			data = new byte[0];
		}

		public TextAsset(string text)
		{
			content = text;
			data = System.Text.Encoding.UTF8.GetBytes(text);
		}

		/// <summary>
		/// Unlike Unity's TextAsset, this one offers no bytes property.
		/// </summary>
		public string text
		{
			get { return content; }
		}
	}
}

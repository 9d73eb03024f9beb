// Stand-in for UnityEngine.Resources (Unity engine): prefabs and settings assets are what the host registered by path;
// art (sprites, textures, fonts, clips, materials) that nobody registered is a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Assets.Find(path, typeof(Object));
		}

		/// <summary>
		/// For a type that is or derives from Sprite, Texture, Font, AudioClip, Material, Mesh or
		/// Shader, a path with no registered asset of that type gives a blank placeholder named
		/// after the path's last segment in this stub, the same object on each call, unlike Unity,
		/// which gives null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			return Assets.Find(path, systemTypeInstance);
		}

		/// <summary>
		/// As with the Type overload, an unregistered art type gives a placeholder here rather than
		/// Unity's null.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			return (T)Assets.Find(path, typeof(T));
		}

		public static Object[] LoadAll(string path)
		{
			return Assets.FindAll(path, typeof(Object)).ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return Assets.FindAll(path, systemTypeInstance).ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<Object> found = Assets.FindAll(path, typeof(T));
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = (T)found[i];
			return result;
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's asset registry behind Resources.Load.</summary>
	public static class Assets
	{
		static readonly Dictionary<string, List<Object>> registry = new Dictionary<string, List<Object>>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		static readonly Type[] artTypes =
		{
			typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(Font), typeof(AudioClip), typeof(Material), typeof(Mesh), typeof(Shader)
		};

		public static void Register(string path, Object asset)
		{
			List<Object> list;
			if (!registry.TryGetValue(path, out list))
			{
				list = new List<Object>();
				registry[path] = list;
			}
			list.RemoveAll(o => o.GetType() == asset.GetType());
			list.Add(asset);
			if (string.IsNullOrEmpty(asset.name))
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
		}

		/// <summary>Builds a prefab: GameObjects made inside the builder are assets, outside the scene, never awoken.</summary>
		public static GameObject Prefab(string path, Action<GameObject> build)
		{
			bool was = Engine.buildingAsset;
			Engine.buildingAsset = true;
			try
			{
				GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build(go);
				Register(path, go);
				return go;
			}
			finally
			{
				Engine.buildingAsset = was;
			}
		}

		public static void Clear()
		{
			registry.Clear();
			placeholders.Clear();
		}

		internal static Object Find(string path, Type type)
		{
			List<Object> list;
			if (registry.TryGetValue(path, out list))
			{
				foreach (Object o in list)
				{
					if (type.IsInstanceOfType(o))
						return o;
				}
				// A component type asked of a prefab gives that component of the prefab.
				foreach (Object o in list)
				{
					GameObject go = o as GameObject;
					if (go != null && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) != null)
						return go.GetComponent(type);
				}
			}
			foreach (Type art in artTypes)
			{
				if (type == art || type.IsSubclassOf(art))
					return Placeholder(path, type);
			}
			return null;
		}

		internal static List<Object> FindAll(string folder, Type type)
		{
			List<Object> found = new List<Object>();
			string prefix = folder.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, List<Object>> pair in registry)
			{
				if (pair.Key != folder && !pair.Key.StartsWith(prefix))
					continue;
				foreach (Object o in pair.Value)
				{
					if (type.IsInstanceOfType(o))
						found.Add(o);
				}
			}
			return found;
		}

		static Object Placeholder(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (!placeholders.TryGetValue(key, out o))
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = path.Substring(path.LastIndexOf('/') + 1);
				placeholders[key] = o;
			}
			return o;
		}
	}
}

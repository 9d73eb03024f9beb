using UnityEngine;
using UnityEngine.StandIn;

/// <summary>The scenes of the build, in build order: the boot scene (index 0), "Intro", "Menu" and the level scenes.</summary>
public static class Scenes
{
	public static void Register(GameHost host)
	{
		Engine.RegisterScene("Boot", BootScene.Build);
		Engine.RegisterScene("Intro", () => { });
		Engine.RegisterScene("Menu", () => { });
	}

	/// <summary>A new object in the scene, under a parent if one is given.</summary>
	public static GameObject Add(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Add(name, parent).AddComponent<T>();
	}
}

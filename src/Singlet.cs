using UnityEngine;

/// <summary>
/// Base of the game's single-instance managers. Instance is found lazily, so other objects may read
/// it in their own Awake before the manager's Awake has run: the cached instance, else the one in
/// the scene, else a new GameObject named after T carrying T.
/// Subclasses keep their own Awake; those that must outlive a scene load call DontDestroyOnLoad
/// themselves, and nothing here destroys duplicates.
/// </summary>
public class Singlet<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so a manager of a scene that was
			// unloaded is looked up again in the new scene.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();

				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Whether an instance exists, without creating one. Safe to call while objects are being torn
	/// down.
	/// </summary>
	public static bool IsReady()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<T>();
		}

		return instance != null;
	}
}

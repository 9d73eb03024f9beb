// Stand-in for SA_Singleton<T> (Android Native plug-in): the plug-in's managers, each made on first use on a kept object of its own.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T made;

	public static T instance
	{
		get
		{
			if ((Object)made == null)
			{
				made = FindObjectOfType<T>();
				if ((Object)made == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					made = go.AddComponent<T>();
				}
			}
			return made;
		}
	}

	public static bool HasInstance
	{
		get { return (Object)made != null; }
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Delivers named notifications to the components that observe them. Posting is synchronous: each
/// observer gets SendMessage(name, notification) before PostNotification returns, and may add or
/// remove observers while it handles it. Observers that were destroyed are skipped and dropped.
/// The default center is created on first use and kept across scene loads; GameState clears it
/// before loading a scene.
/// </summary>
public class NotificationCenter : MonoBehaviour
{
	private static NotificationCenter defaultCenter;

	private Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

	public static NotificationCenter DefaultCenter
	{
		get
		{
			if (defaultCenter == null)
			{
				defaultCenter = FindObjectOfType<NotificationCenter>();

				if (defaultCenter == null)
				{
					GameObject go = new GameObject("Default Notification Center");
					defaultCenter = go.AddComponent<NotificationCenter>();
				}

				DontDestroyOnLoad(defaultCenter.gameObject);
			}

			return defaultCenter;
		}
	}

	/// <summary>
	/// Whether the default center exists, without creating it. Used from OnDisable, where the center
	/// may already be gone during shutdown.
	/// </summary>
	public static bool IsReady()
	{
		return defaultCenter != null;
	}

	/// <summary>
	/// Adding the same observer twice for one name has no further effect.
	/// </summary>
	public void AddObserver(Component observer, string name)
	{
		if (observer == null || string.IsNullOrEmpty(name))
		{
			if (Debug.isDebugBuild) Debug.LogWarning("NotificationCenter: AddObserver needs an observer and a name.");
			return;
		}

		List<Component> list;
		if (!observers.TryGetValue(name, out list))
		{
			list = new List<Component>();
			observers.Add(name, list);
		}

		if (!list.Contains(observer))
		{
			list.Add(observer);
		}
	}

	public void RemoveObserver(Component observer, string name)
	{
		List<Component> list;
		if (observers.TryGetValue(name, out list))
		{
			list.Remove(observer);

			if (list.Count == 0)
			{
				observers.Remove(name);
			}
		}
	}

	public bool IsObserving(Component observer, string name)
	{
		List<Component> list;
		return observers.TryGetValue(name, out list) && list.Contains(observer);
	}

	/// <summary>
	/// Removes every observer of every name.
	/// </summary>
	public void Clear()
	{
		observers.Clear();
	}

	public void PostNotification(Component sender, string name)
	{
		PostNotification(new Notification(sender, name));
	}

	public void PostNotification(Component sender, string name, Hashtable data)
	{
		PostNotification(new Notification(sender, name, data));
	}

	void PostNotification(Notification notification)
	{
		if (string.IsNullOrEmpty(notification.name))
		{
			if (Debug.isDebugBuild) Debug.LogWarning("NotificationCenter: a notification needs a name.");
			return;
		}

		List<Component> list;
		if (!observers.TryGetValue(notification.name, out list))
		{
			return;
		}

		// A copy is walked, because handlers may add or remove observers of this same name.
		Component[] targets = list.ToArray();
		bool pruneNeeded = false;

		for (int i = 0; i < targets.Length; i++)
		{
			Component observer = targets[i];

			if (observer == null)
			{
				pruneNeeded = true;
				continue;
			}

			// An observer removed by an earlier handler of this post, or by a Clear, is not called.
			if (!IsObserving(observer, notification.name))
			{
				continue;
			}

			observer.SendMessage(notification.name, notification, SendMessageOptions.DontRequireReceiver);
		}

		if (pruneNeeded && observers.TryGetValue(notification.name, out list))
		{
			list.RemoveAll(o => o == null);

			if (list.Count == 0)
			{
				observers.Remove(notification.name);
			}
		}
	}

	void OnDestroy()
	{
		if (defaultCenter == this)
		{
			defaultCenter = null;
		}
	}
}

// Stand-in for the outside services' answers arriving later (no outside package): queues the SDK callbacks and calls them on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// The services answer the way the real SDKs do: after the call has returned, on the next frame.
	/// A kept, hidden object runs the queued answers in its Update.
	/// </summary>
	internal class ServiceQueue : MonoBehaviour
	{
		static ServiceQueue runner;
		static readonly List<Action> pending = new List<Action>();

		internal static void Later(Action answer)
		{
			if ((Object)runner == null)
			{
				// A runner destroyed by an engine reset leaves answers that belong to nobody.
				pending.Clear();
				GameObject go = new GameObject("[services]");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<ServiceQueue>();
			}
			pending.Add(answer);
		}

		void Update()
		{
			if (pending.Count == 0)
				return;
			Action[] due = pending.ToArray();
			pending.Clear();
			foreach (Action answer in due)
			{
				try
				{
					answer();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}

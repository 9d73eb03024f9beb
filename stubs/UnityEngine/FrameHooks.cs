// Stand-in for the Unity engine's per-frame work of input and animation (Unity engine): chains the engine stand-ins' per-frame steps (input, animation events, animator transitions, queued clips) onto Engine.beforeFrame without replacing what others put there.
using System;

namespace UnityEngine.StandIn
{
	internal static class FrameHooks
	{
		/// <summary>Adds the action to Engine.beforeFrame unless it is there already; called whenever work is queued, so a host that assigned beforeFrame anew does not drop it.</summary>
		internal static void Ensure(Action action)
		{
			Action current = Engine.beforeFrame;
			if (current != null)
			{
				foreach (Delegate d in current.GetInvocationList())
				{
					if (d.Equals(action))
						return;
				}
			}
			Engine.beforeFrame += action;
		}
	}
}

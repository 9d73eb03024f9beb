// Stand-in for the animation events of Unity clips (Unity engine): the host names a state or clip and a method; when an Animator or Animation plays that name, the method is sent to the GameObject after the delay (scaled time).
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class AnimationEvents
	{
		class Registration
		{
			public string name;
			public string method;
			public float delay;
		}

		class Pending
		{
			public GameObject target;
			public string method;
			public float due;
		}

		static readonly List<Registration> registrations = new List<Registration>();
		static readonly List<Pending> pending = new List<Pending>();

		/// <summary>
		/// When a state or clip of this name is played (Animator.Play, a declared transition, SetTrigger of the name,
		/// Animation.Play/PlayQueued), methodName is sent to the animated GameObject delaySeconds later, in scaled time.
		/// A state's name matches as given, as its short name and as its full path (layer.state).
		/// </summary>
		public static void Register(string stateOrClipName, string methodName, float delaySeconds)
		{
			Registration r = new Registration();
			r.name = stateOrClipName;
			r.method = methodName;
			r.delay = delaySeconds;
			registrations.Add(r);
		}

		/// <summary>Forgets every registration and every event not yet sent.</summary>
		public static void Clear()
		{
			registrations.Clear();
			pending.Clear();
		}

		internal static void Raise(GameObject target, string name)
		{
			if (target == null || name == null)
				return;
			foreach (Registration r in registrations)
			{
				if (r.name != name)
					continue;
				Pending p = new Pending();
				p.target = target;
				p.method = r.method;
				p.due = Time.time + r.delay;
				pending.Add(p);
				FrameHooks.Ensure(Tick);
			}
		}

		static void Tick()
		{
			foreach (Pending p in pending.ToArray())
			{
				if (p.target == null)
				{
					pending.Remove(p);
					continue;
				}
				if (Time.time < p.due)
					continue;
				pending.Remove(p);
				if (p.target.activeInHierarchy)
					p.target.SendMessage(p.method, SendMessageOptions.RequireReceiver);
			}
		}
	}
}

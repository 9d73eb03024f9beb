// Stand-in for the legacy Animation component, AnimationState and AnimationClip (Unity engine): keeps the clips' states and their playing flags; state time runs with the clock and a clip that does not loop ends after its length; nothing is animated.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopAll = 4
	}

	/// <summary>A clip: its name, length in seconds and wrap mode (made by the host: UnityEngine.StandIn.AnimationSetup).</summary>
	public sealed class AnimationClip : Object
	{
		internal float m_length;
		internal WrapMode m_wrapMode;

		internal AnimationClip()
		{
		}

	}

	/// <summary>The playing state of one clip of an Animation.</summary>
	public sealed class AnimationState
	{
		internal readonly string m_name;
		internal readonly AnimationClip m_clip;
		internal bool playing;
		internal float timeAtStart;
		internal float startTime;
		internal float m_speed = 1f;
		internal WrapMode m_wrapMode;

		internal AnimationState(string name, AnimationClip clip, WrapMode wrapMode)
		{
			m_name = name;
			m_clip = clip;
			m_wrapMode = wrapMode;
		}

		public string name
		{
			get { return m_name; }
		}

		internal float length
		{
			get { return m_clip == null ? 0f : m_clip.m_length; }
		}

		internal bool Loops
		{
			get { return m_wrapMode == WrapMode.Loop || m_wrapMode == WrapMode.PingPong || m_wrapMode == WrapMode.ClampForever; }
		}

		internal float time
		{
			get { return playing ? timeAtStart + (Time.time - startTime) * m_speed : timeAtStart; }
			set
			{
				timeAtStart = value;
				startTime = Time.time;
			}
		}

		/// <summary>Time over length (a state of a clip without length reads 1 once time has passed).</summary>
		public float normalizedTime
		{
			get
			{
				float t = time;
				return length > 0f ? t / length : t > 0f ? 1f : 0f;
			}
			set { time = value * length; }
		}

		/// <summary>When a clip that does not loop reaches its end (Time.time), or -1 while it plays on.</summary>
		internal float EndTime()
		{
			if (!playing || Loops || m_speed <= 0f)
				return -1f;
			return startTime + (length - timeAtStart) / m_speed;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		internal AnimationClip clip;
		internal WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();
		List<string> queued = new List<string>();

		/// <summary>The state of the named clip; a name that no clip was added under gets a state of a clip without length.</summary>
		public AnimationState this[string name]
		{
			get
			{
				Advance();
				return State(name);
			}
		}

		AnimationState State(string name)
		{
			foreach (AnimationState s in states)
			{
				if (s.m_name == name)
					return s;
			}
			AnimationClip c = clip != null && clip.name == name ? clip : null;
			AnimationState added = new AnimationState(name, c, c != null && c.m_wrapMode != WrapMode.Default ? c.m_wrapMode : wrapMode);
			states.Add(added);
			return added;
		}

		internal void AddClip(AnimationClip c, string name)
		{
			states.RemoveAll(s => s.m_name == name);
			states.Add(new AnimationState(name, c, c.m_wrapMode != WrapMode.Default ? c.m_wrapMode : wrapMode));
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = states.Find(x => x.m_name == name);
			return s != null && s.playing;
		}

		/// <summary>Plays the default clip (none set: nothing, false).</summary>
		public bool Play()
		{
			return Play(PlayMode.StopAll);
		}

		/// <summary>Plays the default clip (none set: nothing, false).</summary>
		public bool Play(PlayMode mode)
		{
			return clip != null && Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopAll);
		}

		/// <summary>Stops the others and plays the clip from its start.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			Advance();
			queued.Clear();
			foreach (AnimationState s in states)
				s.playing = false;
			Start(State(animation), Time.time);
			return true;
		}

		/// <summary>Plays the clip after the ones playing have ended (at once when none plays).</summary>
		public AnimationState PlayQueued(string animation)
		{
			Advance();
			AnimationState s = State(animation);
			if (!states.Exists(x => x.playing))
			{
				Start(s, Time.time);
				return s;
			}
			queued.Add(animation);
			Ticking.Add(this);
			return s;
		}

		void Start(AnimationState s, float at)
		{
			s.playing = true;
			s.timeAtStart = 0f;
			s.startTime = at;
			AnimationEvents.Raise(gameObject, s.m_name);
		}

		/// <summary>Ends the clips that reached their end and starts the queued ones at the moment the last ended.</summary>
		internal void Advance()
		{
			while (true)
			{
				float lastEnd = -1f;
				bool anyPlaying = false;
				foreach (AnimationState s in states)
				{
					float end = s.EndTime();
					if (end >= 0f && end <= Time.time)
					{
						s.playing = false;
						if (s.m_wrapMode == WrapMode.Once || s.m_wrapMode == WrapMode.Default)
							s.timeAtStart = 0f;
						else
							s.timeAtStart = s.length;
						lastEnd = Mathf.Max(lastEnd, end);
					}
					anyPlaying |= s.playing;
				}
				if (anyPlaying || queued.Count == 0)
					return;
				string name = queued[0];
				queued.RemoveAt(0);
				Start(State(name), lastEnd >= 0f ? lastEnd : Time.time);
			}
		}

		public IEnumerator GetEnumerator()
		{
			Advance();
			return states.ToArray().GetEnumerator();
		}

		/// <summary>Animations with clips queued, advanced each frame so that queued clips start (and raise their events) on time.</summary>
		static class Ticking
		{
			static readonly List<Animation> list = new List<Animation>();

			internal static void Add(Animation a)
			{
				if (!list.Contains(a))
					list.Add(a);
				FrameHooks.Ensure(Tick);
			}

			static void Tick()
			{
				foreach (Animation a in list.ToArray())
				{
					if (a == null || a.queued.Count == 0)
					{
						list.Remove(a);
						continue;
					}
					a.Advance();
				}
			}
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's side of legacy animation clips: what the Animation component holds in Unity.</summary>
	public static class AnimationSetup
	{
		public static AnimationClip Clip(string name, float length, WrapMode wrapMode = WrapMode.Default)
		{
			AnimationClip c = new AnimationClip();
			c.name = name;
			c.m_length = length;
			c.m_wrapMode = wrapMode;
			return c;
		}

		/// <summary>Adds a clip to the component under its name (its state starts stopped); the default clip is what Play without a name plays.</summary>
		public static void AddClip(Animation animation, AnimationClip clip, bool isDefault = false)
		{
			animation.AddClip(clip, clip.name);
			if (isDefault)
				animation.clip = clip;
		}
	}
}

// Stand-in for UnityEngine.Animator and its controller types (Unity engine): keeps parameters and the current state; Play and the transitions that the host declared on the controller change the state; state time runs with the clock; nothing is animated.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0
	}

	public class AnimatorControllerParameter
	{
		internal string m_name = "";
		internal AnimatorControllerParameterType m_type;
		internal float m_defaultFloat;
		internal int m_defaultInt;
		internal bool m_defaultBool;

		public int nameHash
		{
			get { return Animator.StringToHash(m_name); }
		}

		public AnimatorControllerParameterType type
		{
			get { return m_type; }
		}

		public float defaultFloat
		{
			get { return m_defaultFloat; }
		}

		public int defaultInt
		{
			get { return m_defaultInt; }
		}

		public bool defaultBool
		{
			get { return m_defaultBool; }
		}
	}

	/// <summary>A state of a layer as the Animator reports it.</summary>
	public struct AnimatorStateInfo
	{
		internal int m_fullPathHash;
		internal int m_shortNameHash;
		internal int m_tagHash;
		internal float m_normalizedTime;
		internal float m_length;

		/// <summary>True when the name is the state's name or its full path (layer.state).</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_fullPathHash || hash == m_shortNameHash;
		}

		/// <summary>Unity 4's name for the full path hash.</summary>
		public int nameHash
		{
			get { return m_fullPathHash; }
		}

		public int tagHash
		{
			get { return m_tagHash; }
		}

		public float normalizedTime
		{
			get { return m_normalizedTime; }
		}

		public float length
		{
			get { return m_length; }
		}
	}

	/// <summary>An animator controller: here the parameters, states and transitions that the host declared (UnityEngine.StandIn.AnimatorSetup).</summary>
	public class RuntimeAnimatorController : Object
	{
		internal string layerName = "Base Layer";
		internal List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
		internal List<AnimatorSetup.State> states = new List<AnimatorSetup.State>();
		internal List<AnimatorSetup.Transition> transitions = new List<AnimatorSetup.Transition>();
		internal AnimatorSetup.State defaultState;

		internal RuntimeAnimatorController()
		{
		}

		/// <summary>The controller whose definitions apply (an override controller's base).</summary>
		internal virtual RuntimeAnimatorController Definitions
		{
			get { return this; }
		}
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		internal RuntimeAnimatorController baseController;

		internal AnimatorOverrideController()
		{
		}

		internal override RuntimeAnimatorController Definitions
		{
			get { return baseController != null ? baseController.Definitions : this; }
		}
	}

	public class Animator : Behaviour
	{
		float m_speed = 1f;
		public bool applyRootMotion;
		public AnimatorUpdateMode updateMode;
		public AnimatorCullingMode cullingMode;
		RuntimeAnimatorController controller;
		List<ParameterValue> values = new List<ParameterValue>();
		// States are kept by name, so that a copy made by Instantiate finds the same states.
		string currentName;
		float currentStart;
		float currentTimeAtStart;
		string nextName;
		float transitionStart;
		float transitionDuration;
		bool started;

		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

		/// <summary>The CRC-32 of the name's UTF-8 bytes; the name is remembered so that a hash can be read back.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			lock (hashNames)
				hashNames[hash] = name;
			return hash;
		}

		internal static string NameOf(int hash)
		{
			string name;
			lock (hashNames)
				return hashNames.TryGetValue(hash, out name) ? name : "#" + hash;
		}

		/// <summary>The playback speed; a change applies from now on.</summary>
		public float speed
		{
			get { return m_speed; }
			set
			{
				if (currentName != null)
				{
					currentTimeAtStart = StateTime();
					currentStart = Now;
				}
				m_speed = value;
			}
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set
			{
				controller = value;
				values.Clear();
				currentName = null;
				nextName = null;
				started = false;
				AnimatorSetup.Track(this);
			}
		}

		RuntimeAnimatorController Definitions
		{
			get { return controller == null ? null : controller.Definitions; }
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
				RuntimeAnimatorController defs = Definitions;
				if (defs != null)
					list.AddRange(defs.parameters);
				foreach (ParameterValue v in values)
				{
					if (!list.Exists(p => p.m_name == v.name))
					{
						AnimatorControllerParameter p = new AnimatorControllerParameter();
						p.m_name = v.name;
						p.m_type = v.type;
						list.Add(p);
					}
				}
				return list.ToArray();
			}
		}

		// ---- parameters ----

		ParameterValue Value(string name, AnimatorControllerParameterType type, bool create)
		{
			foreach (ParameterValue v in values)
			{
				if (v.name == name)
					return v;
			}
			RuntimeAnimatorController defs = Definitions;
			AnimatorControllerParameter declared = defs == null ? null : defs.parameters.Find(p => p.m_name == name);
			if (declared == null && !create)
				return null;
			ParameterValue added = new ParameterValue();
			added.name = name;
			added.type = declared != null ? declared.m_type : type;
			if (declared != null)
			{
				added.number = declared.m_type == AnimatorControllerParameterType.Int ? declared.m_defaultInt : declared.m_defaultFloat;
				added.flag = declared.m_defaultBool;
			}
			values.Add(added);
			return added;
		}

		void Set(string name, AnimatorControllerParameterType type, float number, bool flag)
		{
			// Setting a parameter the controller does not declare adds it here with the type of
			// the setter, and it then also shows in parameters; Unity instead warns that the
			// parameter does not exist and changes nothing.
			ParameterValue v = Value(name, type, true);
			v.number = number;
			v.flag = flag;
			if (type == AnimatorControllerParameterType.Trigger && flag)
			{
				List<string> raised = new List<string>();
				Evaluate(raised);
				if (!raised.Contains(name))
					AnimationEvents.Raise(gameObject, name);
			}
			else
			{
				Evaluate(null);
			}
		}

		public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, 0f, value); }
		public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
		void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value, false); }
		public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
		void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value, false); }
		public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
		public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 0f, true); }
		public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

		void ResetTrigger(string name)
		{
			ParameterValue v = Value(name, AnimatorControllerParameterType.Trigger, false);
			if (v != null)
				v.flag = false;
		}

		public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }

		public bool GetBool(string name)
		{
			ParameterValue v = Value(name, AnimatorControllerParameterType.Bool, false);
			return v != null && v.flag;
		}

		public bool GetBool(int id) { return GetBool(NameOf(id)); }

		float GetFloat(string name)
		{
			ParameterValue v = Value(name, AnimatorControllerParameterType.Float, false);
			return v == null ? 0f : v.number;
		}

		public float GetFloat(int id) { return GetFloat(NameOf(id)); }

		// ---- states ----

		float Now
		{
			get { return Time.time; }
		}

		/// <summary>Seconds of state time since the state began, at the animator's speed.</summary>
		float StateTime()
		{
			return currentTimeAtStart + (Now - currentStart) * m_speed;
		}

		void EnsureStarted()
		{
			if (started)
				return;
			started = true;
			RuntimeAnimatorController defs = Definitions;
			if (defs != null && defs.defaultState != null)
				Enter(defs.defaultState, 0f, null);
		}

		AnimatorSetup.State current
		{
			get { return currentName == null ? null : Lookup(currentName); }
		}

		AnimatorSetup.State next
		{
			get { return nextName == null ? null : Lookup(nextName); }
		}

		AnimatorSetup.State Lookup(string name)
		{
			RuntimeAnimatorController defs = Definitions;
			string layer = defs != null ? defs.layerName : "Base Layer";
			if (defs != null)
			{
				foreach (AnimatorSetup.State s in defs.states)
				{
					if (s.name == name || layer + "." + s.name == name || s.ShortName == name)
						return s;
				}
			}
			string path = name;
			if (path.StartsWith(layer + "."))
				path = path.Substring(layer.Length + 1);
			// A name that matches no declared state still yields a state of zero length and no
			// tag, so Play enters it; Unity instead warns that the state could not be found and
			// keeps the current state.
			return new AnimatorSetup.State(path, 0f, false, null);
		}

		void Enter(AnimatorSetup.State state, float normalizedTime, List<string> raised)
		{
			currentName = state.name;
			nextName = null;
			currentStart = Now;
			currentTimeAtStart = normalizedTime * state.length;
			AnimatorSetup.Track(this);
			RaiseEntered(state, raised);
		}

		void RaiseEntered(AnimatorSetup.State state, List<string> raised)
		{
			string[] names = { state.name, state.ShortName, LayerName + "." + state.name };
			List<string> done = raised ?? new List<string>();
			foreach (string n in names)
			{
				if (done.Contains(n))
					continue;
				done.Add(n);
				AnimationEvents.Raise(gameObject, n);
			}
		}

		string LayerName
		{
			get { return Definitions != null ? Definitions.layerName : "Base Layer"; }
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			// The layer argument is not used, since this stub has a single layer; Unity plays the
			// state on the layer given, or on the layer holding it when -1.
			EnsureStarted();
			AnimatorSetup.State s = Lookup(stateName);
			if (float.IsNegativeInfinity(normalizedTime))
				normalizedTime = currentName == s.name ? StateTime() / Math.Max(s.length, 1e-6f) : 0f;
			Enter(s, normalizedTime, null);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(NameOf(stateNameHash), layer, normalizedTime);
		}

		void StartTransition(AnimatorSetup.State target, float duration, List<string> raised)
		{
			if (currentName == null || duration <= 0f)
			{
				Enter(target, 0f, raised);
				return;
			}
			nextName = target.name;
			transitionStart = Now;
			transitionDuration = duration;
			AnimatorSetup.Track(this);
			RaiseEntered(target, raised);
		}

		/// <summary>Ends a finished cross-fade and takes the declared transitions whose conditions hold.</summary>
		internal void Evaluate(List<string> raised)
		{
			EnsureStarted();
			if (nextName != null && (Now - transitionStart) * Math.Max(speed, 0f) >= transitionDuration)
			{
				currentName = nextName;
				nextName = null;
				currentStart = transitionStart;
				currentTimeAtStart = 0f;
			}
			RuntimeAnimatorController defs = Definitions;
			if (defs == null || nextName != null)
				return;
			for (int guard = 0; guard < 8; guard++)
			{
				AnimatorSetup.Transition taken = null;
				foreach (AnimatorSetup.Transition t in defs.transitions)
				{
					if (t.from != null && t.from.name != currentName)
						continue;
					if (t.from == null && t.to.name == currentName)
						continue;
					if (t.exitTime >= 0f && (currentName == null || StateTime() < t.exitTime * current.length))
						continue;
					if (!Holds(t))
						continue;
					taken = t;
					break;
				}
				if (taken == null)
					return;
				foreach (AnimatorSetup.Condition c in taken.conditions)
				{
					ParameterValue v = Value(c.parameter, AnimatorControllerParameterType.Trigger, false);
					if (v != null && v.type == AnimatorControllerParameterType.Trigger)
						v.flag = false;
				}
				StartTransition(taken.to, taken.duration, raised);
				if (nextName != null)
					return;
			}
		}

		bool Holds(AnimatorSetup.Transition t)
		{
			foreach (AnimatorSetup.Condition c in t.conditions)
			{
				ParameterValue v = Value(c.parameter, AnimatorControllerParameterType.Bool, false);
				float number = v == null ? 0f : v.number;
				bool flag = v != null && v.flag;
				switch (c.mode)
				{
					case '+': if (!flag) return false; break;
					case '!': if (flag) return false; break;
					case '>': if (!(number > c.threshold)) return false; break;
					case '<': if (!(number < c.threshold)) return false; break;
					case '=': if (number != c.threshold) return false; break;
					case '#': if (number == c.threshold) return false; break;
				}
			}
			return true;
		}

		AnimatorStateInfo Info(AnimatorSetup.State s, float stateTime)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			if (s == null)
				return info;
			info.m_fullPathHash = StringToHash(LayerName + "." + s.name);
			info.m_shortNameHash = StringToHash(s.ShortName);
			info.m_tagHash = StringToHash(s.tag ?? "");
			info.m_length = s.length;
			info.m_normalizedTime = s.length > 0f ? stateTime / s.length : stateTime > 0f ? 1f : 0f;
			return info;
		}

		/// <summary>Takes the pending transitions now; time here follows the game clock, so deltaTime adds nothing.</summary>
		public void Update(float deltaTime)
		{
			// deltaTime is ignored here, unlike Unity, where Update(deltaTime) steps the animator
			// by that many seconds; state time and cross-fades move only with Time.time.
			Evaluate(null);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// layerIndex is ignored and every index reads the one layer, whereas Unity answers for
			// the layer asked.
			Evaluate(null);
			return Info(current, currentName == null ? 0f : StateTime());
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Evaluate(null);
			return Info(next, nextName == null ? 0f : (Now - transitionStart) * speed);
		}

		public bool IsInTransition(int layerIndex)
		{
			Evaluate(null);
			return nextName != null;
		}

		/// <summary>Whether the animator still has a transition or a timed exit pending (for the frame tick).</summary>
		internal bool Pending
		{
			get
			{
				if (nextName != null)
					return true;
				RuntimeAnimatorController defs = Definitions;
				return defs != null && defs.transitions.Count > 0;
			}
		}

		class ParameterValue
		{
			public string name;
			public AnimatorControllerParameterType type;
			public float number;
			public bool flag;
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>
	/// The host's side of animator controllers: what a controller asset holds in Unity (parameters with defaults,
	/// states with their clip length, transitions with conditions).
	/// </summary>
	public static class AnimatorSetup
	{
		public class State
		{
			public readonly string name;
			public readonly float length;
			public readonly bool loop;
			public readonly string tag;

			public State(string name, float length, bool loop, string tag)
			{
				this.name = name;
				this.length = length;
				this.loop = loop;
				this.tag = tag;
			}

			/// <summary>The state's name without its sub-state-machine path.</summary>
			public string ShortName
			{
				get { return name.Substring(name.LastIndexOf('.') + 1); }
			}
		}

		public class Condition
		{
			public string parameter;
			public char mode;
			public float threshold;
		}

		public class Transition
		{
			public State from;
			public State to;
			public float duration;
			public float exitTime;
			public List<Condition> conditions = new List<Condition>();
		}

		static readonly List<WeakReference> tracked = new List<WeakReference>();

		public static RuntimeAnimatorController Controller(string name)
		{
			RuntimeAnimatorController c = new RuntimeAnimatorController();
			c.name = name;
			return c;
		}

		/// <summary>Declares a state (a sub-state-machine state as "Machine.state"); the first declared, or the one marked, is the default.</summary>
		public static void AddState(RuntimeAnimatorController c, string name, float length, bool loop = false, bool isDefault = false, string tag = null)
		{
			State s = new State(name, length, loop, tag);
			c.states.Add(s);
			if (isDefault || c.defaultState == null)
				c.defaultState = s;
			Animator.StringToHash(name);
			Animator.StringToHash(s.ShortName);
			Animator.StringToHash(c.layerName + "." + name);
		}

		/// <summary>
		/// Declares a transition from a state (null: from any state) to a state, taken when every condition holds:
		/// "p" (bool true or trigger set; a trigger is used up), "!p", "p&gt;x", "p&lt;x", "p==x", "p!=x". With exitTime &gt;= 0 it
		/// waits until the source state reaches that normalized time. The duration is in seconds.
		/// </summary>
		public static void AddTransition(RuntimeAnimatorController c, string from, string to, float duration, float exitTime, params string[] conditions)
		{
			Transition t = new Transition();
			t.from = from == null ? null : Find(c, from);
			t.to = Find(c, to);
			t.duration = duration;
			t.exitTime = exitTime;
			foreach (string text in conditions)
				t.conditions.Add(Parse(text));
			c.transitions.Add(t);
		}

		static State Find(RuntimeAnimatorController c, string name)
		{
			State s = c.states.Find(x => x.name == name);
			if (s == null)
				throw new ArgumentException("no state " + name + " in " + c.name);
			return s;
		}

		static Condition Parse(string text)
		{
			Condition c = new Condition();
			string[] ops = { "==", "!=", ">", "<" };
			char[] modes = { '=', '#', '>', '<' };
			for (int i = 0; i < ops.Length; i++)
			{
				int at = text.IndexOf(ops[i], StringComparison.Ordinal);
				if (at > 0)
				{
					c.parameter = text.Substring(0, at).Trim();
					c.mode = modes[i];
					c.threshold = float.Parse(text.Substring(at + ops[i].Length).Trim(), System.Globalization.CultureInfo.InvariantCulture);
					return c;
				}
			}
			if (text.StartsWith("!"))
			{
				c.parameter = text.Substring(1).Trim();
				c.mode = '!';
			}
			else
			{
				c.parameter = text.Trim();
				c.mode = '+';
			}
			return c;
		}

		/// <summary>Keeps the animator in the per-frame check, so that cross-fades end and timed exits are taken as time passes.</summary>
		internal static void Track(Animator a)
		{
			lock (tracked)
			{
				if (!tracked.Exists(w => w.Target == a))
					tracked.Add(new WeakReference(a));
			}
			FrameHooks.Ensure(Tick);
		}

		static void Tick()
		{
			WeakReference[] list;
			lock (tracked)
				list = tracked.ToArray();
			foreach (WeakReference w in list)
			{
				Animator a = w.Target as Animator;
				if (ReferenceEquals(a, null) || a.destroyed)
				{
					lock (tracked)
						tracked.Remove(w);
					continue;
				}
				if (a.isActiveAndEnabled && a.Pending)
					a.Evaluate(null);
			}
		}
	}
}

// Stand-in for TouchScript.TouchManager (TouchScript 7): each frame turns the engine's touches into touches that begin, move and end, finds what each begins on by a raycast from the cameras, and hands them to the gestures of that object and its parents.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Hit;
using UnityEngine;

namespace TouchScript
{
	/// <summary>One finger on the screen, from its begin to its end.</summary>
	public interface ITouch
	{
		int Id { get; }
		Vector2 Position { get; }
		Vector2 PreviousPosition { get; }
	}

	public class TouchManager
	{
		sealed class TouchPoint : ITouch
		{
			public int Id { get; set; }
			public Vector2 Position { get; set; }
			public Vector2 PreviousPosition { get; set; }
			public readonly List<Gesture> gestures = new List<Gesture>();
		}

		static TouchManager instance;
		readonly Dictionary<int, TouchPoint> touches = new Dictionary<int, TouchPoint>();
		int nextId;

		public static TouchManager Instance
		{
			get
			{
				if (instance == null)
					instance = new TouchManager();
				return instance;
			}
		}

		/// <summary>Screen dots in one centimetre, from Screen.dpi.</summary>
		public float DotsPerCentimeter
		{
			get { return (Screen.dpi > 0f ? Screen.dpi : 160f) / 2.54f; }
		}

		/// <summary>What a touch at this screen point would begin on: the nearest collider under it seen by the cameras,
		/// the topmost camera first; false when there is none.</summary>
		public bool GetHitTarget(Vector2 position, out ITouchHit hit)
		{
			Camera cam;
			return Raycast(position, out hit, out cam);
		}

		// ---- frame ----

		/// <summary>Makes sure, at the start of each frame (Engine.beforeFrame), that the hidden "~TouchManager" object
		/// whose Update reads the input exists; called whenever a gesture is made, so a host that assigned beforeFrame
		/// anew or reset the engine does not lose it.</summary>
		internal static void Hook()
		{
			Action current = UnityEngine.StandIn.Engine.beforeFrame;
			if (current != null)
			{
				foreach (Delegate d in current.GetInvocationList())
				{
					if (d.Equals(ensureDriver))
						return;
				}
			}
			UnityEngine.StandIn.Engine.beforeFrame += ensureDriver;
		}

		static readonly Action ensureDriver = EnsureDriver;
		static Driver driver;

		static void EnsureDriver()
		{
			if (driver != null)
				return;
			GameObject go = new GameObject("~TouchManager");
			UnityEngine.Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<Driver>();
		}

		/// <summary>Reads the input in the Update phase, after the host's input of the frame was applied.</summary>
		sealed class Driver : MonoBehaviour
		{
			void Update()
			{
				Instance.ReadInput();
			}

			void OnDestroy()
			{
				if (driver == this)
				{
					driver = null;
					if (instance != null)
						instance.touches.Clear();
				}
			}
		}

		/// <summary>This frame's touches: all positions are taken first, then each gesture hears of its moved touches
		/// and of its ended ones once, then the new touches begin.</summary>
		void ReadInput()
		{
			HashSet<int> seen = new HashSet<int>();
			List<TouchPoint> moved = new List<TouchPoint>();
			List<TouchPoint> ended = new List<TouchPoint>();
			List<TouchPoint> cancelled = new List<TouchPoint>();
			List<Touch> began = new List<Touch>();
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				Touch t = Input.GetTouch(i);
				seen.Add(t.fingerId);
				TouchPoint tp;
				touches.TryGetValue(t.fingerId, out tp);
				if (t.phase == TouchPhase.Began || tp == null)
				{
					if (tp != null)
						ended.Add(tp);
					began.Add(t);
					continue;
				}
				tp.PreviousPosition = tp.Position;
				tp.Position = t.position;
				if (tp.PreviousPosition != tp.Position)
					moved.Add(tp);
				if (t.phase == TouchPhase.Ended)
					ended.Add(tp);
				else if (t.phase == TouchPhase.Canceled)
					cancelled.Add(tp);
			}
			foreach (TouchPoint tp in touches.Values)
			{
				if (!seen.Contains(tp.Id))
					cancelled.Add(tp);
			}
			Moved(moved);
			End(ended, false);
			End(cancelled, true);
			foreach (Touch t in began)
			{
				TouchPoint tp = Begin(t.fingerId, t.position);
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					End(new List<TouchPoint> { tp }, t.phase == TouchPhase.Canceled);
			}
			DropInactive();
		}

		/// <summary>The touches of the list grouped by the gestures that have them, gestures in the order first met.</summary>
		static List<KeyValuePair<Gesture, List<ITouch>>> ByGesture(List<TouchPoint> list)
		{
			List<KeyValuePair<Gesture, List<ITouch>>> groups = new List<KeyValuePair<Gesture, List<ITouch>>>();
			foreach (TouchPoint tp in list)
			{
				foreach (Gesture g in tp.gestures)
				{
					List<ITouch> mine = null;
					foreach (KeyValuePair<Gesture, List<ITouch>> pair in groups)
					{
						if (ReferenceEquals(pair.Key, g))
							mine = pair.Value;
					}
					if (mine == null)
					{
						mine = new List<ITouch>();
						groups.Add(new KeyValuePair<Gesture, List<ITouch>>(g, mine));
					}
					mine.Add(tp);
				}
			}
			return groups;
		}

		/// <summary>Gestures that were disabled or deactivated lose their touches as cancelled.</summary>
		void DropInactive()
		{
			foreach (TouchPoint tp in touches.Values)
			{
				foreach (Gesture g in tp.gestures.ToArray())
				{
					if (g != null && g.Receives)
						continue;
					tp.gestures.Remove(g);
					if (g != null)
						Call(() => g.Ended(new ITouch[] { tp }, true));
				}
			}
		}

		static void Call(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		TouchPoint Begin(int id, Vector2 position)
		{
			ITouchHit hit;
			Camera cam;
			Transform target = null;
			if (Raycast(position, out hit, out cam))
			{
				target = hit.Transform;
			}
			else
			{
				cam = Camera.main;
				if (cam != null)
					target = cam.transform;
			}
			return Begin(id, position, target, cam);
		}

		TouchPoint Begin(int id, Vector2 position, Transform target, Camera cam)
		{
			TouchPoint tp = new TouchPoint();
			tp.Id = id;
			tp.Position = position;
			tp.PreviousPosition = position;
			touches[id] = tp;
			for (Transform t = target; t != null; t = t.parent)
			{
				foreach (Gesture g in t.GetComponents<Gesture>())
				{
					if (g.Receives)
						tp.gestures.Add(g);
				}
			}
			foreach (Gesture g in tp.gestures.ToArray())
			{
				g.touchCamera = cam;
				Call(() => g.Began(new ITouch[] { tp }));
			}
			return tp;
		}

		void Moved(List<TouchPoint> list)
		{
			foreach (KeyValuePair<Gesture, List<ITouch>> pair in ByGesture(list))
			{
				Gesture g = pair.Key;
				if (g != null && g.Receives)
					Call(() => g.Moved(pair.Value));
			}
		}

		void End(List<TouchPoint> list, bool cancelled)
		{
			if (list.Count == 0)
				return;
			foreach (TouchPoint tp in list)
				touches.Remove(tp.Id);
			foreach (KeyValuePair<Gesture, List<ITouch>> pair in ByGesture(list))
			{
				Gesture g = pair.Key;
				if (g != null)
					Call(() => g.Ended(pair.Value, cancelled));
			}
			foreach (TouchPoint tp in list)
				tp.gestures.Clear();
		}

		// ---- hits and projection ----

		static Camera[] CamerasTopFirst()
		{
			List<Camera> cams = new List<Camera>();
			foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
			{
				if (c.enabled)
					cams.Add(c);
			}
			cams.Sort((a, b) => b.depth.CompareTo(a.depth));
			return cams.ToArray();
		}

		static bool Raycast(Vector2 position, out ITouchHit hit, out Camera camera)
		{
			foreach (Camera cam in CamerasTopFirst())
			{
				RaycastHit rh;
				if (Physics.Raycast(cam.ScreenPointToRay(position), out rh, cam.farClipPlane, -1))
				{
					hit = new TouchHit(rh.transform);
					camera = cam;
					return true;
				}
			}
			hit = null;
			camera = null;
			return false;
		}

		internal static Camera CameraOf(Gesture gesture)
		{
			return gesture.touchCamera != null ? gesture.touchCamera : Camera.main;
		}

		/// <summary>How far a point under the finger moves in the world when the finger goes from one screen point to
		/// another, on the plane through the point that faces the camera.</summary>
		internal static Vector3 ProjectDelta(Camera cam, Vector3 through, Vector2 from, Vector2 to)
		{
			if (cam == null)
				return new Vector3(to.x - from.x, to.y - from.y, 0f);
			Plane plane = new Plane(-cam.transform.forward, through);
			Ray a = cam.ScreenPointToRay(from);
			Ray b = cam.ScreenPointToRay(to);
			float da;
			float db;
			if (!plane.Raycast(a, out da) || !plane.Raycast(b, out db))
				return Vector3.zero;
			return b.GetPoint(db) - a.GetPoint(da);
		}

		// ---- host ----

		/// <summary>A touch that begins and ends on the object at once, at its place on the screen; when the object's own
		/// collider is disabled, the touch begins on whatever the rays there find instead.</summary>
		internal void TapOn(GameObject go, Vector2? position)
		{
			// The camera that shows the object: the topmost one whose ray through the object's place hits it.
			Camera cam = null;
			foreach (Camera c in CamerasTopFirst())
			{
				RaycastHit rh;
				Vector3 p = c.WorldToScreenPoint(go.transform.position);
				if (p.z > 0f && Physics.Raycast(c.ScreenPointToRay(p), out rh, c.farClipPlane, -1) && rh.transform.IsChildOf(go.transform))
				{
					cam = c;
					break;
				}
			}
			Collider own = go.GetComponent<Collider>();
			bool reached = cam != null || own == null || own.enabled;
			if (cam == null)
				cam = Camera.main;
			Vector2 pos = position ?? (cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero);
			int id = 1000000 + nextId++;
			TouchPoint tp = reached ? Begin(id, pos, go.transform, cam) : Begin(id, pos);
			End(new List<TouchPoint> { tp }, false);
		}
	}
}

namespace TouchScript.Hit
{
	/// <summary>What a touch hit.</summary>
	public interface ITouchHit
	{
		Transform Transform { get; }
	}

	sealed class TouchHit : ITouchHit
	{
		readonly Transform transform;

		internal TouchHit(Transform transform)
		{
			this.transform = transform;
		}

		public Transform Transform
		{
			get { return transform; }
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host-facing side of the TouchScript stand-in: gestures fired on a named object directly.</summary>
	public static class Gestures
	{
		/// <summary>Taps the object as a finger would at its place on the screen: its press, release and tap gestures
		/// (and those of its parents) fire. False when the object has no active gesture on it or above it.</summary>
		public static bool Tap(GameObject go)
		{
			return Tap(go, null);
		}

		public static bool Tap(GameObject go, Vector2? screenPosition)
		{
			if (go == null || !go.activeInHierarchy)
				return false;
			bool any = false;
			for (Transform t = go.transform; t != null && !any; t = t.parent)
			{
				foreach (TouchScript.Gestures.Gesture g in t.GetComponents<TouchScript.Gestures.Gesture>())
				{
					if (g.Receives)
						any = true;
				}
			}
			if (!any)
				return false;
			TouchScript.TouchManager.Instance.TapOn(go, screenPosition);
			return true;
		}
	}
}

// Stand-in for UnityEngine.Input, Touch, KeyCode and TouchScreenKeyboard (Unity engine): the input of each frame comes from what the host queued (UnityEngine.StandIn.InputFeed, KeyboardFeed), applied at the frame's start; touches also drive mouse button 0, as Unity does on a phone.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		Escape = 27,
		Comma = 44,
		Period = 46,
		Slash = 47,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319
	}

	public struct Touch
	{
		internal int m_fingerId;
		internal Vector2 m_position;
		internal Vector2 m_deltaPosition;
		internal TouchPhase m_phase;

		public int fingerId
		{
			get { return m_fingerId; }
		}

		public Vector2 position
		{
			get { return m_position; }
		}

		public Vector2 deltaPosition
		{
			get { return m_deltaPosition; }
		}

		public TouchPhase phase
		{
			get { return m_phase; }
		}
	}

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseHeld;
		internal static bool mouseDown;
		internal static Vector2 mouseDelta;

		public static int touchCount
		{
			get { return current.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])current.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= current.Length)
				throw new System.IndexOutOfRangeException("Index out of bounds.");
			return current[index];
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		/// <summary>"Mouse X"/"Mouse Y": the pointer's movement this frame times 0.1; "Horizontal"/"Vertical": -1, 0 or 1 from the arrow keys held.</summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Mouse X":
					return mouseDelta.x * 0.1f;
				case "Mouse Y":
					return mouseDelta.y * 0.1f;
				case "Horizontal":
					return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical":
					return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
				default:
					throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
			}
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}

	/// <summary>The on-screen keyboard: the host types into the one that is open (UnityEngine.StandIn.KeyboardFeed).</summary>
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard open;
		internal string m_text;
		bool m_done;

		TouchScreenKeyboard(string text)
		{
			m_text = text ?? "";
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			open = new TouchScreenKeyboard(text);
			Debug.Log("[engine] TouchScreenKeyboard open: " + textPlaceholder);
			return open;
		}

		public string text
		{
			get { return m_text; }
		}

		public bool done
		{
			get { return m_done; }
		}

		internal void Close()
		{
			m_done = true;
			if (open == this)
				open = null;
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>
	/// The host's input: touches (also mouse button 0) and keys, queued now and applied frame by frame at the start
	/// of each frame. Touch gestures run one after another in the order queued.
	/// </summary>
	public static class InputFeed
	{
		class Gesture
		{
			public Vector2[][] fingers;
			public int step;
		}

		static readonly Queue<Gesture> gestures = new Queue<Gesture>();
		static readonly List<KeyCode> keysQueued = new List<KeyCode>();

		/// <summary>A touch down at the screen point (pixels, origin bottom left) in one frame and up in the next.</summary>
		public static void Tap(Vector2 screenPoint)
		{
			Press(screenPoint, 1);
		}

		/// <summary>A touch held still at the point for the number of frames after the one it began in, then lifted.</summary>
		public static void Press(Vector2 screenPoint, int holdFrames)
		{
			Vector2[] points = new Vector2[Mathf.Max(holdFrames, 1) + 1];
			for (int i = 0; i < points.Length; i++)
				points[i] = screenPoint;
			Queue(points);
		}

		/// <summary>A touch that begins at one point, moves in a straight line over the number of frames, and ends at the other.</summary>
		public static void Swipe(Vector2 from, Vector2 to, int frames)
		{
			frames = Mathf.Max(frames, 1);
			Vector2[] points = new Vector2[frames + 1];
			for (int i = 0; i <= frames; i++)
				points[i] = Vector2.Lerp(from, to, (float)i / frames);
			Queue(points);
		}

		/// <summary>Two fingers about the centre, moving from one distance apart to the other over the number of frames.</summary>
		public static void Pinch(Vector2 centre, float fromDistance, float toDistance, int frames)
		{
			frames = Mathf.Max(frames, 1);
			Vector2[][] fingers = { new Vector2[frames + 1], new Vector2[frames + 1] };
			for (int i = 0; i <= frames; i++)
			{
				float half = Mathf.Lerp(fromDistance, toDistance, (float)i / frames) / 2f;
				fingers[0][i] = centre - new Vector2(half, 0f);
				fingers[1][i] = centre + new Vector2(half, 0f);
			}
			Queue(fingers);
		}

		/// <summary>A key pressed in the next frame and released in the one after (the back key is KeyCode.Escape).</summary>
		public static void Key(KeyCode key)
		{
			keysQueued.Add(key);
			FrameHooks.Ensure(Apply);
		}

		public static void Clear()
		{
			gestures.Clear();
			keysQueued.Clear();
			Input.current = new Touch[0];
			Input.keysHeld.Clear();
			Input.keysDown.Clear();
			Input.mouseHeld = Input.mouseDown = false;
			Input.mouseDelta = Vector2.zero;
		}

		static void Queue(params Vector2[][] fingers)
		{
			Gesture g = new Gesture();
			g.fingers = fingers;
			gestures.Enqueue(g);
			FrameHooks.Ensure(Apply);
		}

		/// <summary>Sets this frame's input (run by Engine.beforeFrame).</summary>
		static void Apply()
		{
			Input.keysDown.Clear();
			Input.keysHeld.Clear();
			foreach (KeyCode k in keysQueued)
			{
				Input.keysDown.Add(k);
				Input.keysHeld.Add(k);
			}
			keysQueued.Clear();

			Input.mouseDown = false;
			Input.mouseDelta = Vector2.zero;
			if (gestures.Count == 0)
			{
				Input.current = new Touch[0];
				Input.mouseHeld = false;
				return;
			}
			Gesture g = gestures.Peek();
			int i = g.step;
			Touch[] touches = new Touch[g.fingers.Length];
			for (int f = 0; f < touches.Length; f++)
			{
				Vector2[] points = g.fingers[f];
				Touch t = new Touch();
				t.m_fingerId = f;
				t.m_position = points[i];
				t.m_deltaPosition = i == 0 ? Vector2.zero : points[i] - points[i - 1];
				if (i == 0)
					t.m_phase = TouchPhase.Began;
				else if (i == points.Length - 1)
					t.m_phase = TouchPhase.Ended;
				else
					t.m_phase = t.m_deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				touches[f] = t;
			}
			Input.current = touches;
			Input.mouseDelta = touches[0].m_deltaPosition;
			Input.mouseDown = touches[0].m_phase == TouchPhase.Began;
			Input.mouseHeld = touches[0].m_phase != TouchPhase.Ended;
			g.step++;
			if (g.step >= g.fingers[0].Length)
				gestures.Dequeue();
		}
	}

	/// <summary>The host's hands on the on-screen keyboard.</summary>
	public static class KeyboardFeed
	{
		/// <summary>Types the text into the open keyboard and, when done, closes it as confirmed. False when none is open.</summary>
		public static bool Type(string text, bool done = true)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.open;
			if (k == null)
				return false;
			k.m_text = text ?? "";
			if (done)
				k.Close();
			return true;
		}
	}
}

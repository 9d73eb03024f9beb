// Stand-in for TouchScript's simple gestures (TouchScript 7: TapGesture, PressGesture, ReleaseGesture, SimplePanGesture, SimpleScaleGesture): recognized from the touches that TouchManager hands them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
	/// <summary>A touch that begins and ends on the object within a second, without moving farther than half a centimetre.</summary>
	public class TapGesture : Gesture
	{
		/// <summary>
		/// The limits are fixed here and a single tap is recognized, while TouchScript's TapGesture
		/// lets its time limit, distance limit and number of taps be set.
		/// </summary>
		const float TimeLimit = 1f;
		const float DistanceLimit = 0.5f;

		public event EventHandler<EventArgs> Tapped;

		float startTime;
		Vector2 start;
		bool tooFar;

		protected override void touchesBegan(IList<ITouch> touches)
		{
			if (NumTouches == touches.Count)
			{
				startTime = Time.unscaledTime;
				start = ScreenPosition;
				tooFar = false;
			}
		}

		protected override void touchesMoved(IList<ITouch> touches)
		{
			if ((ScreenPosition - start).magnitude > DistanceLimit * TouchManager.Instance.DotsPerCentimeter)
				tooFar = true;
		}

		protected override void touchesEnded(IList<ITouch> touches)
		{
			if (NumTouches > 0 || State != GestureState.Possible)
				return;
			if (tooFar || Time.unscaledTime - startTime > TimeLimit)
			{
				setState(GestureState.Failed);
				return;
			}
			setState(GestureState.Recognized);
		}

		protected override void onRecognized()
		{
			if (Tapped != null)
				Tapped(this, EventArgs.Empty);
		}
	}

	/// <summary>Recognized as soon as the first touch begins on the object.</summary>
	public class PressGesture : Gesture
	{
		public event EventHandler<EventArgs> Pressed;

		protected override void touchesBegan(IList<ITouch> touches)
		{
			if (NumTouches == touches.Count)
				setState(GestureState.Recognized);
		}

		protected override void onRecognized()
		{
			if (Pressed != null)
				Pressed(this, EventArgs.Empty);
		}
	}

	/// <summary>Recognized when the last touch that began on the object ends.</summary>
	public class ReleaseGesture : Gesture
	{
		public event EventHandler<EventArgs> Released;

		protected override void touchesEnded(IList<ITouch> touches)
		{
			if (NumTouches == 0)
				setState(GestureState.Recognized);
		}

		protected override void onRecognized()
		{
			if (Released != null)
				Released(this, EventArgs.Empty);
		}
	}
}

namespace TouchScript.Gestures.Simple
{
	/// <summary>Begins once the touches move half a centimetre; then each move is a change with its screen, world and local deltas.</summary>
	public class SimplePanGesture : Gesture
	{
		const float MovementThreshold = 0.5f;

		public event EventHandler<EventArgs> Panned;
		public event EventHandler<EventArgs> PanCompleted;

		Vector2 moved;
		Vector3 worldDelta;
		Vector3 localDelta;

		public Vector3 WorldDeltaPosition
		{
			get { return worldDelta; }
		}

		protected override void touchesBegan(IList<ITouch> touches)
		{
			if (NumTouches == touches.Count)
				moved = Vector2.zero;
		}

		protected override void touchesMoved(IList<ITouch> touches)
		{
			Vector2 previous = PreviousScreenPosition;
			Vector2 current = ScreenPosition;
			if (State == GestureState.Possible)
			{
				moved += current - previous;
				if (moved.magnitude < MovementThreshold * TouchManager.Instance.DotsPerCentimeter)
					return;
				previous = current - moved;
				SetDeltas(previous, current);
				setState(GestureState.Began);
				return;
			}
			if (State != GestureState.Began && State != GestureState.Changed)
				return;
			SetDeltas(previous, current);
			setState(GestureState.Changed);
		}

		protected override void touchesEnded(IList<ITouch> touches)
		{
			if (NumTouches > 0)
				return;
			if (State == GestureState.Began || State == GestureState.Changed)
			{
				worldDelta = Vector3.zero;
				localDelta = Vector3.zero;
				setState(GestureState.Ended);
			}
		}

		void SetDeltas(Vector2 from, Vector2 to)
		{
			Camera cam = TouchManager.CameraOf(this);
			worldDelta = TouchManager.ProjectDelta(cam, transform.position, from, to);
			localDelta = transform.parent == null ? worldDelta : transform.parent.InverseTransformVector(worldDelta);
		}

		protected override void onBegan()
		{
			if (Panned != null)
				Panned(this, EventArgs.Empty);
		}

		protected override void onChanged()
		{
			if (Panned != null)
				Panned(this, EventArgs.Empty);
		}

		protected override void onRecognized()
		{
			if (PanCompleted != null)
				PanCompleted(this, EventArgs.Empty);
		}

		protected override void reset()
		{
			moved = Vector2.zero;
			worldDelta = Vector3.zero;
			localDelta = Vector3.zero;
		}
	}

	/// <summary>Two touches on the object: begins once their distance changes by half a centimetre; LocalDeltaScale is the ratio of the new distance to the last.</summary>
	public class SimpleScaleGesture : Gesture
	{
		const float ScalingThreshold = 0.5f;

		public event EventHandler<EventArgs> Scaled;

		float deltaScale = 1f;
		float changed;

		public float LocalDeltaScale
		{
			get { return deltaScale; }
		}

		protected override void touchesMoved(IList<ITouch> touches)
		{
			if (NumTouches < 2)
				return;
			ITouch a = ActiveTouches[0];
			ITouch b = ActiveTouches[1];
			float before = (a.PreviousPosition - b.PreviousPosition).magnitude;
			float now = (a.Position - b.Position).magnitude;
			if (before <= 0f || now <= 0f)
				return;
			if (State == GestureState.Possible)
			{
				changed += now - before;
				if (Mathf.Abs(changed) < ScalingThreshold * TouchManager.Instance.DotsPerCentimeter)
					return;
				deltaScale = now / Mathf.Max(1f, now - changed);
				setState(GestureState.Began);
				return;
			}
			if (State != GestureState.Began && State != GestureState.Changed)
				return;
			deltaScale = now / before;
			setState(GestureState.Changed);
		}

		protected override void touchesEnded(IList<ITouch> touches)
		{
			if (NumTouches >= 2)
				return;
			if (State == GestureState.Began || State == GestureState.Changed)
			{
				deltaScale = 1f;
				setState(GestureState.Ended);
			}
			else
			{
				changed = 0f;
			}
		}

		protected override void onBegan()
		{
			if (Scaled != null)
				Scaled(this, EventArgs.Empty);
		}

		protected override void onChanged()
		{
			if (Scaled != null)
				Scaled(this, EventArgs.Empty);
		}

		protected override void reset()
		{
			deltaScale = 1f;
			changed = 0f;
		}
	}
}

// Stand-in for TouchScript.Gestures.Gesture (TouchScript 7): the gesture base, a behaviour that receives the touches begun on its object or below it and runs a state machine.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
	public abstract class Gesture : MonoBehaviour
	{
		public enum GestureState
		{
			Possible,
			Began,
			Changed,
			Ended,
			Cancelled,
			Failed,
			Recognized = Ended
		}

		readonly List<ITouch> touches = new List<ITouch>();
		/// <summary>The camera through which the last touch on this gesture began.</summary>
		internal Camera touchCamera;
		GestureState state = GestureState.Possible;
		Vector2 cachedScreenPosition = new Vector2(float.NaN, float.NaN);
		Vector2 cachedPreviousScreenPosition = new Vector2(float.NaN, float.NaN);

		protected Gesture()
		{
			TouchManager.Hook();
		}

		public GestureState State
		{
			get { return state; }
		}

		/// <summary>The touches on this gesture now, oldest first.</summary>
		public IList<ITouch> ActiveTouches
		{
			get { return touches.AsReadOnly(); }
		}

		public int NumTouches
		{
			get { return touches.Count; }
		}

		/// <summary>The mean screen position of the touches, or where the last ones ended.</summary>
		public virtual Vector2 ScreenPosition
		{
			get
			{
				if (touches.Count == 0)
					return cachedScreenPosition;
				Vector2 sum = Vector2.zero;
				foreach (ITouch t in touches)
					sum += t.Position;
				return sum / touches.Count;
			}
		}

		public virtual Vector2 PreviousScreenPosition
		{
			get
			{
				if (touches.Count == 0)
					return cachedPreviousScreenPosition;
				Vector2 sum = Vector2.zero;
				foreach (ITouch t in touches)
					sum += t.PreviousPosition;
				return sum / touches.Count;
			}
		}

		internal bool Receives
		{
			get { return this != null && isActiveAndEnabled; }
		}

		internal void Began(IList<ITouch> began)
		{
			touches.AddRange(began);
			touchesBegan(began);
		}

		internal void Moved(IList<ITouch> moved)
		{
			touchesMoved(moved);
		}

		internal void Ended(IList<ITouch> ended, bool cancelled)
		{
			if (touches.Count == ended.Count)
			{
				cachedScreenPosition = ScreenPosition;
				cachedPreviousScreenPosition = PreviousScreenPosition;
			}
			foreach (ITouch t in ended)
				touches.Remove(t);
			if (cancelled)
				touchesCancelled(ended);
			else
				touchesEnded(ended);
			if (touches.Count == 0 && state != GestureState.Possible)
			{
				if (state == GestureState.Began || state == GestureState.Changed)
					setState(GestureState.Failed);
				setState(GestureState.Possible);
			}
		}

		protected virtual void touchesBegan(IList<ITouch> touches)
		{
		}

		protected virtual void touchesMoved(IList<ITouch> touches)
		{
		}

		protected virtual void touchesEnded(IList<ITouch> touches)
		{
		}

		protected virtual void touchesCancelled(IList<ITouch> touches)
		{
			if (state == GestureState.Began || state == GestureState.Changed)
				setState(GestureState.Cancelled);
			else if (state == GestureState.Possible)
				setState(GestureState.Failed);
		}

		/// <summary>Back to Possible: clears what the gesture kept of its touches.</summary>
		protected virtual void reset()
		{
		}

		/// <summary>Moves the state machine; a finished gesture (recognized, failed, cancelled) returns to Possible when its last touch ends.</summary>
		protected bool setState(GestureState value)
		{
			if (value == state && value != GestureState.Changed)
				return false;
			state = value;
			switch (value)
			{
				case GestureState.Possible:
					reset();
					break;
				case GestureState.Began:
					onBegan();
					break;
				case GestureState.Changed:
					onChanged();
					break;
				case GestureState.Recognized:
					onRecognized();
					break;
			}
			if (touches.Count == 0 && (state == GestureState.Recognized || state == GestureState.Failed || state == GestureState.Cancelled))
			{
				state = GestureState.Possible;
				reset();
			}
			return true;
		}

		protected virtual void onBegan()
		{
		}

		protected virtual void onChanged()
		{
		}

		protected virtual void onRecognized()
		{
		}
	}
}

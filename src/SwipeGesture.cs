using System;
using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

/// <summary>
/// Recognises a quick swipe of one touch. Once the touch has moved MovementThreshold centimetres
/// from where it went down, a swipe is recognised as soon as it covers MinDistance centimetres
/// within the last SwipeTime seconds; Swiped is raised and ScreenSwipeVector holds that movement in
/// pixels. One touch gives at most one swipe.
/// </summary>
public class SwipeGesture : Gesture
{
	public event EventHandler<EventArgs> Swiped;

	[SerializeField]
	private float swipeTime = 0.04f;
	[SerializeField]
	private float minDistance = 0.3f;
	[SerializeField]
	private float movementThreshold = 0.3f;

	public float SwipeTime
	{
		get { return swipeTime; }
		set { swipeTime = value; }
	}

	public float MinDistance
	{
		get { return minDistance; }
		set { minDistance = value; }
	}

	public float MovementThreshold
	{
		get { return movementThreshold; }
		set { movementThreshold = value; }
	}

	public Vector2 ScreenSwipeVector { get; private set; }

	// Positions of the followed touch and when they were seen, oldest first.
	List<Vector2> positions = new List<Vector2>();
	List<float> times = new List<float>();
	bool moving;
	bool swiped;

	protected override void touchesBegan(IList<ITouch> touches)
	{
		base.touchesBegan(touches);

		// Only the first touch down is followed; further fingers are ignored.
		if (positions.Count == 0)
		{
			moving = false;
			swiped = false;
			AddPosition(touches[0].Position);
		}
	}

	protected override void touchesMoved(IList<ITouch> touches)
	{
		base.touchesMoved(touches);

		if (positions.Count == 0 || swiped)
		{
			return;
		}

		AddPosition(ActiveTouches[0].Position);
		Check();
	}

	protected override void touchesEnded(IList<ITouch> touches)
	{
		base.touchesEnded(touches);
		Forget();
	}

	protected override void touchesCancelled(IList<ITouch> touches)
	{
		base.touchesCancelled(touches);
		Forget();
	}

	protected override void onRecognized()
	{
		base.onRecognized();

		if (Swiped != null)
		{
			Swiped(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Drops the followed touch once no touch is left, so the next one starts afresh.
	/// </summary>
	void Forget()
	{
		if (NumTouches == 0)
		{
			positions.Clear();
			times.Clear();
			moving = false;
			swiped = false;
		}
	}

	void AddPosition(Vector2 position)
	{
		positions.Add(position);
		times.Add(Time.unscaledTime);
	}

	void Check()
	{
		// Distances are set in centimetres.
		float dotsPerCm = TouchManager.Instance.DotsPerCentimeter;
		int last = positions.Count - 1;

		if (!moving)
		{
			if ((positions[last] - positions[0]).magnitude < movementThreshold * dotsPerCm)
			{
				return;
			}
			moving = true;
		}

		// The window reaches back SwipeTime seconds, and always at least one sample, so a time
		// shorter than a frame still measures the last frame's movement.
		float since = times[last] - swipeTime;
		int first = last - 1;
		while (first > 0 && times[first - 1] >= since)
		{
			first--;
		}

		Vector2 movement = positions[last] - positions[first];
		// Older samples are no longer needed once the threshold is passed.
		positions.RemoveRange(0, first);
		times.RemoveRange(0, first);
		if (movement.magnitude >= minDistance * dotsPerCm)
		{
			swiped = true;
			ScreenSwipeVector = movement;
			if (State == GestureState.Possible)
			{
				setState(GestureState.Recognized);
			}
		}
	}
}

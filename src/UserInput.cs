/*
 * Reads one direction per call from arrow-key presses or, failing those, a touch swipe, returning
 * Up, Down, Left, Right or null.
 */
using UnityEngine;

public static class UserInput
{	
	/// <summary>
	/// Finger id of the touch tracked as a swipe; -1 means none, and it resets once a swipe is
	/// reported or the touch ends.
	/// </summary>
	private static int swipeID = -1;
	
	public static string GetUserInput()
	{
		if(Input.GetKeyDown(KeyCode.UpArrow))
			return "Up";
			
		if(Input.GetKeyDown(KeyCode.RightArrow))
			return "Right";
			
		if(Input.GetKeyDown(KeyCode.LeftArrow))
			return "Left";
			
		if(Input.GetKeyDown(KeyCode.UpArrow))
			return "Up";
			
		if(Input.GetKeyDown(KeyCode.DownArrow))
			return "Down";
		
		foreach(Touch t in Input.touches)
		{
			if(t.phase == TouchPhase.Began)
				swipeID = t.fingerId;
			
			if(swipeID > -1)
			{
				if(t.phase == TouchPhase.Moved)
				{
					swipeID = -1;
					
					Vector2 delta = t.deltaPosition;
					
					// The larger axis of the frame's movement wins and must exceed 1 pixel; e.g.
					// delta (3, -5) returns Down.
					if(Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
					{
						if(delta.y > 1)
							return "Up";
			                else if(delta.y < -1)
				                return "Down";
					}
					else
					{
						if(delta.x > 1)
							return "Right";
						else if(delta.x < -1)
							return "Left";
					}
				}
			}
			
			if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
				swipeID = -1;
		}
		
		return null;
	}
	
	public static bool GetUserInput(string input)
	{		
		// Each call polls afresh and reporting a swipe clears swipeID, so a second call in the
		// same frame with another string returns false.
		if(GetUserInput() == input)
			return true;
			
		return false;
	}
	
	public static Vector2 GetDeltaPosition()
	{
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
				return Input.GetTouch(0).deltaPosition;
		}
		
		return Vector2.zero;
	}
}

using UnityEngine;

/// <summary>
/// Static screen metrics shared by UI layout; pixel values are refreshed from Screen on most
/// queries.
/// </summary>
public static class ScreenSpace
{
	public static bool isHD = false;
	
	public static int width;
	public static int height;
	public static int pixelsToUnits;
	
	static ScreenSpace ()
	{
		pixelsToUnits = 320;
		SetDimensions();
	}
	
	// sets up the screen size dependencies
	static void SetDimensions ()
	{
		
		width = Screen.width;
		height = Screen.height;
		
		if (width == 0 || height == 0) {
			return;
		}
		
		// Test for newer iPhone/iPods 
		if (Screen.dpi > 200 || width >= 640) {
			// isHD is only ever set to true, never back to false, once either condition has held.
			isHD = true;
		}
	}
	
	// Checks screen resolution and doubles vector2 if retina/HD
	public static Vector2 CheckForHD (Vector2 pixels)
	{
		if (isHD) {
			return pixels * 2;
		}
		
		return pixels;
	}
	
	// Checks screen resolution and doubles vector2 if retina/HD
	public static Vector2 CheckForHD (float x, float y)
	{
		if (isHD) {
			return new Vector2 (x * 2, y * 2);
		}
		
		return new Vector2 (x, y);
	}
	
	// returns the position in pixels of the screen space percentage supplied
	public static Vector2 GetPosition (float x, float y)
	{
		SetDimensions();
		
		// Fractions map to whole pixels, e.g. 0.25 of 1136 width gives 284.
		return new Vector2 (Mathf.Round (width * x), Mathf.Round (height * y));
	}
	
	// returns the position in pixels of the screen space percentage supplied
	public static Vector2 GetPosition (Vector2 percent)
	{
		SetDimensions();

		return new Vector2 (Mathf.Round (width * percent.x), Mathf.Round (height * percent.y));
	}
	
	// Returns the ratio between screen space and world space where the object can translated by the position in screen space
	public static float GetScreenToWorldRatio (Camera cam = null)
	{	
		if (cam == null) {
			GameObject go = GameObject.FindGameObjectWithTag("UICamera");
			if (go == null) {
				if (Debug.isDebugBuild) {
					Debug.LogError("No camera tagged with \"UICamera\" tag is present in the scene.");
				}
				return 0;
			}
			cam = go.camera;
			if (cam == null) {
				if (Debug.isDebugBuild) {
					Debug.LogError("No camera component was found on object tagged with \"UICamera\".");
				}
				return 0;
			}
		}
		
		SetDimensions();
		
		// Pixels per world unit for an orthographic camera; e.g. height 640 with size 5 gives 64.
		return (height / (cam.orthographicSize * 2));
	}
	
	
	public static float GetWorldHeight (Camera cam = null)
	{
		float ratio = ScreenSpace.GetScreenToWorldRatio (cam);
		
		// A zero ratio means no usable camera was found, so callers get 0 rather than a division
		// by zero.
		if (ratio <= 0) {
			return 0;
		}
		
		return height / ratio;
	}
	
	public static float GetWorldWidth (Camera cam = null)
	{	
		float ratio = ScreenSpace.GetScreenToWorldRatio (cam);
		
		if (ratio <= 0) {
			return 0;
		}
		
		return width / ratio;
	}
	
	public static Vector2 GetScreenPosition(Camera cam, Vector3 worldPosition) {
		return cam.WorldToScreenPoint(worldPosition);
	}
	
	public static float GetScreenRatio() {
		return ((float)width / (float)height);
	}
}

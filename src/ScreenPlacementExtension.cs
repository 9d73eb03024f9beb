/*
 * Places a GameObject or Transform at one of nine screen anchors, offset inward by pixels, at a
 * chosen depth in front of a camera. Every public overload only fills in defaults (zero offset,
 * zero extra depth, Camera.main) and forwards to DoScreenPlacement. That method builds a screen
 * point from Screen.width and Screen.height and converts it with ScreenToWorldPoint. The result
 * overwrites the world position on each call, so nothing is stored between calls.
 */
using UnityEngine;

public static class ScreenPlacementExtension
{

	public static void ScreenPlacement(this GameObject target, 
								ScreenPosition position)
	{
		// The GameObject overloads pass the object's transform, so they behave exactly like the
		// Transform overloads below.
		DoScreenPlacement( target.transform, position, Vector2.zero, 0f, Camera.main );
	}
	
	public static void ScreenPlacement(this GameObject target, 
								ScreenPosition position,
								Camera renderingCamera)
	{
		DoScreenPlacement( target.transform, position, Vector2.zero, 0f, renderingCamera );
	}
	
	public static void ScreenPlacement(this GameObject target, 
								ScreenPosition position,
								Vector2 pixelsFromEdge,
								float zOffset = 0)
	{
		DoScreenPlacement( target.transform, position, pixelsFromEdge, zOffset, Camera.main );
	}	
	
	public static void ScreenPlacement(this GameObject target, 
								ScreenPosition position,
								Vector2 pixelsFromEdge,
								Camera renderingCamera)
	{
		DoScreenPlacement( target.transform, position, pixelsFromEdge, 0f, renderingCamera );
	}	
	
	public static void ScreenPlacement(this GameObject target, 
								ScreenPosition position,
								Vector2 pixelsFromEdge,
								float zOffset,
								Camera renderingCamera)
	{
		DoScreenPlacement( target.transform, position, pixelsFromEdge, zOffset, renderingCamera );
	}
	
	public static void ScreenPlacement(this Transform target, 
								ScreenPosition position)
	{
		// target.transform on a Transform is the same object, and Camera.main is read anew on each
		// call.
		DoScreenPlacement( target.transform, position, Vector2.zero, 0f, Camera.main );
	}
	
	public static void ScreenPlacement(this Transform target, 
								ScreenPosition position,
								Camera renderingCamera)
	{
		DoScreenPlacement( target.transform, position, Vector2.zero, 0f, renderingCamera );
	}
	
	public static void ScreenPlacement(this Transform target, 
								ScreenPosition position,
								Vector2 pixelsFromEdge,
								float zOffset = 0)
	{
		DoScreenPlacement( target.transform, position, pixelsFromEdge, zOffset, Camera.main );
	}	
	
	public static void ScreenPlacement(this Transform target, 
								ScreenPosition position,
								Vector2 pixelsFromEdge,
								Camera renderingCamera)
	{
		DoScreenPlacement( target.transform, position, pixelsFromEdge, 0f, renderingCamera );
	}	
	
	public static void ScreenPlacement(this Transform target, 
								ScreenPosition position,
								Vector2 pixelsFromEdge,
								float zOffset,
								Camera renderingCamera)
	{
		DoScreenPlacement( target.transform, position, pixelsFromEdge, zOffset, renderingCamera );
	}		
	
	// Positions the target in screen space across all devices
	static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, float zOffset, Camera renderingCamera)
	{
		Vector3 pos = Vector3.zero;
		// ScreenToWorldPoint takes z as a distance in world units from the camera, so targets sit
		// 4 + zOffset units in front of it.
		float z = 4;
		
		z += zOffset;
		
		// Edge offsets point inward: x is added from the left edge and subtracted from the right,
		// and y is subtracted from the top and added from the bottom. In the middle row and
		// column, x is added and y is subtracted, so positive y moves down. A position not matched
		// here leaves pos at zero and sends the target to the world origin.
		switch (position) {
				case ScreenPosition.UpperLeft:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, z));
					break;
				case ScreenPosition.UpperMiddle:
					// Screen.width/2 is integer division, so an odd width of 1281 centres at 640.
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2 + pixelsFromEdge.x,
																		Screen.height-pixelsFromEdge.y, z));									
					 break;
				case ScreenPosition.UpperRight:
					// Example: UpperRight with (20, 10) on 1280×720 gives the screen point (1260,
					// 710, 4).
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, 
																		Screen.height-pixelsFromEdge.y, z));
					break;
				
				case ScreenPosition.Left:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, 
																		Screen.height/2 - pixelsFromEdge.y, z));
					break;
				 case ScreenPosition.Middle:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2 + pixelsFromEdge.x,
																		Screen.height/2 - pixelsFromEdge.y, z));									
					 break;
				case ScreenPosition.Right:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, 
																		Screen.height/2 - pixelsFromEdge.y, z));
					break;
				
				case ScreenPosition.LowerLeft:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, z));
				break;
				 case ScreenPosition.LowerMiddle:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2 + pixelsFromEdge.x,
																		pixelsFromEdge.y, z));									
					 break;
				case ScreenPosition.LowerRight:
					pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, z));
				break;
		}	
		
		target.position = pos;
	}
	
}

/*
 * Base UI item that treats a press and every pan step on its object as a touch, routing both to
 * OnTouch for derived classes to override. Handlers attach in OnEnable and detach in OnDisable.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

[RequireComponent (typeof (SimplePanGesture))]
[RequireComponent (typeof (Collider))]
[RequireComponent (typeof (PressGesture))]
public class UITouch : UIItem
{
	PressGesture press;
	SimplePanGesture pan;	

	protected virtual void Awake () 
	{
		press = GetComponent <PressGesture> ();
		pan = GetComponent <SimplePanGesture> ();
	}

    protected virtual void OnEnable() 
	{
		// There is no null check here, so a derived Awake must call this base Awake to cache the
		// gestures before enabling.
		press.Pressed += PressedHandler;
		pan.Panned += PanHandler;
    }

    protected virtual void OnDisable() 
	{
        if (press != null) 
		{
            press.Pressed -= PressedHandler;
        }
        if (pan != null) 
		{
            pan.Panned -= PanHandler;
        }
    }

    protected virtual void PressedHandler(object sender, System.EventArgs e) 
	{
		OnTouch ();
    }

	protected virtual void PanHandler (object sender, System.EventArgs e) 
	{
		// This fires on each pan update, so a single drag can call OnTouch many times.
		OnTouch ();
    }
	
	protected virtual void OnTouch ()
	{
		if (Debug.isDebugBuild) 
		{
			Debug.Log ("OnTouch must be overriden in the deriving class");
		}
	
	}
}

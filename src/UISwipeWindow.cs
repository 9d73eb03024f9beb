/*
 * Forwards pan gestures on this object to a UISwipe. Each pan step passes the world-space delta to
 * Move, and the end of the pan calls StopMoving. If no target is assigned, a UISwipe on the same
 * object is used.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

[RequireComponent (typeof (SimplePanGesture))]
public class UISwipeWindow: MonoBehaviour
{
	
	public UISwipe swipe;
	
	SimplePanGesture panGesture;
	
	void Awake () 
	{
		if (swipe == null) 
		{
			swipe = GetComponent <UISwipe> ();
		}
		panGesture = GetComponent <SimplePanGesture> ();
	}
	
	void OnPan (object sender, System.EventArgs e) 
	{
		swipe.Move (panGesture.WorldDeltaPosition);
	}
   
    void OnPanEnd (object sender, System.EventArgs e) 
	{
        swipe.StopMoving ();
    }
		
    void OnEnable() 
	{
        // Awake runs before OnEnable, so panGesture is already cached here.
        panGesture.Panned += OnPan;
        panGesture.PanCompleted += OnPanEnd;
    }
	
    void OnDisable() 
	{
        if (panGesture != null) {
            panGesture.Panned -= OnPan;
            panGesture.PanCompleted -= OnPanEnd;
        }
    }
}

/*
 * Base class for UI items that respond to a tap. It hooks the TapGesture on its object while
 * enabled and routes each tap to OnTap. Derived classes override OnTap, and the base version only
 * logs in debug builds.
 */
using UnityEngine;
using TouchScript.Gestures;

[RequireComponent(typeof(TapGesture))]
public class UITapButton : UIItem
{
	public TapGesture tapGesture;

    protected virtual void Awake () 
	{
		tapGesture = GetComponent <TapGesture> ();
	}

	protected virtual void OnEnable() 
	{
		if (tapGesture != null) 
		{
			tapGesture.Tapped += HandleTapped;
		}
	}

	protected virtual void OnDisable() 
	{
		if (tapGesture != null) 
		{
			tapGesture.Tapped -= HandleTapped;
		}
	}

	protected virtual void HandleTapped (object sender, System.EventArgs e) 
	{
		OnTap ();
	}
	
	protected virtual void OnTap () 
	{
		if (Debug.isDebugBuild) 
		{
			Debug.Log ("OnTap must be overriden in the deriving class");
		}
	}

}

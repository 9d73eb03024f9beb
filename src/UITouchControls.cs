/*
 * Turns tap notifications into UI actions. The x and y in each OnTap notification are cast as a
 * ray from the UI camera, and a UIItem on the object hit is executed.
 */
using UnityEngine;

public class UITouchControls : MonoBehaviour 
{
	public Camera uiCam;

    void Start () 
	{		
		if (uiCam == null) 
		{
			// Falls back to the Camera on this same object.
			uiCam = camera; 
		}
		
		NotificationCenter.DefaultCenter.AddObserver (this, "OnTap");
	}
	
	void OnTap (Notification notification) 
	{
		Ray ray = uiCam.ScreenPointToRay (new Vector3 ((float)notification.data ["x"], (float)notification.data ["y"]));
		RaycastHit hit = new RaycastHit ();
		// The ray only reaches 5 units and the mask only hits layer 5, Unity's UI layer.
		if (Physics.Raycast(ray, out hit, 5, 1 << 5)) 
		{					
			//if the hit object has a UI item component then execute it
			UIItem uIItem =  hit.transform.GetComponent<UIItem>();	
			if(uIItem != null)			
			{
				uIItem.Execute();
			}
		}		
	}
}

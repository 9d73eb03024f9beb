/*
 * Makes a screen-sized tap target that passes -0.2 to the progress bar's IncreaseProgress on each
 * tap. OnEnable sizes the box collider to the UI camera's world width and height, with a thin
 * depth of 0.1.
 */
using UnityEngine;

[RequireComponent(typeof (BoxCollider))]
public class UISkipReviveButton : UITapButton
{
	public Camera uiCam;
	public UIMyProgressBar progressBar;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Set the camera
		if (uiCam == null)
		{
			uiCam = GameObject.FindGameObjectWithTag("UICamera").camera;
		}
		
		// Set the target
		if (progressBar == null)
		{
			progressBar = GetComponent<UIMyProgressBar>();
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Adjust the size of the tap area
		GetComponent<BoxCollider>().size = new Vector3(ScreenSpace.GetWorldWidth(uiCam), ScreenSpace.GetWorldHeight(uiCam), 0.1f);
	}
	
	protected override void OnTap()
	{
		if (progressBar != null)
		{
			progressBar.IncreaseProgress(-0.2f);
		}
	}
}

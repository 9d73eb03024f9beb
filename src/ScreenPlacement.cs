/*
 * Keeps its object pinned to a screen anchor of renderingCamera, aligning in Awake and, if
 * alignEveryFrame is set, in each Update. Percent offsets become pixels from the current screen
 * size, e.g. (0.1, 0.05) on 1280×720 gives (128, 36). Other offsets are doubled on HD screens.
 */
using UnityEngine;

// Component script for Unity object.
	
public class ScreenPlacement : MonoBehaviour
{

	public ScreenPosition position;
	public ScreenPlacementType offsetType;
	public Vector2 offset;
	public float zOffset;
	
	public Camera renderingCamera;
	
	protected Transform transform;
	
	public bool alignEveryFrame = true;
			
	void Awake ()
	{
		transform = gameObject.transform;
		
		if (renderingCamera == null) {
			renderingCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		}
		Align();
	}
	
	void OnEnable ()
	{
		if (renderingCamera == null) {
			renderingCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		}
	}
	
	void Update()
	{
		if (alignEveryFrame)
		{
			Align();
		}
	}	
	
	public void Align()
	{
		if (offsetType == ScreenPlacementType.Percent) {
			transform.ScreenPlacement(position, 
								ScreenSpace.GetPosition(offset), 
								zOffset, 
								renderingCamera);
		}
		else {
			transform.ScreenPlacement(position, 
								ScreenSpace.CheckForHD(offset),
								zOffset, 
								renderingCamera);
		}
	}
	
}

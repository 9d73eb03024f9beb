/*
 * Keeps a UI element over a world object by setting both of its anchors each frame to the object's
 * position plus offset3D, converted to main-camera viewport coordinates running 0 to 1 across the
 * screen.
 */
using UnityEngine;

public class ScreenAlign : MonoBehaviour
{
    public Transform objectToFollow;
    public Vector3 offset3D;

    private RectTransform trans;
    private Camera uiCam;
	
    private void Start()
    {
        uiCam = Camera.main;
        trans = GetComponent<RectTransform>();
    }
	
	// Update is called once per frame
    private void Update()
    {
        RectTransform rt1 = trans;

        // The conversion to Vector2 drops the depth component.
        Vector2 vec = uiCam.WorldToViewportPoint(objectToFollow.position + offset3D);

        trans.anchorMax = vec;
        rt1.anchorMin = vec;
    }
}

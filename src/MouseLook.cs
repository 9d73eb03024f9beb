/*
 * Rotates its transform from mouse movement, optionally only while the left button is held,
 * turning yaw and pitch together, yaw alone, or pitch alone.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour
{

    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }
    public RotationAxes axes = RotationAxes.MouseXAndY;
    public bool rotateOnMouseButton = true;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;

    public float minimumX = -360F;
    public float maximumX = 360F;

    public float minimumY = -60F;
    public float maximumY = 60F;

    /// <summary>
    /// Pitch is tracked here rather than read back, because local Euler angles come back in the
    /// range 0 to 360. It starts at 0, not at the transform's pitch.
    /// </summary>
    float rotationY = 0F;

    void Update()
    {
        if (rotateOnMouseButton && !Input.GetMouseButton(0))
        {
            return;
        }
        
        if (axes == RotationAxes.MouseXAndY)
        {
            float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
            
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            // Clamped each frame; for example, 55 plus a 10-degree step stops at 60. It is negated
            // below because a positive X angle tilts the view down.
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            
            transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            
            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    void Start()
    {
        // Make the rigid body not change rotation
        if (rigidbody)
            rigidbody.freezeRotation = true;
    }
}

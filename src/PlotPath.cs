/*
 * While debugPath is set, drops a copy of point under one shared parent each time this object
 * moves everyNth further along whichever of its z or x axes its forward mostly follows. For
 * example, with the last marker at z 10 and everyNth 1, the next appears once |z| reaches 11.
 */
using UnityEngine;

public class PlotPath : MonoBehaviour
{

    public bool debugPath = false;
    public float everyNth = 1.0f; 

    public Transform point;

    /// <summary>
    /// This hides Component.transform; Awake assigns it.
    /// </summary>
    protected Transform transform;

    Vector3 lastPlotPoint;

    Vector3 forward;

    Transform parentObj;

    // Use this for initialization
    void Awake()
    {
        transform = gameObject.transform;

        lastPlotPoint = transform.position;

        // The shared parent is created even when debugPath is off.
        parentObj = (new GameObject("TrackingMarkerParent")).transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (debugPath)
        {
            forward = transform.forward;

            if (Mathf.Abs(forward.z) >= Mathf.Abs(forward.x))
            {
                // Absolute values are compared, so only movement away from the origin on that axis
                // adds markers. Going from z 10 to z 5 never does.
                if (Mathf.Abs(transform.position.z) >= Mathf.Abs(lastPlotPoint.z) + everyNth)
                {

                    lastPlotPoint = transform.position;

                    Transform tempPoint = (Transform)Instantiate(point, lastPlotPoint, transform.rotation);
                    tempPoint.parent = parentObj;
                }
            }

            else if (Mathf.Abs(forward.z) < Mathf.Abs(forward.x))
            {
                if (Mathf.Abs(transform.position.x) >= Mathf.Abs(lastPlotPoint.x) + everyNth)
                {

                    lastPlotPoint = transform.position;

                    Transform tempPoint = (Transform)Instantiate(point, lastPlotPoint, transform.rotation);
                    tempPoint.parent = parentObj;
                }
            }
        }
    }
}

/*
 * Each frame, stretches shadowObject between root and tip, both projected onto this object's
 * height. The shadow sits at their midpoint raised by 0.01, faces the tip, and takes the
 * root-to-tip distance as its z scale, or as all axes when uniformScale is set. Its renderer shows
 * only while this component is enabled.
 */
using UnityEngine;

public class FakeShadow : MonoBehaviour
{
    public Transform shadowObject;
    public bool uniformScale = false;

    public Transform root;
    public Transform tip;

    private Transform transform;

    private Vector3 diff;
    private Vector3 centerPoint;
    private Vector3 rootPoint;
    private Vector3 tipPoint;

    Renderer shadowRenderer;

    Vector3 originalScale;

    Vector3 offset;

    void Awake()
    {
        transform = gameObject.transform;

        shadowRenderer = shadowObject.GetComponentInChildren<Renderer>();

        shadowRenderer.enabled = false;

        // This is this object's scale, not the shadow's. Update reuses its x and y for the shadow
        // when uniformScale is off.
        originalScale = transform.localScale;

        offset = new Vector3(0, 0.01f, 0);
    }

    void OnEnable()
    {
        shadowRenderer.enabled = true;
    }

    void OnDisable()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        rootPoint = root.position;
        rootPoint.y = transform.position.y;

        tipPoint = tip.position;
        tipPoint.y = rootPoint.y;

        diff = tipPoint - rootPoint;

        // This is half the offset, not a position. For example, root (0,0,0) and tip (0,0,4) place
        // the shadow at (0,0.01,2) with z scale 4.
        centerPoint = diff / 2.0f; 

        shadowObject.position = rootPoint + centerPoint + offset;

        shadowObject.LookAt(tipPoint);

        float mag = diff.magnitude;

        if (uniformScale)
        {
            shadowObject.localScale = new Vector3(mag, mag, mag);
        }

        else
        {
            shadowObject.localScale = new Vector3(originalScale.x, originalScale.y, mag);
        }
    }
}

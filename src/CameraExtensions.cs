/*
 * Extension returning a camera's six frustum planes via GeometryUtility.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static Plane[] GetFrustumPlanes(this Camera camera)
    {
        return GeometryUtility.CalculateFrustumPlanes(camera);
    }
}

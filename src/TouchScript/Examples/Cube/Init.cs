/*
 * Points the CameraLayer on the objects named Scene Camera and Camera at this object's
 * LayerDelegate, so both cameras share one delegate. If either object is missing, Start throws.
 */
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript.Examples.Cube
{
    public class Init : MonoBehaviour
    {
        private void Start()
        {
            LayerDelegate ld = GetComponent<LayerDelegate>();

            GameObject cam = GameObject.Find("Scene Camera");
            cam.GetComponent<TouchScript.Layers.CameraLayer>()
                .Delegate = ld;

            cam = GameObject.Find("Camera");
            cam.GetComponent<TouchScript.Layers.CameraLayer>()
                .Delegate = ld;
        }
    }
}

/*
 * Gives its child camera a different frustum for culling than for drawing. On each pre-cull of
 * that camera it scales the field of view by fovFactor and adds the oblique terms. On pre-render
 * it restores both, so objects are culled against the altered frustum but drawn with the normal
 * projection.
 */
using UnityEngine;

public class CullingModifier : MonoBehaviour {

	public float horizontalObliqueness;
	public float verticalObliqueness;

	public float fovFactor = 1f;

	/// <summary>
	/// Found in Awake among the children, so the handlers compare every camera's callbacks against
	/// this one.
	/// </summary>
	private Camera cam;
	/// <summary>
	/// Holds the unscaled field of view between pre-cull and pre-render.
	/// </summary>
	private float fov;

	private void Awake () {
		cam = GetComponentInChildren<Camera> ();
	}

	private void OnEnable () {
		Camera.onPreCull += OnPreCullHandler;
		Camera.onPreRender += OnPreRenderHandler;
	}

	private void OnDisable () {
		Camera.onPreCull -= OnPreCullHandler;
		Camera.onPreRender -= OnPreRenderHandler;
	}

	private void Update () {
	}

	public void SetFrustumObliqueness (float horizObl, float vertObl)
	{
		// Read after the field of view is scaled, so the oblique terms go onto the widened
		// projection.
		Matrix4x4 matrix = cam.projectionMatrix;
		matrix[0, 2] = horizObl;
		matrix[1, 2] = vertObl;
		cam.projectionMatrix = matrix;
	}

	public void OnPreCullHandler (Camera cam)
	{
		if (this.cam == cam) {
			fov = this.cam.fieldOfView;
			// With fov 60 and fovFactor 1.5, culling uses 90 while rendering still uses 60.
			this.cam.fieldOfView = fov * fovFactor;
			SetFrustumObliqueness (horizontalObliqueness, verticalObliqueness);
		}
	}

	public void OnPreRenderHandler (Camera cam)
	{
		if (this.cam == cam) {
			this.cam.fieldOfView = fov;
			this.cam.ResetProjectionMatrix ();
		}
	}
}

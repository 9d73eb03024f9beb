using UnityEngine;
using System.Collections;

public class RaycastPeriodically : MonoBehaviour {
	public Transform rayCastOrigin;

	/// <summary>
	/// Position adjustment for raycast origin
	/// </summary>
	public Vector3 originOffset;

	/// <summary>
	/// Direction adjustment for raycast direction
	/// </summary>
	public Vector3 directionOffset;

	/// <summary>
	/// How long to cast a ray
	/// </summary>
	public float searchDistance = 5.0f;

	/// <summary>
	/// How many raycasts per second
	/// </summary>
	public int timesPerSec = 60;

	// Which layers are to be tested?
	public LayerMask layers;

	// Results of raycast
	public bool collided;
	public RaycastHit hitInfo;

	/// <summary>
	/// Check if raycasting is running
	/// </summary>
	public bool raycasting = true;

	/// <summary>
	/// Declared to replace the inherited transform property; it stays null until DoRaycast runs.
	/// </summary>
	protected Transform transform;

	/// <summary>
	/// Loops until raycasting is false or the coroutine is stopped; nothing here starts it but
	/// StartRaycasting.
	/// </summary>
	IEnumerator DoRaycast() {
		transform = gameObject.transform;

		if (rayCastOrigin == null) {
			rayCastOrigin = transform;
		}

		while (raycasting) {
			collided = Physics.Raycast(rayCastOrigin.position +
			                           rayCastOrigin.TransformDirection(originOffset),
			                           transform.forward + transform.TransformDirection(directionOffset),
			                           out hitInfo, searchDistance, layers);

			// E.g. 60 per second waits about 0.0167 s; a timesPerSec of zero divides to infinity.
			yield return Yielders.Get(1.0f / timesPerSec);
		}
	}

	/// <summary>
	/// Stops any earlier loop first so two casts never run in parallel.
	/// </summary>
	public void StartRaycasting() {
		raycasting = true;

		StopAllCoroutines();
		StartCoroutine(DoRaycast());
	}

	public void Stop() {
		StopAllCoroutines();
		raycasting = false;
	}

	void OnDisable() {
		Stop();
	}

	void OnDrawGizmos() {
		if (rayCastOrigin != null && transform != null) {
			Gizmos.color = Color.red;
			Gizmos.DrawRay(rayCastOrigin.position + originOffset, (transform.forward + directionOffset) * searchDistance);
		}
	}
}

/*
 * Each frame sets this object's local y from curve at the camera's forward y; with the default
 * curve, a level view gives 0 and looking straight up gives 100.
 */
using UnityEngine;

public class CamBG : MonoBehaviour {
	public Transform cameraTransform;
	
	[HideInInspector]
	public Transform transform;
	
	private Vector3 forward;
	private Vector3 pos;
	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 100);

	void Awake () {
		transform = gameObject.transform;
	}
	
	// Update is called once per frame
	void Update () {
		pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x, curve.Evaluate(cameraTransform.forward.y) , pos.z);
	}
}

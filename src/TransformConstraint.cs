/*
 * Each LateUpdate copies the driver's position and Euler rotation, each plus a world-space offset,
 * onto this object when its flag is set.
 */
using UnityEngine;

public class TransformConstraint : MonoBehaviour {
	public Transform driver;
	public bool constrainTranslate;
	public Vector3 translateOffset;
	public bool constrainRotate;
	public Vector3 rotateOffset;
	
	private Transform driven;
	
	void Start () {
		driven = transform;
	}
	
	void LateUpdate () {
		if (constrainTranslate) {
			driven.position = driver.position + translateOffset;
		}
		
		if (constrainRotate) {
			driven.rotation = Quaternion.Euler(driver.rotation.eulerAngles + rotateOffset);
		}
	}
}

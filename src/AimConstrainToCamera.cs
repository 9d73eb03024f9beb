/*
 * Points the chosen aim-constraint target at the main camera's transform once, on Awake.
 */
using UnityEngine;

[RequireComponent(typeof(AimConstraint))]
public class AimConstrainToCamera : MonoBehaviour
{
	public int targetIndex;
	
	private void Awake()
	{
		GetComponent<AimConstraint>().targets[targetIndex].target = Camera.main.transform;
	}
}

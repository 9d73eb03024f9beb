/*
 * While wind blows, sets the hair DynamicBone's force every frame to a random magnitude between
 * minForce and maxForce along a world-space axis. When the wind ends, it restores the force and
 * update rate saved at the start. It subscribes to the wind notifications only when a hair bone is
 * assigned.
 */
using UnityEngine;
using System.Collections;

public class WindReaction : MonoBehaviour {

	public Transform playerTrans;
	public DynamicBone hairDynamicBone;
	public float minForce, maxForce;
	public Vector3 axis;

	private float origUpdateRate;
	private Vector3 origForce;

	// Use this for initialization
	void Start () 
	{
		if (hairDynamicBone != null)
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "WindStarted");
			NotificationCenter.DefaultCenter.AddObserver(this, "WindEnded");

			if (playerTrans == null)
				playerTrans = transform;
		}
	}
	
	IEnumerator ReactToWind()
	{
		hairDynamicBone.m_UpdateRate = 60;
		Vector3 theAxis = axis;

		if (playerTrans != null) {
			// The axis is turned from the player's local space into world space once per wind
			// start, so later turns of the player do not change it.
			theAxis = playerTrans.TransformDirection(axis);
		}
		if (Debug.isDebugBuild)
			Debug.Log ("Hair force axis: " + theAxis);

		while (true)
		{
			hairDynamicBone.m_Force = theAxis * Random.Range(minForce, maxForce);
			
			yield return null;
		}
	}
	
	void WindStarted()
	{
		origForce = hairDynamicBone.m_Force;
		origUpdateRate = hairDynamicBone.m_UpdateRate;
		
		// Stopping first keeps only one force-writing coroutine running.
		StopAllCoroutines();
		
		StartCoroutine(ReactToWind());
	}
	void WindEnded()
	{
		StopAllCoroutines();
		
		hairDynamicBone.m_Force = origForce;
		hairDynamicBone.m_UpdateRate = origUpdateRate;
	}
}

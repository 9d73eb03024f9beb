/*
 * Removes the root of any collider tagged DeathCollider entering this trigger, through the
 * ObstacleManager found by tag at Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleRemover : MonoBehaviour {
	ObstacleManager obstacleManager;
	void Start() {
		obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
	}

	void OnTriggerEnter(Collider col) {
		if(col.CompareTag("DeathCollider")) {
			if(Debug.isDebugBuild) Debug.Log("Removing: "+ col.transform.root);
			obstacleManager.Remove(col.transform.root);
		}
	}
}

/*
 * Stops its particle system emitting new particles when the level ends.
 */
using UnityEngine;

public class FallingStarsController : MonoBehaviour {
	void Start () {
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
	}

	void OnLevelEnd() {
			particleSystem.emissionRate = 0;
	}
}

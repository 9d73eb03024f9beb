/*
 * Holds inspector-tunable fog amount and progress interval ranges; Awake does nothing.
 */
using UnityEngine;

public class InfinityController : MonoBehaviour {
	public float minFogAmount;
	public float minProgressInterval = 5f;
	public float maxProgressInterval = 10f;
	public float maxFogAmount = .05f;

	void Awake() {
	}
}

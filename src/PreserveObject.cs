/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

public class PreserveObject : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
}

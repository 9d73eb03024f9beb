using UnityEngine;

/// <summary>
/// Empty component with no per-frame or start-up work; it only occupies a slot on a GameObject.
/// </summary>
public class UIMessageWindow : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

/*
 * Each interval, adds a random rotation of min to max about axis, in edit mode too. The turns
 * accumulate instead of jittering around a fixed pose.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotateJitter : MonoBehaviour
{
	public float min, max;
	public Vector3 axis;
	public float interval = 0.016f; //1/60
	
	private Transform thisTrans;
	private float t;//time elapsed
	
	private void Start () {
		thisTrans = transform;
	}
	
	private void Update () {
		t += Time.deltaTime;
		
		if(t >= interval) {
			thisTrans.Rotate(axis * Random.Range(min, max));
			
			t = 0;
		}
	}
}

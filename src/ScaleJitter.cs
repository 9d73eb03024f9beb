using UnityEngine;
#if UNITY_EDITOR
using UnityEngine.SceneManagement;
using UnityEditor.SceneManagement;
#endif

[ExecuteInEditMode]
public class ScaleJitter : MonoBehaviour
{	
	public Vector3 min = Vector3.one, max = Vector3.one;
	public float interval = 0.016f; //1/60
	public bool uniform = false;
	private Vector3 scale;
	private float t;//time elapsed
	
	private Vector3 originalScale;
	private Transform thisTrans;
	private float uniMin, uniMax;
	
	/// <summary>
	/// Scales are taken relative to the scale at Start, so they never build up.
	/// </summary>
	private void Start () {
		thisTrans = transform;
		originalScale = thisTrans.localScale;
		if(uniform) {
			//ignore other axis
			uniMin = Mathf.Min(min.x, min.y, min.z);
			uniMax = Mathf.Max(max.x, max.y, max.z);
		}
	}
	
#if UNITY_EDITOR
	private void OnEnable () {
		EditorSceneManager.sceneSaving += OnSceneSaving;
	}
	
	private void OnDisable () {
		EditorSceneManager.sceneSaving -= OnSceneSaving;
	}
	
	private void OnSceneSaving (Scene scene, string path) {
		if(thisTrans != null) thisTrans.localScale = originalScale;
	}
#endif
	
	private void Update () {
		t += Time.deltaTime;
		
		if(t >= interval) {
			if(uniform) {
				float rand = Random.Range(uniMin, uniMax);
				scale = new Vector3(rand, rand, rand);
			}
			else {
				scale = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
			}
			// A factor of one on an axis leaves that axis at its original size.
			thisTrans.localScale = Vector3.Scale(originalScale, scale);
			
			t = 0;
		}
	}
}

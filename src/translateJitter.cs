using UnityEngine;
#if UNITY_EDITOR
using UnityEngine.SceneManagement;
using UnityEditor.SceneManagement;
#endif

/// <summary>
/// Offsets the position each tick around the position captured at Start.
/// </summary>
[ExecuteInEditMode]
public class TranslateJitter : MonoBehaviour
{	
	public Vector3 min, max;
	public float interval = 0.016f; //1/60
	
	private Vector3 pos;
	private float t;//time elapsed
	
	private Vector3 originalPos;
	private Transform thisTrans;
	
	private void Start () {
		thisTrans = transform;
		// Moving the object in edit mode after Start gets overwritten by the stored position.
		originalPos = thisTrans.localPosition;
	}
	
#if UNITY_EDITOR
	private void OnEnable () {
		EditorSceneManager.sceneSaving += OnSceneSaving;
	}
	
	private void OnDisable () {
		EditorSceneManager.sceneSaving -= OnSceneSaving;
	}
	
	private void OnSceneSaving (Scene scene, string path) {
		if(thisTrans != null) thisTrans.localPosition = originalPos;
	}
#endif
	
	private void Update () {
		t += Time.deltaTime;
		
		if(t >= interval) {
			pos = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
			thisTrans.localPosition = originalPos + pos;
			
			t = 0;
		}
	}
}

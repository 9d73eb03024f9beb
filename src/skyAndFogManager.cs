using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SkyAndFog
{
	//actual prefab of the skybox
	public Transform skyBox;
	public Color fogColor;
}

/// <summary>
/// Creates the skybox prefab, keeps it following the camera, and sets fog for the chosen index.
/// </summary>
public class SkyAndFogManager : MonoBehaviour
{
	public Transform cam;//for assigning point constraint component to skybox.
	public List<SkyAndFog> skyAndFog = new List<SkyAndFog>();
	[HideInInspector]
	public Transform skyBox;//for instantiate and destroy purposes
	[HideInInspector]
	public int skyFogIndex;//determine which one to use
	
	//Inspector
	public int selectedIndex = -1;
	public Vector3 positionOffset;//this class relies on a point constraint for both positional and rotational property.
	public Vector3 skyboxScale;//smaller skyboxes means near clip planes are important
	public float fogDensity = 0.02f;
	
	private void Awake() {
		// An index that is negative or out of range picks a random entry instead.
		skyFogIndex = selectedIndex;
		//if randomization is desired...
		if(skyFogIndex < 0 || skyFogIndex >= skyAndFog.Count)
			skyFogIndex = Random.Range(0, skyAndFog.Count);
		
		if(cam == null)
			cam = Camera.main.transform;
		
		SetSkyBox(skyFogIndex);
		SetFog(skyFogIndex);

		//clear the default skybox material
		RenderSettings.skybox = null;
	}
	
	public void SetSkyBox(int index) {
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		// A new skybox takes the place and rotation of the one it replaces.
		if(skyBox != null) {
			pos = skyBox.position;
			rot = skyBox.rotation;
			Destroy (skyBox.gameObject);
		}
		
		skyBox = (Transform)Instantiate(skyAndFog[index].skyBox, pos, rot);
		
		PointConstraint pc = skyBox.GetComponent<PointConstraint>();
		//create a new component if the desired skybox prefab doesn't contain one
		if(pc == null) {
			pc = skyBox.gameObject.AddComponent<PointConstraint>();
		}
		//this must be assigned to avoid null reference errors
		pc.targets = new MayaConstraint.Target[1];
		pc.targets[0] = new MayaConstraint.Target();
		pc.targets[0].target = cam;
		pc.offset = positionOffset;
		
		// Scale is set after instantiating, so the prefab's own scale is replaced.
		skyBox.localScale = skyboxScale;
	}
	
	public void SetFog(int index) {
		// A density of zero turns fog off whatever colour is set.
		if (fogDensity != 0) {
			RenderSettings.fog = true;
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fogDensity = fogDensity;
			RenderSettings.fogColor = skyAndFog[index].fogColor;
		}
		else {
			RenderSettings.fog = false;
		}
	}
	
	public void ResetFog() {
		// Applies the current density to the skybox entry already in use.
		SetFog(skyFogIndex);
	}	
	
	private void OnDestroy() {
		if(skyBox != null)
			Destroy (skyBox.gameObject);
	}
}

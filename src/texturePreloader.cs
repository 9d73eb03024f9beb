using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows each texture and material for one frame behind a screen cover so the GPU loads them before
/// play starts, with a countdown.
/// </summary>
public class TexturePreloader : MonoBehaviour
{
	public Transform screenCover;
	public List<Material> materials;
	public List<Texture> textures;
	public Renderer model;
	public TextMesh progressIndicator;

	//for offsetting model from the quad
	private Camera cam;
	private Transform camTrans;
	public bool runOnAwake = true;
	public int countDownStart = 10;
	
	private bool loading;

	private void Awake () {
		if(runOnAwake) {
			StartPreload();
		}
	}
	
	public void StartPreload() {
		if(!loading) {
			StartCoroutine(Preload());
		}
	}
	
	private IEnumerator Preload () {
		loading = true;	
		GameObject uiCam = GameObject.FindGameObjectWithTag("UICamera");
		if(uiCam != null) {
			cam = uiCam.camera;
		}
		else {
			//backup plan: default camera
			cam = Camera.main;
			//set layer of the components to default so we can see the screencover
			model.gameObject.layer = 0;//backup plan
			if(screenCover != null)
				screenCover.gameObject.layer = 0;
			if(progressIndicator != null)
				progressIndicator.gameObject.layer = 0;
		}
		camTrans = cam.transform;
		
		// Sits on the camera so the cover fills the view.
		transform.SetParent(camTrans, false);
		transform.localPosition = Vector3.zero;
		
		if(screenCover != null)
			screenCover.localScale = new Vector3(ScreenSpace.GetWorldWidth(cam), ScreenSpace.GetWorldHeight(cam), 1f);//width and height are set horizontally over the orthographic camera

		// Spreads the countdown over every asset, e.g. 10 over 20 assets steps 0.5 per frame.
		float factor = (float)countDownStart/(textures.Count + materials.Count);
		int step = 0;
		if(progressIndicator != null)
			progressIndicator.text = "Arriving in ... " + countDownStart.ToString();
		DarkTonic.MasterAudio.MasterAudio.MixerMuted = true;
		// Time is paused and audio muted while loading; frames still advance because the coroutine
		// yields null.
		Time.timeScale = 0;
		for(int i = 0; i < textures.Count; i ++) {
			model.material.mainTexture = textures[i];
			if(progressIndicator != null)
				progressIndicator.text = "Arriving in ... " + (countDownStart- Mathf.CeilToInt(step * factor)).ToString();
			yield return null;
			step ++;
		}
		
		for(int i = 0; i < materials.Count; i ++) {
			model.material = materials[i];
			if(progressIndicator != null)
				progressIndicator.text = "Arriving in ... " + (countDownStart- Mathf.CeilToInt(step * factor)).ToString();	
			yield return null;
			step ++;
		}
		
		//clean up
		if(screenCover != null)
			Destroy(screenCover.gameObject);//no longer necessary to keep this around, mostly for debugging purposes
		// Destroy takes effect at the end of the frame, so the rest of the coroutine still runs.
		Destroy (gameObject);//remove entire instance of this thing.
		
		System.GC.Collect();
		
		Singlet<GameState>.Instance.levelLoaded = true;
		// Time and sound are restored only after the level is flagged loaded.
		Time.timeScale = 1f;
		
		DarkTonic.MasterAudio.MasterAudio.MixerMuted = false;//Delay music and other sounds to prevent possible warning during pause.
		
		DarkTonic.MasterAudio.MasterAudio.TriggerNextPlaylistClip("MusicPlaylistController");
		// The ambient playlist is optional; the music controller is assumed to exist.
		if(DarkTonic.MasterAudio.PlaylistController.InstanceByName("AmbientPlaylistController", false) != null)
			DarkTonic.MasterAudio.MasterAudio.TriggerNextPlaylistClip("AmbientPlaylistController");
		
		// Unreachable in practice since the object is already being destroyed.
		loading = false;
	}
}

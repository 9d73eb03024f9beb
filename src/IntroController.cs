using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using UnityEngine.Rendering;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class IntroController : MonoBehaviour {
	public CharacterMotorMenu charMotor;
	public Behaviour[] animators;
	public CameraFade cameraFade;
	public GameObject uiCanvas;
	public AudioSource voiceOver;
	public float musicDelay;
	public float voDelay;
	public float exitAnimDelay;
	public float menuStartDelay;
	public UICameraMask cameraTransition;
	public GameObject tapToSkipText;
	public CacheFont[] fonts;

	private AsyncOperation asyncOp = null;
	private bool canSkipIntro;
	private bool asyncLoadStarted = false;
	private bool startingMenu = false;
	public bool cacheFonts = true;
	private System.Action OnShaderPrewarmComplete;
	System.Collections.IEnumerator startMenuCoroutine;

	void Awake () {
		PlayerPrefs.SetInt("screenWidth", Screen.width);
		PlayerPrefs.SetInt("screenHeight", Screen.height);
			
		//if intro has already played, allow user to tap to skip to menu
		canSkipIntro = PlayerPrefs.GetBool("introPlayed", false);

		foreach (Behaviour animator in animators) {
			animator.enabled = false;
		}

		if (tapToSkipText != null) {
			tapToSkipText.SetActive(false);
		}
		OnShaderPrewarmComplete += StartIntro;
		
		StartCoroutine(PrewarmShaders());
	}
	
	void OnDisable() {
		this.CancelInvoke();
	}
	
	void StartIntro()
	{
		if (Debug.isDebugBuild)
			Debug.Log("Starting Intro");
		
		if (canSkipIntro) {
			//enable tap to skip
			StartCoroutine(ListenForTap());
		}
		
		foreach (Behaviour animator in animators) {
			animator.enabled = true;
		}
		
		Invoke("PlayMusic", musicDelay);
		Invoke("DisallowSkip", exitAnimDelay);	//disallow skip after character moves off screen
		Invoke("PlayExit", exitAnimDelay);

		if (cameraTransition != null) {
			Invoke("PlayCameraTransition", menuStartDelay - (cameraTransition.duration + .3f));	//camera transition will overlap menu start
		}
		
		if(startingMenu && startMenuCoroutine != null) {
			StopCoroutine(startMenuCoroutine);
		}
		
		startMenuCoroutine = StartMenu(menuStartDelay);
		StartCoroutine(startMenuCoroutine);
		
		if (voiceOver != null) {
			voiceOver.PlayDelayed(voDelay);
		}
	}
	
	System.Collections.IEnumerator ListenForTap() {
		if (Debug.isDebugBuild)
			Debug.Log("ListenForTap");
		
		// give the character time to show on screen & update manager time to acquire db data packs from local or server
		yield return Yielders.Get(2.0f);

		bool skip = false;

		if (canSkipIntro && UpdateManager.IsReady()) {
			while(UpdateManager.Instance.isUpdatingDb) {
				yield return null;
			}
		}
		
		if (Debug.isDebugBuild)
			Debug.Log("Done updating DB");
		
		if (tapToSkipText != null) {	//show it after assets are updated
			tapToSkipText.SetActive(true);
		}
		
		while (canSkipIntro) {
            #if UNITY_WEBGL
            skip = Input.GetMouseButtonDown(0);
            #else
			skip = Input.touchCount > 0;
            #endif

			if (skip) {//if screen has been touched
				tapToSkipText.GetComponent<Text>().text = GameStrings.Get("LOADING");	//show "loading..." text before loading new level

				AudioSource[] sounds = FindObjectsOfType<AudioSource>();
				for(int i = 0; i < sounds.Length; i++)
					sounds[i].mute = true;

				this.CancelInvoke();	//stop all invokes
			
				if(startingMenu && startMenuCoroutine != null) {
					StopCoroutine(startMenuCoroutine);
				}
				
				if (uiCanvas != null) {		//shut off the UI
					uiCanvas.SetActive(false);
				}
				
				LoadMenu();		//call this pass so the next level loading will at lease be somewhat ready			
				if (cameraTransition != null) {
					MasterAudio.FadeAllPlaylistsToVolume(0, cameraTransition.duration);
					cameraTransition.OnEnd += OnTransitionEnd;
					cameraTransition.PlayTransition();
				} else {
					startMenuCoroutine = StartMenu();
					StartCoroutine(startMenuCoroutine);
				}
				yield break;
			}
			
			yield return null;
		}
	}

	System.Collections.IEnumerator PrewarmShaders() {
		yield return null;
		Shader.WarmupAllShaders();

		//cache fonts to reduce cycles from a font swap during game play
		//Turns out the swaps won't show anything anyway on iOS b/c there isnt enough characters
		//to fill out a texture in the first place after font swap.  Need to do a more manual setting
		//of specific fonts / glyphs to make this work
		if (!GameParameters.hasInstance) {
			GameParameters.InitDefault ();
			if(Debug.isDebugBuild) {
				Debug.Log ("IntroController: Inited GameParameters");	
			}
		}

		string language = PlayerPrefs.GetString("systemLanguage", "en");

		//reduce time by skipping caching b/c it's a huge time suck and hiccup upon loading the game
		//doesn't look like this improves things at all for those languages anyway since letters are 'drawn'
		//one character at a time
		if (cacheFonts && language != "ko" && language != "ja" && language != "ru" && !language.StartsWith("zh", System.StringComparison.Ordinal)) { // ko, ja, ru, and zh* are the largest memory consumers
			foreach (CacheFont cache in fonts) {
				if (!string.IsNullOrEmpty (cache.fontGroup)) {
					LanguageFont lang = GameFonts.Instance.Get (cache.fontGroup);
					while (GameFonts.Instance.isLoadingFonts) {
						yield return null;
					}
					if (lang != null) {
						if (lang.font != null) {
							cache.font = lang.font;	//overwrite
						}
					}				
				}
				if ( cache.font != null) {
					cache.font.RequestCharactersInTexture (cache.glyphs, cache.size, cache.style);	//yuck... this is a slow garbage heavy process
				}			
			}
		}

		if (Debug.isDebugBuild)
			Debug.Log ("Setting Curved Shader curvature");

		Shader.SetGlobalVector("_QOffset", GameParameters.Instance.worldCurveOffset);
		Shader.SetGlobalFloat("_Dist", GameParameters.Instance.worldCurveDistance);
		
		if (OnShaderPrewarmComplete != null) {
			OnShaderPrewarmComplete();
		}
	}

	System.Collections.IEnumerator LoadMenu() {
		yield return Yielders.Get(10.0f);

		asyncOp = Application.LoadLevelAsync("Menu");
		asyncOp.allowSceneActivation = false;
		asyncLoadStarted = true;
	}
	
	void PlayExit()
	{		
		canSkipIntro = false;
		charMotor.StartLevel();
	}
	
	void FadeOut()
	{
		cameraFade.FadeOut(1.0f, .3f);
	}
	
	void PlayMusic() {
		if (Debug.isDebugBuild)
			Debug.Log("PlayMusic");
		
		MasterAudio.TriggerPlaylistClip("SGPrologue");
	}
	
	void OnTransitionEnd() {
		cameraTransition.OnEnd -= OnTransitionEnd;
		startMenuCoroutine = StartMenu();
		StartCoroutine(startMenuCoroutine);
	}
	
	System.Collections.IEnumerator StartMenu(float delay = 0) {
		startingMenu = true;

		if (delay > 0.0f) {
			yield return Yielders.Get(delay);
		}

		if (UpdateManager.IsReady()) {
			while(UpdateManager.Instance.isUpdatingDb) {
				yield return null;
			}
		}

		MasterAudio.StopEverything();
		
		if (Debug.isDebugBuild) {
			Debug.Log ("Stopped all sound");
			Debug.Log ("Saving PlayerPrefs");
		}
		
		PlayerPrefs.SetInt("toMenuFrom", 0); //0 is intro, 1 is game

		PlayerPrefs.Flush();

		if (Debug.isDebugBuild)
			Debug.Log ("Finished Saving PlayerPrefs");
		
		//This shouldn't get called ever as of now, but just leaving it here for now just in case
		if (Debug.isDebugBuild)
			Debug.Log ("Cancel All Invokes");
		
		this.CancelInvoke();
		
		if (Debug.isDebugBuild)
			Debug.Log ("Starting Menu");

		if(asyncLoadStarted) {
			if(Debug.isDebugBuild) {
				Debug.Log("asyncOp load started");
			}
			asyncOp.allowSceneActivation = true;
		}
		else {
			if(Debug.isDebugBuild) {
				Debug.Log("asyncOp load has NOT started yet");
			}
			Application.LoadLevel("Menu");
		}
	}
	
	void PlayCameraTransition() {
		cameraTransition.PlayTransition();	// will show at right time, per invoke
	}

	void DisallowSkip() {
		if (tapToSkipText != null) {
			tapToSkipText.SetActive(false);
		}
		canSkipIntro = false;
	}

}

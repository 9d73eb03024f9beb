/*
 * Holds the game behind a screen cover with time frozen until the level builder and managers
 * finish pooling, then, unless the saved last flow action is 3, warms up content: additional
 * prefabs are spawned for one frame, shaders are warmed, each extra material is put on a model for
 * a frame and font glyphs are requested. Afterwards it restores time, marks the level loaded,
 * enables the player's audio listener, posts PreloadComplete and destroys itself. Pause
 * notifications and interstitial ads hold it at the start and the end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using PreviewLabs;

[System.Serializable]
public class CacheFont {
	public string fontGroup;
	public Font font;
	public int size;
	public FontStyle style;
	/// <summary>
	/// Characters requested into the font texture when cacheFonts is set.
	/// </summary>
	public string glyphs = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@#$%^&*()-_+=~`[]{}|\\:;\"'<>,.?/ ";
}

public class ObjectPreloader : MonoBehaviour {
	public Transform screenCover;
	public TextMesh progressIndicator;
	public ObstacleManager obstacleManager;
	public PickupItemManager pickupItemManager;
	public PropManager propManager;
	public PowerUpManager powerUpManager;
	public PropLayoutManager propLayoutManager;
	public GameManager gameManager;
	public GameObject[] additionalObjects;
	public bool runOnAwake = true;
	public Material[] additionalMaterials;
	public Renderer materialModel;
	public bool cacheFonts;
	public CacheFont[] fonts;
	public bool paused = false;
	public bool preloading = false;

	Camera cam;
	Transform camTrans;

	public System.Action OnComplete;

	void Awake () {
		// These notification names match the two methods at the bottom, which toggle paused.
		NotificationCenter.DefaultCenter.AddObserver(this, "PausePreloader");
		NotificationCenter.DefaultCenter.AddObserver(this, "UnpausePreloader");

		// Obstacle and pickup managers are looked up without a null check; the other managers may
		// stay null and are then skipped while waiting for pooling.
		if (obstacleManager == null) {
			obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
		}

		if (pickupItemManager == null) {
			pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();
		}

		if (propManager == null) {
			GameObject go = GameObject.FindGameObjectWithTag("PropManager");
			if (go != null) {
				propManager = go.GetComponent<PropManager>();
			}
		}

		if (powerUpManager == null) {
			GameObject go = GameObject.FindGameObjectWithTag("PowerUpManager");
			if (go != null) {
				powerUpManager = go.GetComponent<PowerUpManager>();
			}
		}

		if (gameManager == null) {
			GameObject go = GameObject.FindGameObjectWithTag("ProgressManager");
			if (go != null) {
				gameManager = go.GetComponent<GameManager>();
			}
		}

		if (propLayoutManager == null) {
			propLayoutManager = FindObjectOfType<PropLayoutManager>();
		}

		if (runOnAwake) {
			StartPreload();
		}
	}

	public void StartPreload () {
		// preloading is set in the coroutine's first step, which runs inside StartCoroutine, so a
		// second call right away is ignored.
		if (!preloading) {
			StartCoroutine(Preload());
		}
	}

	IEnumerator Preload () {
		preloading = true;

		if (cam == null) {
			GameObject go = GameObject.FindGameObjectWithTag("UICamera");
			if (go != null) {
				cam = go.camera;
			} else {
				cam = Camera.main;
				// Without a UI camera the cover and indicator go to the default layer so the main
				// camera renders them.
				screenCover.gameObject.layer = 0;
				progressIndicator.gameObject.layer = 0;
			}
		}

		camTrans = cam.transform;
		
		// Parenting at local zero makes the cover move with the camera, and it is then scaled to
		// the camera's full world-space width and height.
		transform.SetParent(camTrans, false);
		transform.localPosition = Vector3.zero;

		screenCover.localScale = new Vector3(ScreenSpace.GetWorldWidth(cam), ScreenSpace.GetWorldHeight(cam), 1);

		// Every wait below yields null, which still advances with timeScale 0, unlike a timed
		// wait.
		Time.timeScale = 0;

		int lastFlowAction = PreviewLabs.PlayerPrefs.GetInt("lastGameFlowAction");

		yield return null;

		while (paused || Singlet<AdsManager>.Instance.showingInterstitial) {
			yield return null;
		}

		while (Singlet<LevelBuilder>.Instance.pooling || obstacleManager.pooling || pickupItemManager.pooling
			|| (propManager != null && propManager.pooling) || (powerUpManager != null && powerUpManager.pooling)
			|| (gameManager != null && gameManager.pooling) || (propLayoutManager != null && propLayoutManager.pooling)) {
			yield return null;
		}

		if (Debug.isDebugBuild)
			Debug.Log("FINISHED POOLING OBJECTS");

		// skip preloading on game over
		if (lastFlowAction != 3) {
			// preload additional objects
			if (additionalObjects.Length > 0) {			
				for (int i = 0; i < additionalObjects.Length; i++) {
					// Entries are replaced by the spawned copies, which live for one frame and are
					// then destroyed.
					additionalObjects[i] = (GameObject)Instantiate(additionalObjects[i], new Vector3(0, 0, 5f), Quaternion.identity);
				}
	
				yield return null;
	
				for (int i = additionalObjects.Length - 1; i >= 0; i--) {
					Destroy(additionalObjects[i]);
				}
			}
	
			if (Debug.isDebugBuild)
				Debug.Log("FINISHED PRELOADING ADDITIONAL OBJECTS");
	
			// shaders
			if (Debug.isDebugBuild)
				Debug.Log("WARMING UP SHADERS");
	
			Shader.WarmupAllShaders();

			yield return null;
	
			// materials
			
			if (Debug.isDebugBuild)
				Debug.Log("LOADING ADDITIONAL MATERIALS");
	
			foreach (Material mat in additionalMaterials) {
				if (Debug.isDebugBuild)
					Debug.Log("Assigning Mat: " + mat.name);
				
				// materials returns a copy, so the array is changed and assigned back, one
				// material per frame.
				Material[] modelMaterials = materialModel.materials;
				modelMaterials[0] = mat;
				materialModel.materials = modelMaterials;
				yield return null;
			}

			if (cacheFonts) {
				for (int i = 0; i < fonts.Length; i++) {
					fonts[i].font.RequestCharactersInTexture(fonts[i].glyphs, fonts[i].size, fonts[i].style);
				}

				yield return null;

				LocalizedString[] ls = (LocalizedString[])FindObjectsOfType(typeof(LocalizedString));
				for (int i = 0; i < ls.Length; i++) {
					if (ls[i] != null && !string.IsNullOrEmpty(ls[i].key)) {
						Text txt = ls[i].GetComponent<Text>();
						string str = GameStrings.Get(ls[i].key);

						if (txt != null) {
							// Falls back to the Text's current content when the key has no string,
							// then requests those characters from the font group's font at the
							// Text's size and style.
							if (string.IsNullOrEmpty(str)) {
								str = txt.text;
							}

							LanguageFont lf = Singlet<GameFonts>.Instance.Get(ls[i].fontGroup);
							lf.font.RequestCharactersInTexture(str, txt.fontSize, txt.fontStyle);
						}
					}
				}

				yield return null;
			}
		}

		while (paused || Singlet<AdsManager>.Instance.showingInterstitial) {
			yield return null;
		}

		// Collects garbage from the preload while time is still frozen.
		System.GC.Collect();
	
		yield return null;

		Time.timeScale = 1;
		Singlet<GameState>.Instance.levelLoaded = true;
		GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<AudioListener>().enabled = true;

		yield return null;
	
		NotificationCenter.DefaultCenter.PostNotification(this, "PreloadComplete");

		if (Debug.isDebugBuild)
			Debug.Log("FINISHED PRELOADING!! DELETING OBJECT..");

		preloading = false;
		Destroy(gameObject);
	}

	void PausePreloader () {
		paused = true;
	}

	void UnpausePreloader () {
		paused = false;
	}
}

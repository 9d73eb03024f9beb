/*
 * Shows and hides a loading overlay that blocks input and is kept across scene loads.
 * ShowLoadingScreen turns off the touch object and the EventSystem, activates the screen and its
 * placement component, and can put a screen capture behind it at z plane 1.5, first saving the
 * capture's earlier state. HideLoadingScreen undoes each of these steps in reverse. SetObjects
 * looks up the camera, the touch object and the EventSystem on first use and caches them. OnShow
 * and OnHide let other code react.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class LoadingScreen : Singlet<LoadingScreen> {
	public GameObject screen;
	private ScreenPlacement screenPlacement;

    private bool m_showingLoadingScreen = false;
    private bool m_showingLoadingScreenBg = false;

	private GameObject touchScript;
	private GameObject eventSystem;
    public bool showingLoadingScreen { get { return m_showingLoadingScreen; } }
    public bool showingLoadingScreenBg { get { return m_showingLoadingScreenBg; } }
	
	private bool screenShotWasActive;
	private float screenShotZPlane;
	
	private Camera uiCam;
	
	void Awake(){
		// Because the object persists across scene loads, a show and its matching hide can happen
		// in different scenes.
		DontDestroyOnLoad(gameObject);
		
		if(screen != null){
			screenPlacement = screen.GetComponent<ScreenPlacement>();
		}
		
		if(screenPlacement != null){
			// Placement stays off until the screen is shown, and is turned off again on hide.
			screenPlacement.enabled = false;
		}
	}
	
	public void DisableTouch(){
		SetObjects();
		if(touchScript != null){
			touchScript.SetActive(false);
		}
		if(eventSystem != null){
			eventSystem.SetActive(false);
		}
	}
	
	public void EnableTouch(){
		SetObjects();
		if(eventSystem != null){
			eventSystem.SetActive(true);
		}
		if(touchScript != null){
			touchScript.SetActive(true);
		}
	}
	
	public void ShowLoadingScreen(bool showBackground=false){
		
		// Repeated calls are ignored until HideLoadingScreen runs, so the capture state saved
		// below is not overwritten by a second show.
		if(m_showingLoadingScreen){
			return;
		}
		m_showingLoadingScreen = true;
	
		DisableTouch();
		if(screen != null){
			screen.SetActive(true);
		}
		if(showBackground){
            // Records whether a capture was already showing, and its z plane, so HideLoadingScreen
            // can put it back.
            screenShotWasActive = ScreenCapture.Instance.isShowing;
            if (screenShotWasActive)
            {
                screenShotZPlane = ScreenCapture.Instance.GetZPlane();
            }
            ScreenCapture.Instance.ShowCapture(this.gameObject);
            ScreenCapture.Instance.SetZPlane(1.5f);

			m_showingLoadingScreenBg = true;
		}
		if(screenPlacement != null){
			screenPlacement.enabled = true;
		}
		
        if (OnShow != null)
        {
            OnShow();
        }
	}
	
	public void HideLoadingScreen(){

        if (m_showingLoadingScreen)
        {
            if (m_showingLoadingScreenBg)
            {
                // The z plane is restored only if a capture was showing before; the capture is
                // hidden for this owner either way.
                if (screenShotWasActive)
                {
                    ScreenCapture.Instance.SetZPlane(screenShotZPlane);
                }

                ScreenCapture.Instance.HideCapture(this.gameObject);
                m_showingLoadingScreenBg = false;
            }
            if (screen != null)
            {
                screen.SetActive(false);
            }

            EnableTouch();
            m_showingLoadingScreen = false;

            if (screenPlacement != null)
            {
                screenPlacement.enabled = false;
            }
        }

        // OnHide is raised on every call, including when nothing was showing.
        if (OnHide != null)
        {
            OnHide();
        }
	}
	
	private void SetObjects(){
		// Falls back to Camera.main when no object is tagged UICamera; the camera is handed to the
		// placement only if it has none yet.
		if(uiCam == null){
			GameObject uiCamObj = GameObject.FindGameObjectWithTag("UICamera");
			if(uiCamObj != null){
            	uiCam = uiCamObj.GetComponent<Camera>();
			}
		}
		if(uiCam == null){
			uiCam = Camera.main;
		}
		if(screenPlacement == null){
			screenPlacement = GetComponent<ScreenPlacement>();
		}
		if(screenPlacement != null && screenPlacement.renderingCamera == null){
			screenPlacement.renderingCamera = uiCam;
		}
		
		// Looked up once by tag and by type, then cached for later calls.
		if(touchScript == null){
			touchScript = GameObject.FindGameObjectWithTag("UserInputManager");
		}
		if(eventSystem == null){
			eventSystem = FindObjectOfType<EventSystem>().gameObject;
		}
        
	}
	
    public Action OnShow;
    public Action OnHide;
}

/*
 * Drives the level map camera from touch. Pinching changes its orthographic size within limits,
 * and a tap eases the camera back to the level map's focal point at the starting size. A
 * falling-stars transform keeps a fixed offset from the camera's half-height, with its x scale
 * following, whenever the size changes. Awake records the starting size and that offset, and later
 * steps depend on both.
 */
using UnityEngine;
using System.Collections;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;



[RequireComponent (typeof (SimpleScaleGesture))]
public class UIZoomWindow: MonoBehaviour
{	
	public LevelMap levelMap;
	public Camera levelMapCamera;
	public Transform fallingStars;
	public float minOrthoSize;
	public float maxOrthoSize;

	private SimpleScaleGesture scaleGesture;
	private TapGesture tapGesture;
	private float originalOrthoSize;
	private float fallingStarsYOffset;
	private Vector3 fallingStarsPos;
	
	void Awake () 
	{
		if (levelMapCamera == null) 
		{
			levelMapCamera = Camera.main;
		}
		scaleGesture = GetComponent <SimpleScaleGesture> ();
		// TapGesture is not required, so it may be null, and the handlers check for that.
		tapGesture = GetComponent <TapGesture> ();
		originalOrthoSize = levelMapCamera.orthographicSize;
		fallingStarsPos = fallingStars.localPosition;
		// For example, stars at y 12 with size 10 give an offset of 2, so at size 6 they sit at y
		// 8.
		fallingStarsYOffset = fallingStarsPos.y - levelMapCamera.orthographicSize;
	}
	
	void OnScale (object sender, System.EventArgs e) 
	{
		// Fingers spreading gives a delta above 1 and a factor below 1, which shrinks the size. A
		// delta of 1.1 gives 0.9.
		Zoom(2 - scaleGesture.LocalDeltaScale);
	}

	void OnEnable () 
	{
		if (scaleGesture != null) {
			scaleGesture.Scaled += OnScale;
		}

		if (tapGesture != null)
		{
			tapGesture.Tapped += HandleTapped;	
		}
	}

	private void HandleTapped (object sender, System.EventArgs e)
	{
		FocusOnPing();
	}

	void OnDisable ()
	{
		if (scaleGesture != null)
		{
			scaleGesture.Scaled -= OnScale;
		}
		if (tapGesture != null)
		{
			tapGesture.Tapped -= HandleTapped;
		}
		// Stopping the coroutine mid-move would leave focusing true, which would block every later
		// FocusOnPing, so it is reset here.
		StopAllCoroutines();
		focusing = false;
	}   
 
    public void FocusOnPing (float duration = 1)
    {
    	// If a move is already running, only its speed changes, from the next frame on.
    	focusTime = duration;
    	if (!focusing)
    	{
	    	StartCoroutine (FocusOnPingDo());
    	}
    }

    bool focusing;
    float focusTime = 1;
	IEnumerator FocusOnPingDo ()
	{
		if (levelMap == null) 
		{
			yield break;
		}

		focusing = true;

		float t = Time.deltaTime;

     	float easedTime = 0;
     	Transform levelMapCameraTrans = levelMapCamera.transform;
     	Vector3 startPoint = levelMapCameraTrans.localPosition;
		float startOrthoSize = levelMapCamera.orthographicSize;
		
		while (t < 1f) 
		{
            easedTime = Utils.Ease (t, EaseType.Out);
       		levelMapCameraTrans.localPosition = Vector3.Lerp (startPoint, levelMap.focalPoint, easedTime);
			levelMapCamera.orthographicSize = Mathf.Lerp (startOrthoSize, originalOrthoSize, easedTime);
			AdjustFallingStars ();
			
            // Progress grows by deltaTime / focusTime each frame, so a duration of 2 takes about 2
            // seconds.
            t += Time.deltaTime / focusTime;          
            yield return null;
        }

		focusing = false;
	}


    public void Zoom (float factor) 
	{
		float orthoSize = levelMapCamera.orthographicSize;
		if((factor < 1f && orthoSize > minOrthoSize) || (factor > 1f	&& orthoSize < maxOrthoSize))
		{
			// The clamp keeps one step from passing either limit.
			orthoSize = Mathf.Clamp(orthoSize * factor, minOrthoSize, maxOrthoSize);
			levelMapCamera.orthographicSize = orthoSize;			
			AdjustFallingStars ();
		}
	}

	public void AdjustFallingStars ()
	{
		fallingStars.localPosition = new Vector3 (fallingStarsPos.x, levelMapCamera.orthographicSize + fallingStarsYOffset, fallingStarsPos.z);
		fallingStars.localScale = new Vector3 (levelMapCamera.orthographicSize + fallingStarsYOffset, 5, 1);	
	}
}

/*
 * Builds a stretchable sprite progress bar from left, middle and right pieces for both background
 * and fill, each created as a child renderer in Awake. SetSize then stretches the middle pieces to
 * the requested length. SetProgress scales the fill's middle by a 0–1 fraction of that full-length
 * scale and moves the fill's right cap after it. StartProgress runs a coroutine that advances
 * progress each frame from start to end over a duration, and the pause methods toggle the ready
 * flag it waits on. An optional Animation plays appear and disappear clips.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Custom progress bar
/// Use this when you need to create similar to text width progress bar with custom sprite textures for bar and background
/// </summary>
public class UIMyProgressBar : MonoBehaviour {
	/// <summary>
	/// OnStart fires when a run begins, OnProgress on every accepted SetProgress call, and OnEnd
	/// after EndProgress's delay.
	/// </summary>
	public delegate void ProgressEvent();
	public event ProgressEvent OnStart;
	public event ProgressEvent OnProgress;
	public event ProgressEvent OnEnd;
	
	public Texture2D spriteTexture;
	public Sprite bgLeft, bgMiddle, bgRight, barLeft, barMiddle, barRight;
	/// <summary>
	/// leftOffset moves the middle pieces left and down from the left cap's right edge; rightOffset
	/// moves the right caps past the end of the middle.
	/// </summary>
	public Vector2 leftOffset, rightOffset;
	public Animation anim;
	
	private SpriteRenderer bgLeftRenderer, bgMiddleRenderer, bgRightRenderer, barLeftRenderer, barMiddleRenderer, barRightRenderer;
	private bool ready = false;
	/// <summary>
	/// middleLength is the world length the middle pieces must span, and maxScale is the x scale
	/// that stretches one middle sprite to it, so it is the fill scale at full progress.
	/// </summary>
	private float middleLength, maxScale;
	public float length = 1.0f;
	private Camera uiCam;
	private float progressStart = 0.0f, progressEnd = 1.0f, progressDuration = 1.0f, progress = 0.0f;
	private bool isInProgress;
	public float endEventDelay;
	
	/// <summary>
	/// Kept so a new start or restart can stop the previous run, and only one coroutine drives the
	/// bar.
	/// </summary>
	private IEnumerator progressCoroutine;
	
	private bool visible = false;
	
	public Transform barMiddleTransform;
	public Transform barRightTransform;
	protected Transform transform;
	
	// Use this for initialization
	void Awake () 
	{
		transform = this.gameObject.transform;
		Transform newObject = null;

		// SetSize needs this camera for its screen-to-world ratio.
		if(uiCam == null)
		{
			GameObject camGO = GameObject.FindGameObjectWithTag("UICamera");
			if(camGO == null)
				uiCam = Utils.CreateUICamera();
			else
				uiCam = camGO.GetComponent<Camera>();
		}
			
		// Sorting orders put the background middle (-4) behind its caps (-3), the fill middle and
		// right cap (-2) over the background, and the fill left cap (-1) on top.
		if(bgLeft != null)
		{
			GameObject bgLeftGO = new GameObject();	
			newObject = bgLeftGO.transform;
			newObject.parent = transform;
			newObject.localScale = Vector3.one;
			bgLeftGO.layer = gameObject.layer;
			bgLeftRenderer = bgLeftGO.AddComponent<SpriteRenderer>();
			bgLeftRenderer.sprite = bgLeft;
			bgLeftRenderer.sortingOrder = -3;
		}
		
		if(bgMiddle != null)
		{
			GameObject bgMiddleGO = new GameObject();
			newObject = bgMiddleGO.transform;
			newObject.parent = transform;
			newObject.localScale = Vector3.one;
			bgMiddleGO.layer = gameObject.layer;
			bgMiddleRenderer = bgMiddleGO.AddComponent<SpriteRenderer>();
			bgMiddleRenderer.sprite = bgMiddle;
			bgMiddleRenderer.sortingOrder = -4;
		}
		
		if(bgRight != null)
		{
			GameObject bgRightGO = new GameObject();
			newObject = bgRightGO.transform;
			newObject.parent = transform;
			newObject.localScale = Vector3.one;
			bgRightGO.layer = gameObject.layer;
			bgRightRenderer = bgRightGO.AddComponent<SpriteRenderer>();
			bgRightRenderer.sprite = bgRight;
			bgRightRenderer.sortingOrder = -3;
		}
		
		if(barLeft != null)
		{
			GameObject barLeftGO = new GameObject();
			newObject = barLeftGO.transform;
			newObject.parent = transform;
			newObject.localScale = Vector3.one;
			barLeftGO.layer = gameObject.layer;
			barLeftRenderer = barLeftGO.AddComponent<SpriteRenderer>();
			barLeftRenderer.sprite = barLeft;
			barLeftRenderer.sortingOrder = -1;
		}

		// Created even without a sprite, because SetProgress always scales barMiddleTransform.
		GameObject barMiddleGO = new GameObject();
		barMiddleTransform = barMiddleGO.transform;
		barMiddleTransform.parent = this.transform;
		barMiddleTransform.localScale = Vector3.one;
		barMiddleGO.layer = gameObject.layer;
		barMiddleRenderer = barMiddleGO.AddComponent<SpriteRenderer>();
		barMiddleRenderer.sprite = barMiddle;
		barMiddleRenderer.sortingOrder = -2;

		if(barRight != null)
		{
			GameObject barRightGO = new GameObject();
			barRightTransform = barRightGO.transform;
			barRightTransform.parent = this.transform;
			barRightTransform.localScale = Vector3.one;
			barRightGO.layer = gameObject.layer;
			barRightRenderer = barRightGO.AddComponent<SpriteRenderer>();
			barRightRenderer.sprite = barRight;
			barRightRenderer.sortingOrder = -2;
		}

		if(anim == null)
			anim = GetComponent<Animation>();
		
		// SetSize reads all six sprites and renderers, so every sprite must be assigned before
		// Awake.
		SetSize(length);
		
		ready = true;	
	}

	/// <summary>
	/// Increase or decrease size of progress bar
	/// </summary>
	public void SetSize(float size)
	{		
		float sizeRatio = ScreenSpace.GetScreenToWorldRatio(uiCam);
		float bgSize = (size / ScreenSpace.pixelsToUnits) * sizeRatio;
		
		// A size from 0 to 3 is read as a multiple of ScreenSpace.width; anything else is pixels
		// converted to world units. For example, 0.5 gives half the width and 300 gives 300
		// pixels.
		if(size >= 0 && size <= 3)
		{
			bgSize = size * ScreenSpace.width; 
		}
		
		// The length left for the middle is the bar length minus both caps, adjusted by the
		// offsets. With a ratio of 1, a 2.0 bar and caps totalling 0.4 leaves 1.6, and with a
		// 0.2-wide middle sprite maxScale becomes 8.
		middleLength = bgSize - (bgLeft.rect.width + bgRight.rect.width) / ScreenSpace.pixelsToUnits * sizeRatio + (leftOffset.x - rightOffset.x) * sizeRatio; 
		
		maxScale = middleLength / (bgMiddle.rect.width / ScreenSpace.pixelsToUnits * sizeRatio);
		
		//Transform localPositions are in parent's coordinate system
		bgLeftRenderer.transform.localPosition = barLeftRenderer.transform.localPosition = Vector3.zero;
		
		bgMiddleRenderer.transform.localPosition = barMiddleTransform.localPosition = new Vector3(bgLeft.bounds.max.x - leftOffset.x, -leftOffset.y); 

		bgMiddleRenderer.transform.localScale = barMiddleTransform.localScale = new Vector3(maxScale, 1.0f, 1.0f);	
		// The right caps go at the end of the stretched middle, so the background and the full
		// fill end together.
		bgRightRenderer.transform.localPosition = barRightRenderer.transform.localPosition =  new Vector3(bgMiddleRenderer.transform.localPosition.x + (bgMiddle.bounds.max.x - bgMiddle.bounds.min.x) * maxScale + rightOffset.x, bgMiddleRenderer.transform.localPosition.y + rightOffset.y); 
	}
	
	/// <summary>
	/// Scales the middle part of progress bar to set value, value is in range from 0 to 1
	/// </summary>
	public void SetProgress(float progressAmount = 0)
	{
		// Out-of-range values are dropped without updating the bar or firing OnProgress.
		if(progressAmount < 0f || progressAmount > 1f)
			return;
		
		progress = progressAmount;
		
		// For example, with maxScale 8 a progress of 0.25 scales the fill middle to 2, and the
		// right cap moves to two middle-sprite widths past its start.
		float middleScale = progress * maxScale;
		
		barMiddleTransform.localScale = new Vector3(middleScale, 1.0f, 1.0f);
		barRightTransform.localPosition = new Vector3(barMiddleTransform.localPosition.x + (barMiddle.bounds.max.x - barMiddle.bounds.min.x) * middleScale + rightOffset.x, barMiddleTransform.localPosition.y + rightOffset.y);

		FireProgressEvent();
	}
	
	public void SetProgress(float timePast, float duration)
	{
		// Converts elapsed time to a fraction, so 1.5 of 3 seconds gives 0.5; a time past the
		// duration gives more than 1 and is ignored.
		SetProgress(1f / duration * timePast);
	}
	
	public float GetProgress()
	{
		return progress;
	}
	
	/// <summary>
	/// Adds value to current progress value without updating the bar, value is in range from 0 to 1
	/// </summary>
	public void IncreaseProgress(float progressAmount = 0)
	{
		// The coroutine reads this field every frame, so an increase during a run moves the run
		// forward.
		progress += progressAmount;
	}

	/// <summary>
	/// Scales the middle part of progress bar from current value to end value using duration time in seconds
	/// </summary>
	public void StartProgress(float start = 0, float end = 1, float duration = 1)
	{				
		// The appear clip plays only when the bar is hidden, so repeated starts do not replay it.
		if(anim != null && !visible)
		{
			anim.Play("progressBarAppear", PlayMode.StopAll);
			visible = true;			
		}
		
		progressStart = start;
		progressEnd = end;
		progressDuration = duration;

		if(progressCoroutine!=null)
		{
			StopCoroutine(progressCoroutine);
		}

		progressCoroutine = Progress();
		StartCoroutine(progressCoroutine);
	}
	
	public void RestartProgress()
	{
		// Also lifts a pause, and reruns with the stored start, end and duration without playing
		// the appear clip.
		ready = true;

		if(progressCoroutine != null)
		{
			StopCoroutine(progressCoroutine);
		}

		progressCoroutine = Progress();
		StartCoroutine(progressCoroutine);
	}

	
	private IEnumerator Progress()
	{
		// This is the rate per second; for example, 0 to 1 over 2 seconds gives 0.5, which adds
		// about 0.008 per frame at 60 fps.
		float step = (progressEnd - progressStart) / progressDuration;
		progress = progressStart;
		
		FireStartEvent();
		isInProgress = true;
		
		while(true)
		{
			// While paused, the coroutine waits a frame at a time without moving progress.
			if(!ready)
			{
				yield return null;
			}			
			else if(((step < 0f && progress > progressEnd) || (step > 0f && progress < progressEnd)))
			{
				// Scaling by deltaTime makes the run last about progressDuration seconds whatever
				// the frame rate.
				progress += step * Time.deltaTime;
				SetProgress(progress);
				
				yield return null;
			}
			else 
			{
				// Reached once progress meets or passes the end, or on the first frame when start
				// equals end, since the step is then 0.
				EndProgress(endEventDelay);
				yield break;
			}
		}
	}
	
	public void StopProgress()
	{
		// Stops without firing OnEnd or playing the disappear clip.
		isInProgress = false;

		if(progressCoroutine != null)
			StopCoroutine(progressCoroutine);
	}
	
	private void FireStartEvent()
	{
		if(OnStart != null)
			OnStart();
	}
	
	private void FireProgressEvent()
	{
		if(OnProgress != null)
			OnProgress();
	}
	
	private void FireEndEvent()
	{
		if(OnEnd != null)
			OnEnd();
	}
	
	public void EndProgress(float delayEvent = 0)
	{
		isInProgress = false;
		
		if(anim != null && visible)
		{
			anim.Play("progressBarDisappear", PlayMode.StopAll);
			visible = false;			
		}
		
		// FireEndEvent is invoked by name after the delay, and OnDisable cancels it if the object
		// is disabled first.
		Invoke("FireEndEvent", delayEvent);
	}
	
	public void PauseProgress()
	{
		ready = false;
	}
	
	public void ResumeProgress()
	{
		ready = true;
	}
	
	public bool IsInProgress
	{
		// Reports false while the bar is paused, even mid-run.
		get { return isInProgress && ready; }
	}
	
	
	void OnDisable()
	{
		// Drops a pending delayed OnEnd so it cannot fire after the bar is disabled.
		CancelInvoke();
	}
}

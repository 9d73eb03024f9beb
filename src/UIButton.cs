/*
 * Turns touch gestures on this object's collider into a press-and-release button that shrinks
 * while held and grows back afterwards. Awake caches the transform, its starting scale and the
 * three gesture components. OnEnable and OnDisable add and remove the gesture handlers and reset
 * the scale. A press arms the releasedInsideButton flag and calls OnPress, and a pan that leaves
 * the collider clears the flag, so a later release skips OnRelease. Subclasses give the button its
 * action by overriding OnPress and OnRelease.
 */
using UnityEngine;
using System.Collections;

using TouchScript;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using TouchScript.Hit;

[RequireComponent(typeof(PressGesture))]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(SimplePanGesture))]
[RequireComponent(typeof(ReleaseGesture))]
public class UIButton : UIItem {

	#region public vars
	public bool scaleButtonOnPress = true;
	public float pressScale = 0.85f;
	public float scaleIncrement = 0.09f;
	#endregion

	#region private vars
	bool releasedInsideButton;
	Transform trans;
	/// <summary>
	/// Captured once in Awake, before any press scaling, so it stays the rest size that OnEnable,
	/// OnDisable and a release restore.
	/// </summary>
	Vector3 originalScale;
	PressGesture press;
	SimplePanGesture pan;
	ReleaseGesture release;
	/// <summary>
	/// Holds the running scale animation so a new press, release or drag-off can stop it first;
	/// otherwise two coroutines would push the scale in opposite directions.
	/// </summary>
	IEnumerator scaleButtonCoroutine;
	#endregion

	#region methods
	protected virtual void Awake()
	{
		trans = transform;
		originalScale = trans.localScale;

		press = GetComponent<PressGesture>();
		pan = GetComponent<SimplePanGesture>();
		release = GetComponent<ReleaseGesture>();
	}

	protected virtual void OnEnable()
	{
		trans.localScale = originalScale;

		press.Pressed += PressedHandler;
		release.Released += ReleasedHandler;
		pan.Panned += PanHandler;
	}
	
	protected virtual void OnDisable()
	{
		trans.localScale = originalScale;

		if (press != null)
			press.Pressed -= PressedHandler;
		
		if (release != null)
			release.Released -= ReleasedHandler;
		
		if (pan != null)
			pan.Panned -= PanHandler;
	}
	
	protected virtual void PressedHandler(object sender, System.EventArgs e)
	{
		releasedInsideButton = true;
		if (scaleButtonOnPress) {
			if (scaleButtonCoroutine != null)
				StopCoroutine(scaleButtonCoroutine);
			scaleButtonCoroutine = ScaleButton(pressScale);
			StartCoroutine(scaleButtonCoroutine);
		}
		OnPress();
	}
	
	protected virtual void ReleasedHandler(object sender, System.EventArgs e)
	{
		if (releasedInsideButton) {
			if (scaleButtonOnPress) {
				if (scaleButtonCoroutine != null)
					StopCoroutine(scaleButtonCoroutine);
				// Restores using only the x component, because ScaleButton scales all axes
				// equally; a non-uniform rest scale comes back with every axis equal to its x.
				scaleButtonCoroutine = ScaleButton(originalScale.x);
				StartCoroutine(scaleButtonCoroutine);
			}
			OnRelease();
			releasedInsideButton = false;
		} else {
			if (Debug.isDebugBuild)
				Debug.Log("RELEASED OUTSIDE");
		}
	}
	
	protected virtual void PanHandler(object sender, System.EventArgs e)
	{
		if (releasedInsideButton) {
			SimplePanGesture gesture = (SimplePanGesture) sender;
			ITouchHit hit;
			// Clears the flag when the pan point hits nothing or hits another transform, such as
			// after dragging off the button edge, so lifting the finger then does not count as a
			// click.
			if (!TouchManager.Instance.GetHitTarget(gesture.ScreenPosition, out hit) || hit.Transform != gesture.transform) {
				if (scaleButtonOnPress) {
					if (scaleButtonCoroutine != null)
						StopCoroutine(scaleButtonCoroutine);
					scaleButtonCoroutine = ScaleButton(originalScale.x);
					StartCoroutine(scaleButtonCoroutine);
				}
				releasedInsideButton = false;
			}
		}
	}
	
	protected IEnumerator ScaleButton(float scale)
	{
		// Steps by scaleIncrement each frame and then snaps to the exact target, because the steps
		// overshoot: going from 1.0 to 0.85 by 0.09 gives 0.91, then 0.82, then the snap to 0.85.
		if (trans.localScale.x > scale) {
			while (trans.localScale.x > scale) {
				trans.localScale -= new Vector3(scaleIncrement, scaleIncrement, scaleIncrement);
				yield return null;
			}
		} else {
			while (trans.localScale.x < scale) {
				trans.localScale += new Vector3(scaleIncrement, scaleIncrement, scaleIncrement);
				yield return null;
			}
		}
		
		trans.localScale = new Vector3(scale, scale, scale);
	}
	#endregion

	#region virtual methods
	protected virtual void OnRelease()
	{
		if (Debug.isDebugBuild)
			Debug.Log("OnRelease must be overriden in the deriving class");
	}
	
	protected virtual void OnPress()
	{
		if (Debug.isDebugBuild)
			Debug.Log("OnPress must be overriden in the deriving class");
	}
	#endregion
	
	
}

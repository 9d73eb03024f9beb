/*
 * Flies a UI element to a local destination over one second while its scale ping-pongs up to
 * `scale` times its authored size. When the move ends it spawns a splash effect at its position
 * and the object is destroyed. Awake stores the authored scale and sets the scale to one until
 * Animate restores it.
 */
using UnityEngine;

public class UIReviveAnimator : MonoBehaviour
{
	public Vector3 destination;

	[HideInInspector]
	public Vector3 startScale;

	public float scale = 2f;
	
	void Awake()
	{
		startScale = transform.localScale;
		transform.localScale = Vector3.one;
	}

	void OnDisable()
	{
		CancelInvoke();
	}

	public void Animate()
	{
		transform.localScale = startScale;

		LeanTween.moveLocal(gameObject, destination, 1.0f).setEase(LeanTweenType.easeInCubic).setDestroyOnComplete(true).setOnComplete(PlayFx);
		LeanTween.scale(gameObject, startScale * scale, 0.5f).setLoopPingPong();
	}

	public void Animate(float delay)
	{
		// Invoking by name runs the parameterless overload after the delay; OnDisable cancels it
		// if the object is disabled first.
		Invoke("Animate", delay);
	}
	
	public void PlayFx()
	{
		GameObject fx = (GameObject) Instantiate(Resources.Load("FX/starSplashFX"), transform.position, Quaternion.identity);
		if (fx != null)
		{
			fx.layer = LayerMask.NameToLayer("UI");
		}
	}
}

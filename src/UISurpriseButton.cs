/*
 * A surprise star that pops on release, spawns its hidden item 0.1 s later and posts
 * OnSurpriseItemRevealed. OnSurpriseReady resets it: it picks one of two idle animations with even
 * odds, starts it at a random point, re-enables the collider and hides the reveal effect.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class UISurpriseButton : UIButton
{
	public GameObject revealFX;
	public int itemIndex;
	
	public GameObject buttonItem;
	private Transform thisTransform;
	private Animation thisAnimation;

	void Start ()
	{
		thisTransform = transform;
		thisAnimation = animation;
		
		if (revealFX != null)
			revealFX.SetActive(false);
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSurpriseReady");
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		CancelInvoke();
	}
	
	protected override void OnRelease()
	{
		// The collider stays off until OnSurpriseReady, so the star cannot be released again
		// before then.
		collider.enabled = false;
		thisAnimation.Play("surpriseStarPop");

		if (MasterAudio.SoundsReady)
			MasterAudio.PlaySoundAndForget("surprisePop", 0.7f, Random.Range(0.8f, 1.3f));
		
		Invoke("RevealButtonItem", 0.1f);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSurpriseItemRevealed");
	}
	
	public void RevealButtonItem()
	{
		if (revealFX != null)
			revealFX.SetActive(true);
		
		if (buttonItem != null)
		{
			// buttonItem is replaced by its spawned copy, so any later reveal clones that copy.
			buttonItem = (GameObject) Instantiate(buttonItem, thisTransform.position, Quaternion.identity);
			buttonItem.GetComponentInChildren<Animator>().SetTrigger("surpriseEnter");
		}
	}
	
	public void OnSurpriseReady()
	{
		string idle = "surpriseStarIdle1";
		if (Random.Range(0, 2) == 0)
			idle = "surpriseStarIdle2";

		thisAnimation[idle].normalizedTime = Random.Range(0f ,1f);
		thisAnimation.Play(idle);
		
		collider.enabled = true;
		
		if (revealFX != null)
			revealFX.SetActive(false);
	}
}

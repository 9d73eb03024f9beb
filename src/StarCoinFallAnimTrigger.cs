/*
 * Plays a falling-then-floating animation on a star coin when the player comes within range or the
 * level ends, and stops its dust effect once the coin is picked up. Start wires these events, and
 * OnEnable rewinds every clip and re-arms the distance trigger so the object can be shown again.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PlayerDistanceTrigger))]
public class StarCoinFallAnimTrigger : MonoBehaviour
{
	public Animation anim;
	public PlayerDistanceTrigger playerDistanceTrigger;
	public PickupItem pickupItem;
	public ParticleSystem dustFX;

	private void Start()
	{
		if (this.anim == null)
		{
			this.anim = this.animation;
		}
		if (this.playerDistanceTrigger == null)
		{
			this.playerDistanceTrigger = base.GetComponent<PlayerDistanceTrigger>();
		}
		this.playerDistanceTrigger.Triggered += delegate
		{
			this.AnimateObject();
		};
		if (this.dustFX != null)
		{
			this.pickupItem.PickedUp += delegate
			{
				this.dustFX.emissionRate = 0f;
			};
		}
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
	}

	private void AnimateObject()
	{
		this.anim.Play("starCoinFalling");
		this.anim.PlayQueued("starCoinFloat");
		// Disabling the distance trigger stops it firing the animation again; OnEnable turns it
		// back on.
		this.playerDistanceTrigger.enabled = false;
	}

	private void OnEnable()
	{
		if (this.anim == null)
		{
			this.anim = this.animation;
		}
		if (this.playerDistanceTrigger == null)
		{
			this.playerDistanceTrigger = base.GetComponent<PlayerDistanceTrigger>();
		}
		this.playerDistanceTrigger.enabled = true;
		foreach (AnimationState item in this.anim)
		{
			item.normalizedTime = 0f;
		}
		// A random start between 0 and 0.1 of the clip staggers the fall between coins.
		this.anim["starCoinFalling"].normalizedTime = UnityEngine.Random.Range(0f, 0.1f);
	}

	private void OnLevelEnd()
	{
		this.AnimateObject();
	}
}

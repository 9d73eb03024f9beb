/*
 * Runs a sinking hazard through the StruggleMiniGame on the same object. A running player without
 * Speed or Stomp who enters spends an active shield or ends a sync move instead; otherwise they
 * start sinking and the struggle begins. The struggle's start event runs a coroutine that drops
 * one star every 1/starDrainRate seconds while stars remain; recover and fail stop it and clear
 * sinking. A shield weapon touching the trigger, or a ShieldActive notification during a sink,
 * ends the hazard.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(StruggleMiniGame))]
public class SinkTrigger : MonoBehaviour
{
	public StruggleMiniGame struggleMiniGame;
	public Obstacle obstacle;
	public float starDrainRate = 2f;

	CharacterMotor playerMotor;
	bool triggered;
	PickupItemManager pickupItemManager;

	void Awake()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		if(struggleMiniGame == null) struggleMiniGame = GetComponent<StruggleMiniGame>();
		pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();
		NotificationCenter.DefaultCenter.AddObserver(this,"OnRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this,"ShieldActive");

	}

	void OnEnable()
	{
		triggered = false;
		// Handlers are added on enable and removed on disable, so a pooled trigger never holds
		// duplicate subscriptions.
		struggleMiniGame.OnStruggleStart += HandleOnStruggleStart;
		struggleMiniGame.OnFail += HandleOnFail;
		struggleMiniGame.OnRecover += HandleOnRecover;
	}

	void OnDisable()
	{
		struggleMiniGame.OnStruggleStart -= HandleOnStruggleStart;
		struggleMiniGame.OnFail -= HandleOnFail;
		struggleMiniGame.OnRecover -= HandleOnRecover;
	}

	void HandleOnRecover(bool arg = true)
	{
		if(Debug.isDebugBuild) Debug.Log("Recover from Sink");
		StopAllCoroutines();
		playerMotor.state.sinking = false;
		if(Debug.isDebugBuild) Debug.Log("SINKING STATE AFTER RECOVER: " + playerMotor.state.sinking);
	}
	void HandleOnFail()
	{
		if(Debug.isDebugBuild) Debug.Log("Fail Sink");
		StopAllCoroutines();
		playerMotor.state.sinking = false;
	}
	void HandleOnStruggleStart()
	{
		if(Debug.isDebugBuild) Debug.Log("Start Sink");
		// An active Stomp cancels the struggle at once, before any star is drained.
		if(playerMotor.powerUpper.IsPowerActive(ItemType.Stomp))
		{
			struggleMiniGame.StopStruggle();
			playerMotor.state.sinking = false;
			return;
		}
		StopAllCoroutines();
		StartCoroutine(DrainStars());
	}

	void OnRespawn()
	{
		// Clears triggered so the hazard can catch the player again after respawn.
		triggered = false;
	}

	void ShieldActive()
	{
		if(triggered && playerMotor.state.sinking) struggleMiniGame.StopStruggle();
	}

	IEnumerator DrainStars()
	{
		// At the default 2 per second a star leaves every 0.5 s, so 6 stars are gone by 2.5 s.
		float intervals = 1f/starDrainRate;
		int rate = 1;
		while(Singlet<GameState>.Instance.playStats.stars > 0)
		{
			// Each released pickup pops out one unit above the trigger, turned to a random
			// heading.
			Transform[] newItems = pickupItemManager.Release(transform.position + Vector3.up, rate, Vector3.zero);
			Singlet<GameState>.Instance.RemoveStar(rate);
			for(int i = 0; i < newItems.Length; i++)
			{
				newItems[i].Rotate(new Vector3(0f,Random.Range(0,360),0f));
				Animation anim = newItems[i].GetComponentInChildren<Animation>();
				if(anim != null) anim.Play("starCoinPopOut");
			}
			yield return Yielders.Get(intervals);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(!triggered)
		{
			// A shield weapon touching the trigger spends the shield and uses up the trigger.
			if(other.CompareTag("PlayerWeapon"))
			{
				WeaponTrigger weaponTrigger = other.GetComponent<WeaponTrigger>();
				if(weaponTrigger != null && weaponTrigger.weaponType == WeaponType.Shield)
				{
					((PowerUpShield)playerMotor.powerUpper.GetPowerUp(ItemType.Shield)).Deactivate(true, 0.5f);
					triggered = true;
					return;
				}
			}
			if(other.CompareTag("Player") && !playerMotor.state.dead && playerMotor.state.running)
			{
				// With Speed or Stomp active the player passes unharmed, but triggered is still
				// set below.
				if(!playerMotor.powerUpper.IsPowerActive(ItemType.Speed,ItemType.Stomp))
				{
					PowerUpShield powerUp = (PowerUpShield)playerMotor.powerUpper.GetPowerUp(ItemType.Shield);
					if(powerUp.isActive) powerUp.Deactivate(true,0.5f);
					else
					{
						if(playerMotor.state.syncMoveActive) playerMotor.EndSyncMove(true);
						else
						{
							if(Debug.isDebugBuild) Debug.Log("STARTING Sinking");
							playerMotor.state.sinking = true;
							struggleMiniGame.StartStruggle();
						}
					}
				}
				// Any player entry uses up the trigger until the next enable or respawn.
				triggered = true;
			}
		}
	}
}

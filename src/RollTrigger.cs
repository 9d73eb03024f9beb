/*
 * Push-out variant that rolls the player under a wall while they stay inside it. On the first
 * qualifying stay it queues the pushOut tween and flags the roll. The tween's start callback
 * disables the wall collider and enables a feet weapon, its end callback clears the roll, and the
 * next landing makes the player lie down. Later stays resolve the roll by Speed, invulnerability
 * or a vault animation. OnEnable, respawn and minigame end re-enable the wall collider.
 */
using UnityEngine;

public class RollTrigger : PushOutTrigger
{
	public Collider theWallCollider;

	protected override void OnEnable()
	{
		base.OnEnable();
		theWallCollider.enabled = true;
		// Must follow base.OnEnable, whose Reset clears OnPassthrough; the handler removes itself,
		// so it runs at most once per enable.
		OnPassthrough += HandleOnPassthrough;
	}

	protected override void OnRespawn()
	{
		base.OnRespawn();
		theWallCollider.enabled = true;
	}

	protected override void OnMinigameEnd()
	{
		base.OnMinigameEnd();
		theWallCollider.enabled = true;
	}

	public override void PushoutToTarget()
	{
		ResetRoll();
		base.PushoutToTarget();
	}

	/// <summary>
	/// Left empty so the base entry logic never runs; all handling is in OnTriggerStay.
	/// </summary>
	protected override void OnTriggerEnter(){}

	void OnTriggerStay()
	{
		if(!pushingOut && playerMotor.state.running && !playerMotor.state.syncMoveActive && !playerMotor.state.miniGameActive && !playerMotor.state.dead)
		{
			// Starts only when grounded or invulnerable; the shield hook turns a shield starting
			// to deactivate into a jump.
			if(!triggered && (playerMotor.state.invulnerable || playerMotor.controller.isGrounded))
			{
				if(playerMotor.powerUpper.IsPowerActive(ItemType.Shield)) playerMotor.powerUpper.GetPowerUp(ItemType.Shield).OnStartToDeactivate += OnShieldDeactivate;
				playerMotor.tweenManager.Add(new Tween("pushOut",target,EaseType.Out,0.375f,TweenTrigger.None,StartRoll,EndRoll),false);
				playerMotor.state.rollActive = true;
				playerMotor.OnLand += LieDown;
				triggered = true;
			}
			if(triggered && !pushingOut)
			{
				if(playerMotor.powerUpper.IsPowerActive(ItemType.Speed))
				{
					PushoutToTarget();
				}
				else if(playerMotor.state.invulnerable)
				{
					// Invulnerable mid-jump cancels the roll instead of pushing out.
					if(playerMotor.state.jumping || playerMotor.state.jump) ResetRoll();
					else
					{
						theWallCollider.enabled = false;
						PushoutToTarget();
						playerMotor.SetAnimBool(HashIDs.roll,true,true);
					}
				}
				else if(playerMotor.animator.GetBool(HashIDs.quickVault) || playerMotor.animator.GetBool(HashIDs.quickerVault))
				{
					playerMotor.state.jump = true;
					pushingOut = true;
				}
			}
		}
	}
	/// <summary>
	/// Unsubscribes itself, blocks further roll handling through pushingOut, then jumps.
	/// </summary>
	void OnShieldDeactivate()
	{
		playerMotor.powerUpper.GetPowerUp(ItemType.Shield).OnStartToDeactivate -= OnShieldDeactivate;
		pushingOut = true;
		playerMotor.Jump();
	}

	protected void HandleOnPassthrough(PushOutTrigger pushoutTrigger)
	{
		OnPassthrough -= HandleOnPassthrough;
		if(playerMotor.powerUpper.IsPowerActive(ItemType.Speed)) PushoutToTarget();
		else pushingOut = false;
	}
	public void StartRoll()
	{
		// Dropping the wall collider at roll start lets the player pass under it.
		theWallCollider.enabled = false;
		playerMotor.EnableWeapon(new Vector3(0f,0.4f,1f), 0f,WeaponType.Feet,0f);
	}
	public void EndRoll()
	{
		playerMotor.state.rollActive = false;
		playerMotor.SetAnimBool(HashIDs.roll,false,true);
	}
	public void LieDown()
	{
		playerMotor.OnLand -= LieDown;
		playerMotor.LieDown(0.5f);
	}
	public void ResetRoll()
	{
		playerMotor.state.rollActive = false;
		// Removing a handler that was never added leaves a C# event unchanged, so this is harmless
		// when no shield hook was set.
		playerMotor.powerUpper.GetPowerUp(ItemType.Shield).OnStartToDeactivate -= OnShieldDeactivate;
		playerMotor.tweenManager.Remove("pushOut");
		playerMotor.OnLand -= LieDown;
	}
}

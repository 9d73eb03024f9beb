/*
 * Starts or cancels a vault tween on the player motor. A cancel trigger clears vaultActive and
 * stops the vault tween on entry. Otherwise, while the player stays inside, is grounded, has
 * vaulting enabled and is not in a sync move, a vault tween along targetPoint is queued once.
 * Respawn and enable re-arm it.
 */
using System;
using UnityEngine;

public class VaultTrigger : MonoBehaviour
{
	public CharacterMotor playerMotor;

	public Transform[] targetPoint;

	public bool cancelVault;

	private bool triggered;

	public float animContactTime = 1f;

	private void Start()
	{
		this.playerMotor = Singlet<GameState>.Instance.playerMotor;
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
	}

	private void OnEnable()
	{
		this.triggered = false;
	}

	private void OnTriggerEnter()
	{
		if (this.triggered)
		{
			return;
		}
		if (this.cancelVault)
		{
			this.playerMotor.state.vaultActive = false;
			this.playerMotor.tweenManager.StopTween("vault");
			this.triggered = true;
		}
	}

	private void OnTriggerStay()
	{
		if (this.triggered || this.cancelVault || !this.playerMotor.state.vaultEnabled || this.targetPoint == null || this.playerMotor.state.syncMoveActive || !this.playerMotor.controller.isGrounded)
		{
			return;
		}
		this.playerMotor.state.vaultActive = true;
		if (this.playerMotor.state.wallRunActive)
		{
			// During a wall run the vault is inserted at the front of the queue, and its end
			// callback clears vaultActive.
			this.playerMotor.tweenManager.Insert(new Tween("vault", this.targetPoint, EaseType.Out, this.animContactTime, TweenTrigger.None, null, new Action(() => this.playerMotor.state.vaultActive = false)), 0, false);
			if (this.playerMotor.tweenManager.tweenQueue.Count > 1)
			{
				// The tween that was at the front now waits for the vault to end, and its start
				// puts the player back onto the wall.
				this.playerMotor.tweenManager.tweenQueue[1].tweenStartTrigger = TweenTrigger.OnTweenEnded;
				this.playerMotor.tweenManager.tweenQueue[1].OnStart += new Action(this.JumpToWall);
			}
		}
		else
		{
			// Outside a wall run the vault is appended to the queue, turns on a feet weapon as it
			// starts and clears vertical motion when it ends.
			Tween tween = new Tween("vault", this.targetPoint, EaseType.Out, this.animContactTime, TweenTrigger.None, new Action(this.OnVaultStart), new Action(this.OnVaultEnd));
			this.playerMotor.tweenManager.Add(tween, false);
		}
		this.triggered = true;
	}

	public void OnVaultStart()
	{
		this.playerMotor.EnableWeapon(new Vector3(0f, 0.4f, 1f), 0f, WeaponType.Feet, 0.5f);
	}

	private void OnVaultEnd()
	{
		this.ResetVerticalMovement();
	}

	private void ResetVerticalMovement()
	{
		// Keeps the horizontal direction but drops any vertical speed left over from the vault.
		Vector3 directionVector = this.playerMotor.directionVector;
		this.playerMotor.directionVector = new Vector3(directionVector.x, 0f, directionVector.z);
		this.playerMotor.state.vaultActive = false;
	}

	private void OnRespawn()
	{
		this.triggered = false;
	}

	private void JumpToWall()
	{
		this.playerMotor.state.wallRunActive = true;
		this.playerMotor.animator.SetBool(HashIDs.jumping, true);
	}
}

/*
 * Runs a tap-to-escape struggle on the player. StartStruggle launches a coroutine that clones the
 * motor state, overrides movement flags, optionally pulls the player toward a destination point,
 * then raises a fail amount each frame while OnTap notifications push it back down. Reaching zero
 * calls Recover, which restores the cloned state and grants a short speed power. Timing out, or a
 * full fail amount with failAtDestinationPoint set, calls Fail, which kills the player.
 * StopStruggle, a SpeedActive or StopStruggle notification, or a speed power already active at the
 * start ends it through Recover without the speed reward.
 */
using System;
using System.Collections;
using UnityEngine;

public class StruggleMiniGame : MonoBehaviour
{
	public bool failAtDestinationPoint;

	public Transform destinationPoint;

	/// <summary>
	/// Seconds of game time before an automatic fail; zero or less turns the timeout off.
	/// </summary>
	public float failTime;

	public string animStateName;

	public float failAmount;

	/// <summary>
	/// Fraction of the climb toward the destination used for the opening pull, and the fail amount
	/// the struggle starts from.
	/// </summary>
	public float initFailAmount = 0.2f;

	/// <summary>
	/// Rise of failAmount per second; for example 0.25 from a start of 0.2 reaches 1 in 3.2 seconds
	/// without taps.
	/// </summary>
	public float failSpeed = 0.25f;

	/// <summary>
	/// Drop of failAmount per tap, scaled by that frame's deltaTime, and also the speed of the
	/// opening pull.
	/// </summary>
	public float recoverSpeed = 4f;

	public float recoverDuration = 1f;

	/// <summary>
	/// A value below zero plays no tutorial; it is copied in Awake because Struggle may increment
	/// it.
	/// </summary>
	public int tutorialId = -1;

	public bool disableCharacterController;

	public bool disableRun;

	public bool disableJump;

	public bool disableLaneChange;

	public bool disableDodgeDown;

	public bool disableShooting;

	public bool disableSyncMove;

	public Transform tapFx;

	/// <summary>
	/// The first struggle replaces the tapFx prefab reference with its instance; this flag stops
	/// the instance from being cloned again.
	/// </summary>
	private bool tapFXInstanced;

	private int originalTutorialId;

	private CharacterMotor playerMotor;

	private Transform playerTrans;

	private PlayerState originalState;

	private Vector3 playerPos;

	private bool struggling;

	public Action<bool> OnRecover;

	public Action OnFail;

	public Action OnStruggle;

	public Action OnStruggleStart;

	private GameState gameState;

	private void Awake()
	{
		this.gameState = Singlet<GameState>.Instance;
		this.playerMotor = this.gameState.playerMotor;
		this.playerTrans = this.playerMotor.transform;
		NotificationCenter.DefaultCenter.AddObserver(this, "SpeedActive");
		NotificationCenter.DefaultCenter.AddObserver(this, "StopStruggle");
		this.originalTutorialId = this.tutorialId;
	}

	public void StartStruggle()
	{
		// Guards against running two struggle coroutines at once.
		if (this.struggling)
		{
			return;
		}
		base.StartCoroutine(this.Struggle());
	}

	public void StopStruggle()
	{
		if (!this.struggling)
		{
			return;
		}
		// The stored position is the destination's x and z at the player's starting height.
		if (this.failAtDestinationPoint)
		{
			this.playerTrans.position = this.playerPos;
		}
		this.struggling = false;
		this.Recover(false);
	}

	private IEnumerator Struggle()
	{
		this.struggling = true;
		if (this.playerMotor.state.syncMoveActive && this.disableSyncMove)
		{
			this.playerMotor.EndSyncMove(false);
		}
		// The state is cloned before the speed check and the overrides so Recover and Fail can
		// restore it wholesale; an active speed power cancels the struggle before it is changed.
		this.originalState = (PlayerState)this.playerMotor.state.Clone();
		if (this.playerMotor.powerUpper.IsSpeedActive())
		{
			this.StopStruggle();
			yield break;
		}
		if (!string.IsNullOrEmpty(this.animStateName))
		{
			this.playerMotor.animator.SetBool(this.animStateName, true);
		}
		this.playerMotor.state.jumping = !this.disableJump;
		this.playerMotor.state.running = !this.disableRun;
		this.playerMotor.state.runEnabled = !this.disableRun;
		this.playerMotor.state.jumpEnabled = !this.disableJump;
		this.playerMotor.state.laneChangeEnabled = !this.disableLaneChange;
		this.playerMotor.state.dodgeDownEnabled = !this.disableDodgeDown;
		this.playerMotor.state.shootingEnabled = !this.disableShooting;
		this.playerMotor.state.syncMoveEnabled = !this.disableSyncMove;
		this.failAmount = 0f;
		this.playerPos = this.playerTrans.position;
		if (this.tapFx != null)
		{
			if (!this.tapFXInstanced)
			{
				// The field now points at the instance, which is reused and toggled on later
				// struggles.
				this.tapFx = UnityEngine.Object.Instantiate(this.tapFx) as Transform;
				this.tapFXInstanced = true;
				SpeedKickStarter component = this.tapFx.GetComponent<SpeedKickStarter>();
				if (component != null)
				{
					component.struggle = this;
					component.constrainTo = this.playerTrans;
				}
			}
			this.tapFx.gameObject.SetActive(true);
		}
		this.playerMotor.controller.enabled = !this.disableCharacterController;
		Vector3 failPointPos = this.playerPos;
		Vector3 initPos = this.playerPos;
		if (this.destinationPoint != null)
		{
			failPointPos = this.destinationPoint.position;
			// For example, with the player at y 0, the destination at y 10 and initFailAmount 0.2,
			// initPos is at the destination's x and z with y 2.
			initPos = new Vector3(failPointPos.x, this.playerPos.y + (failPointPos.y - this.playerPos.y) * this.initFailAmount, failPointPos.z);
			this.playerPos = new Vector3(failPointPos.x, this.playerPos.y, failPointPos.z);
			// Opening pull: failAmount runs from 0 to 1 at recoverSpeed per second, so a speed of
			// 4 takes a quarter second.
			while (this.failAmount < 1f)
			{
				if (!this.struggling)
				{
					this.playerTrans.position = this.playerPos;
					yield break;
				}
				this.playerTrans.position = Vector3.Lerp(this.playerPos, initPos, this.failAmount);
				this.failAmount += this.recoverSpeed * Time.deltaTime;
				yield return null;
			}
		}
		// Starting here keeps the main loop's position continuous: lerping from playerPos toward
		// the destination by 0.2 gives the same y 2 the opening pull ended on.
		this.failAmount = this.initFailAmount;
		// Taps are only counted once the opening pull has finished.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnTap");
		this.tutorialId = this.originalTutorialId;
		// When starStreakLock is -1, the tutorial after the configured one is played.
		if (this.gameState.starStreakLock == -1)
		{
			this.tutorialId++;
		}
		if (this.gameState.tutorial != null && this.tutorialId >= 0)
		{
			this.gameState.tutorial.Play(this.tutorialId);
		}
		float failTimer = this.gameState.GetGameElapsedTime() + this.failTime;
		if (this.OnStruggleStart != null)
		{
			this.OnStruggleStart();
		}
		while (this.struggling)
		{
			// The exact comparison with 1 works because the else branch below clamps the value to
			// exactly 1. The check runs before the increase, so the fail is seen on the frame
			// after the clamp.
			if (this.failAtDestinationPoint && this.failAmount == 1f || this.failTime > 0f && this.gameState.GetGameElapsedTime() > failTimer)
			{
				this.Fail();
				yield break;
			}
			if (this.failAmount < 1f)
			{
				this.failAmount += this.failSpeed * Time.deltaTime;
			}
			else
			{
				this.failAmount = 1f;
			}
			if (this.destinationPoint != null)
			{
				this.playerTrans.position = Vector3.Lerp(this.playerPos, failPointPos, this.failAmount);
			}
			// Only taps can bring the value to zero or below, which ends the struggle as a
			// success.
			if (this.failAmount <= 0f)
			{
				this.Recover(true);
				yield break;
			}
			if (this.OnStruggle != null)
			{
				this.OnStruggle();
			}
			yield return null;
		}
		// Reached only when struggling was cleared elsewhere, after StopStruggle has already run
		// Recover.
		NotificationCenter.DefaultCenter.RemoveObserver(this, "OnTap");
		this.struggling = false;
	}

	private void OnTap()
	{
		// At 60 frames per second and a recoverSpeed of 4, each tap removes about 0.067. A value
		// pushed below zero is clamped on the next tap.
		if (this.failAmount > 0f)
		{
			this.failAmount -= this.recoverSpeed * Time.deltaTime;
		}
		else
		{
			this.failAmount = 0f;
		}
		this.playerMotor.cameraShake.Shake(0.5f, 0.05f);
	}

	private void Recover(bool activateSpeed = true)
	{
		this.playerMotor.controller.enabled = true;
		// Puts back the clone taken when the struggle started, undoing every flag override at
		// once.
		this.playerMotor.state = this.originalState;
		if (this.destinationPoint != null)
		{
			Vector3 localPosition = this.playerTrans.position;
			// If the struggle left the player below the stored height, the controller lifts them
			// back up to it.
			if (localPosition.y < this.playerPos.y)
			{
				this.playerMotor.controller.Move(new Vector3(localPosition.x, this.playerPos.y, localPosition.z) - localPosition);
			}
			this.playerMotor.directionVector = Vector3.zero;
		}
		if (this.animStateName != null)
		{
			this.playerMotor.animator.SetBool(this.animStateName, false);
		}
		this.struggling = false;
		if (activateSpeed)
		{
			// The reward lasts recoverDuration seconds and is skipped if a speed power is already
			// running.
			if (!this.playerMotor.powerUpper.IsPowerActive(ItemType.Speed))
			{
				this.playerMotor.powerUpper.Activate(ItemType.Speed, this.recoverDuration, false);
				this.playerMotor.cameraShake.Shake(1f, 0.1f);
			}
		}
		if (this.gameState.tutorialActive && this.tutorialId >= 0)
		{
			this.gameState.tutorial.Succeed();
		}
		if (this.tapFx != null)
		{
			this.tapFx.gameObject.SetActive(false);
		}
		NotificationCenter.DefaultCenter.RemoveObserver(this, "OnTap");
		this.playerMotor.SuspendTap(0.5f);
		if (this.OnRecover != null)
		{
			this.OnRecover(activateSpeed);
		}
	}

	private void Fail()
	{
		this.playerMotor.controller.enabled = true;
		this.playerMotor.state = this.originalState;
		if (this.animStateName != null)
		{
			this.playerMotor.animator.SetBool(this.animStateName, false);
		}
		if (this.gameState.tutorialActive && this.tutorialId >= 0)
		{
			this.gameState.tutorial.Fail();
		}
		this.playerMotor.cameraShake.Shake(2f, 0.1f);
		// The death is reported with the name of the root object that holds this component's
		// collider.
		this.playerMotor.PlayerDead(base.collider.transform.root.name, 0f);
		if (this.tapFx != null)
		{
			this.tapFx.gameObject.SetActive(false);
		}
		this.gameState.playStats.struggleFailed++;
		NotificationCenter.DefaultCenter.RemoveObserver(this, "OnTap");
		this.struggling = false;
		this.playerMotor.SuspendTap(0.5f);
		if (this.OnFail != null)
		{
			this.OnFail();
		}
	}

	private void SpeedActive()
	{
		this.StopStruggle();
	}
}

/*
 * Starts a wall run in the trigger's lane the first time the player stays inside while wall
 * running is enabled, the player is not struggling in wind and is not touching speed ground. The
 * flag is cleared on enable and respawn.
 */
using UnityEngine;

public class WallRunTrigger : MonoBehaviour
{
	public Transform[] targetPoints;

	public WallRunTrigger.WallRunTriggerType triggerType;

	public Lane lane;

	public WallRunModule wallRunModule;

	private bool triggered;

	private CharacterMotor playerMotor;

	private void Start()
	{
		this.playerMotor = Singlet<GameState>.Instance.playerMotor;
		if (this.wallRunModule == null)
		{
			this.wallRunModule = base.transform.root.GetComponent<WallRunModule>();
		}
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
	}

	private void OnEnable()
	{
		this.triggered = false;
	}

	private void OnRespawn()
	{
		this.triggered = false;
	}

	private void OnTriggerStay()
	{
		if (this.triggered || !this.playerMotor.state.wallRunEnabled || this.playerMotor.state.strugglingWind || this.playerMotor.collidingWithSpeedGround)
		{
			return;
		}
		// Only Enter triggers act. They fire when the player is in this lane, an animator already
		// shows a left or right wall run, or the module's gate is not the large type.
		if (this.triggerType == WallRunTrigger.WallRunTriggerType.Enter && (this.playerMotor.currentLane == (int)this.lane || this.playerMotor.animator.GetBool(HashIDs.wallRunLeft) || this.playerMotor.animator.GetBool(HashIDs.wallRunRight) || this.wallRunModule.gateActive != WallRunModule.GateType.Large))
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("Queue Wall Run");
			}
			// The third argument tells the motor whether a sync move has just ended.
			if (this.playerMotor.state.syncMoveJustEnded)
			{
				this.playerMotor.StartWallRun(this.lane, this.targetPoints, true);
			}
			else
			{
				this.playerMotor.StartWallRun(this.lane, this.targetPoints, false);
			}
			this.triggered = true;
		}
	}

	public enum WallRunTriggerType
	{
		Enter,
		WallRun,
		WallToWall,
		Exit
	}
}

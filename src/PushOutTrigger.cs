/*
 * Decides what happens when a living, running player enters. If the trigger isn't limited to
 * powered-up players, or the player is invulnerable or has Shield or Speed active, the player is
 * moved by the configured push-out type and OnPushout fires. Otherwise the trigger kills the
 * player when acting as a wall, or fires OnPassthrough. State and both callbacks are reset on
 * enable, respawn and minigame end.
 */
using UnityEngine;

public class PushOutTrigger : MonoBehaviour
{
	public PushOutType pushOutType;
	public bool actAsWall = true;
	public bool onlyWhenPoweredup;
	public bool deactivateShield;
	public bool disableOnEnter;
	public Transform[] target;
	public Lane lane;
	public System.Action<PushOutTrigger> OnPassthrough;
	public System.Action<PushOutTrigger> OnPushout;

	protected bool triggered;
	protected bool pushingOut;
	protected CharacterMotor playerMotor;

	protected virtual void Awake()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		NotificationCenter.DefaultCenter.AddObserver(this,"OnRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this,"OnMinigameEnd");
	}

	protected virtual void OnEnable()
	{
		Reset();
	}

	protected virtual void Reset()
	{
		// Callbacks are cleared on every reset, so subscribers must add them again after each
		// enable, as RollTrigger does.
		OnPassthrough = null;
		OnPushout = null;
		pushingOut = false;
		triggered = false;
	}

	protected virtual void OnRespawn()
	{
		Reset();
	}

	protected virtual void OnMinigameEnd()
	{
		Reset();
	}

	protected virtual void OnTriggerEnter()
	{
		if(!triggered && !playerMotor.state.dead && playerMotor.state.running)
		{
			if(!onlyWhenPoweredup || playerMotor.state.invulnerable || playerMotor.powerUpper.IsPowerActive(ItemType.Shield, ItemType.Speed))
			{
				switch(pushOutType)
				{
					case PushOutType.Jump:
						playerMotor.JumpWhenGrounded(0f);						
					break;
					case PushOutType.Slide:
						playerMotor.DodgeDown();
						pushingOut = true;
					break;
					case PushOutType.PreviousLane:
						// A one-lane difference (e.g. 1 and 2) uses the parameterless SideBump;
						// any other difference, such as 0 and 2 or none, bumps to Center.
						if(Mathf.Abs(playerMotor.currentLane - playerMotor.previousLane) == 1) playerMotor.SideBump();
						else playerMotor.SideBump(Lane.Center);
						pushingOut = true;
					break;
					case PushOutType.SpecifiedLane:
						playerMotor.SideBump(lane);
						pushingOut = true;
					break;
					case PushOutType.Target:
						// Target mode with no targets kills the player, naming this collider's
						// root.
						if(target != null && target.Length > 0) PushoutToTarget();
						else playerMotor.PlayerDead(collider.transform.root.name);
					break;
					case PushOutType.Up:
						playerMotor.PushUp();
						pushingOut = true;
					break;
					default:
						playerMotor.PlayerDead(collider.transform.root.name);
					break;
				}
				if(OnPushout != null) OnPushout(this);
			}
			else if(actAsWall) playerMotor.PlayerDead(collider.transform.root.name);
			else if(OnPassthrough != null) OnPassthrough(this);
			// Without disableOnEnter, triggered stays false and every entry is handled again.
			if(disableOnEnter) triggered = true;
		}
	}

	public virtual void PushoutToTarget()
	{
		pushingOut = true;
		// The tween is named "pushOut"; RollTrigger removes it by that name.
		playerMotor.tweenManager.Add(new Tween("pushOut",target,EaseType.Out),true);
	}
}

/*
 * Makes the player motor turn around a pivot the first time the player enters, and tells collector
 * objects to turn the same way. The triggered flag is cleared on enable, respawn and minigame end,
 * so the corner can fire again.
 */
using UnityEngine;

public class TurnCornerTrigger : MonoBehaviour
{
	public bool turnLeft;

	public bool turnRight;

	public Transform pivot;

	private bool triggered;

	private CharacterMotor playerMotor;

	private void Start()
	{
		this.playerMotor = Singlet<GameState>.Instance.playerMotor;
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnMinigameEnd");
	}

	private void OnTriggerEnter(Collider other)
	{
		// This check comes first, so once the player has turned, collectors entering later are
		// ignored too.
		if (this.triggered)
		{
			return;
		}
		if (other.CompareTag("Player"))
		{
			// If both flags are set, the right turn wins.
			if (this.turnRight)
			{
				this.playerMotor.turnRight = true;
				this.playerMotor.turnPivot = this.pivot.position;
			}
			else if (this.turnLeft)
			{
				this.playerMotor.turnLeft = true;
				this.playerMotor.turnPivot = this.pivot.position;
			}
			this.triggered = true;
			// With a speed power running, the motor is told to prepare for the turn straight away.
			if (this.playerMotor.powerUpper.IsPowerActive(ItemType.Speed))
			{
				this.playerMotor.PrepForTurn();
			}
		}
		else
		{
			CollectorAnimator component = other.GetComponent<CollectorAnimator>();
			if (component != null)
			{
				if (this.turnRight)
				{
					// The direction is passed as 1 for right and -1 for left.
					component.TurnCorner(1, this.pivot.position);
				}
				else if (this.turnLeft)
				{
					component.TurnCorner(-1, this.pivot.position);
				}
			}
		}
	}

	private void OnEnable()
	{
		this.triggered = false;
	}

	private void OnRespawn()
	{
		this.triggered = false;
	}

	private void OnMinigameEnd()
	{
		this.triggered = false;
	}
}

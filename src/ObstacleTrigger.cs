/*
 * Base for obstacle triggers: caches the player motor in Awake and shares static activation flags,
 * while subclasses manage the per-instance triggered flag.
 */
using UnityEngine;

public class ObstacleTrigger : MonoBehaviour
{
	public static bool canActivate = true;
	public static System.Action OnActivate = null;

	protected bool triggered;
	protected CharacterMotor playerMotor;

	protected virtual void Awake()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
	}
}

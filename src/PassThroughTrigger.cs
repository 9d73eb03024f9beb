/*
 * When a collider tagged DeathCollider enters, registers it in the player's power-up disabled list
 * and calls Deactivate for the Shield with 0.5. Subclasses can override both hooks.
 */
using UnityEngine;

public class PassThroughTrigger : MonoBehaviour
{
	public CharacterMotor player;

	protected virtual void Start()
	{
		player = Singlet<GameState>.Instance.playerMotor;
	}

	protected virtual void OnTriggerEnter(Collider hit)
	{
		if (hit.CompareTag("DeathCollider"))
		{
			player.powerUpper.AddToDisabledList(hit);
			player.powerUpper.Deactivate(ItemType.Shield, 0.5f);
		} 
	}
}

/*
 * Deals 1 damage, named after the entering collider, each time an object tagged Player enters
 * while not jumping; with no flag, every entry can damage again.
 */
using UnityEngine;

public class GapRailTrigger : MonoBehaviour
{       
	void Start()
	{
	}
	
	void OnTriggerEnter (Collider other)
	{
        if (other.tag == "Player")
        {
            CharacterMotor playerMotor = Singlet<GameState>.Instance.playerMotor;
            if (!playerMotor.state.jump && !playerMotor.state.jumping)
            {
                playerMotor.TakeDamage(other.name, 1f);
            }
        }
	}
}

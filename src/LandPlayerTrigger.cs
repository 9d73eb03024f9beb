/*
 * Flags an airborne player to dodge once grounded when anything enters; a grounded player is left
 * alone.
 */
using UnityEngine;

public class LandPlayerTrigger : MonoBehaviour
{
    void OnTriggerEnter()
    {
        CharacterMotor playerMotor = Singlet<GameState>.Instance.playerMotor;
        if (playerMotor.state.inAir)
        {
            playerMotor.shouldDodgeWhenGrounded = true;
        }
    }
}

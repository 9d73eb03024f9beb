/*
 * Turns the player's fancy-jump state on at the first entry after being enabled and off at every
 * exit, so later entries in the same enable leave it off.
 */
using UnityEngine;

public class JumpFancyTrigger : MonoBehaviour
{
    public CharacterMotor playerMotor;

    private bool started = false;

    void Start()
    {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
    }

    void OnEnable()
    {
        started = false;
    }

    void OnTriggerEnter()
    {
        if (!started)
        {
            playerMotor.state.jumpFancyActive = true;
            started = true;
        }
        
    }

    void OnTriggerExit()
    {
        playerMotor.state.jumpFancyActive = false;
    }
}

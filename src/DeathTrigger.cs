/*
 * Once per enable, while the player stays inside and is not jumping, puts the player into a
 * dead-stop state. It suspends swipe and tap input, drops invulnerability, stops the camera
 * following, ends wall run, vault and tween, turns off power-ups and stops the CheckForEndOfModule
 * coroutine.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour
{
    private CharacterMotor playerMotor;
    private bool triggered = false;

    void OnEnable()
    {
        triggered = false;
    }

    void Start()
    {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
    }

    void OnTriggerStay()
    {
        if (!triggered)
        {
            // A jumping player passes through; because this is a Stay callback, landing inside the
            // volume still triggers it.
            if (!playerMotor.state.jump && !playerMotor.state.jumping)
            {
                playerMotor.swipeSuspended = true;
                playerMotor.tapSuspended = true;
                playerMotor.state.invulnerable = false;
                playerMotor.cameraController.followTarget = false;
                playerMotor.EndWallRun();
                playerMotor.state.vaultActive = false;
                playerMotor.tweenManager.StopTween(true);
                playerMotor.powerUpper.DeactivateAll();
                playerMotor.StopCoroutine("CheckForEndOfModule");

                triggered = true;
            }
        }
    }
}

/*
 * Starts, lands or cancels the player's bar-jump tween when the player touches this volume,
 * depending on which of jumpToBar, landFromBar and endBarJump is ticked in the inspector.
 * OnTriggerStay handles the jump onto the bar, and OnTriggerEnter handles landing or cancelling. A
 * triggered flag lets an instance act once until it is re-enabled or an OnRespawn notification
 * clears it. Every check reads the shared player motor that Start takes from the GameState
 * singleton.
 */
using UnityEngine;

public class BarJumpTrigger : MonoBehaviour
{
    /// <summary>
    /// Path points for the tween; jumpToBar and landFromBar both return early without doing
    /// anything while this is null.
    /// </summary>
    public Transform[] targetPoint;
    public bool jumpToBar;
    public bool landFromBar;
    public bool endBarJump;

    private CharacterMotor playerMotor;
    private bool triggered = false;

    void Start()
    {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
        // Respawn rearms the trigger without disabling the object, through OnRespawn below.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
    }

    void OnEnable()
    {
        triggered = false;
    }

    void OnRespawn()
    {
        triggered = false;
    }

    void TurnOffBarJump()
    {
        playerMotor.state.barJumpActive = false;
    }

    /// <summary>
    /// Stay rather than Enter means a player who enters in the air still starts the jump once
    /// grounded inside the volume, because of the isGrounded check below.
    /// </summary>
    void OnTriggerStay()
    {
        if (triggered) return;
        if (!playerMotor.state.barJumpEnabled) return;
        if (playerMotor.state.syncMoveActive) return;
        if (!playerMotor.controller.isGrounded) return;

        if (jumpToBar)
        {
            if (targetPoint == null) return;

            playerMotor.state.vaultActive = false;
            playerMotor.state.barJumpActive = true;
            // The tween is named "barJump" so an endBarJump trigger can remove it by that name.
            playerMotor.tweenManager.Add(new Tween("barJump", targetPoint, EaseType.Out, 1f), false);
            triggered = true;
        }
    }

    void OnTriggerEnter()
    {
        if (triggered) return;
        if (!playerMotor.state.barJumpEnabled) return;
        // A trigger with only jumpToBar set returns here; if both endBarJump and landFromBar are
        // set, endBarJump wins.
        if (!endBarJump && !landFromBar) return;

        if (endBarJump)
        {
            playerMotor.state.barJumpActive = false;
            playerMotor.tweenManager.Remove("barJump");
            triggered = true;
        }
        else if (landFromBar)
        {
            if (playerMotor.state.syncMoveActive) return;
            if (targetPoint == null) return;

            // A player below this trigger plays the bar landing with a random type of 0 or 1,
            // since the integer Random.Range excludes its maximum; otherwise the jump animation
            // restarts from time 0.
            if (playerMotor.transform.position.y < transform.position.y)
            {
                playerMotor.animator.SetFloat(HashIDs.landFromBarType, Random.Range(0, 2));
                playerMotor.animator.SetTrigger(HashIDs.landFromBar);
                playerMotor.animator.SetBool(HashIDs.jumping, false);
            }
            else
            {
                playerMotor.SetAnimFloat(HashIDs.jumpType, 1f, true);
                playerMotor.animator.Play(HashIDs.navJump, 0, 0f);
            }
            playerMotor.EnableWeapon(Vector3.zero, 0f, WeaponType.Feet, 0f);
            playerMotor.state.barJumpActive = false;
            playerMotor.tweenManager.Add(new Tween("landFromBar", targetPoint, EaseType.In, 1f), true);
            triggered = true;
        }
    }
}

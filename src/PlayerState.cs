/*
 * Serializable set of 43 player flags in three groups: which abilities are enabled, which actions
 * are under way, and which special moves or statuses are active. Clone copies every flag into a
 * new instance, giving a snapshot that later changes to either object do not affect.
 */
using UnityEngine;

[System.Serializable]
public class PlayerState : System.ICloneable {

    #region Abilities
    /// <summary>
    /// Ability switches. Each defaults to false, so a new PlayerState has every ability off until
    /// set.
    /// </summary>
    public bool runEnabled;
    public bool jumpEnabled;
    public bool dodgeDownEnabled;
    public bool vaultEnabled;
    public bool attackEnabled;
    public bool wallRunEnabled;
    public bool grappleEnabled;
    public bool dodgeSideEnabled;
    public bool barJumpEnabled;
    public bool laneChangeEnabled;
    public bool quickVaultEnabled ;
    public bool inAirMovesEnabled;
    public bool shootingEnabled;
    public bool syncMoveEnabled;
    public bool dropEnabled;
    public bool stompEnabled;
    public bool doubleJumpEnabled;
    #endregion
    
    #region Current Actions
    /// <summary>
    /// Flags for what the player is doing right now; nothing here stops several of them from being
    /// true at once.
    /// </summary>
    public bool running;
    public bool runningInPlace;
    public bool runningOnPath;
    public bool standingUp;
    public bool jump;
    public bool jumping;
    public bool inAir;
    public bool sinking;
    public bool strugglingWind;
    public bool sliding;
    public bool hanging;
    public bool dead;
    public bool doubleJumping;
    #endregion

    #region Current Specials
    /// <summary>
    /// Flags for special moves and statuses, such as invulnerability and the mini-game.
    /// </summary>
    public bool syncMoveActive;
    public bool barJumpActive;
    public bool wallRunActive;
    public bool vaultActive;
    public bool rollActive;
    public bool bigVaultActive;
    public bool jumpFancyActive;
    public bool laneChangeActive;
    public bool dodgeDownActive;
    public bool inAirMovesActive;
    public bool miniGameActive;
    public bool invulnerable;
    public bool syncMoveJustEnded;
    #endregion

    /// <summary>
    /// Builds a field-by-field copy. Since every field is a bool, the copy shares nothing with the
    /// original. A field added to the class but not listed here comes out false in the clone. The
    /// result is typed object, as ICloneable requires, so callers must cast it back.
    /// </summary>
    public object Clone()
    {
        return new PlayerState()
        { 
            runEnabled = runEnabled,
            jumpEnabled = jumpEnabled,
            dodgeDownEnabled = dodgeDownEnabled,
            vaultEnabled = vaultEnabled,
            attackEnabled = attackEnabled,
            wallRunEnabled = wallRunEnabled,
            grappleEnabled = grappleEnabled,
            dodgeSideEnabled = dodgeSideEnabled,
            barJumpEnabled = barJumpEnabled,
            laneChangeEnabled = laneChangeEnabled,
            quickVaultEnabled = quickVaultEnabled,
            inAirMovesEnabled = inAirMovesEnabled,
            shootingEnabled = shootingEnabled,
            syncMoveEnabled = syncMoveEnabled,
            dropEnabled = dropEnabled,
            stompEnabled = stompEnabled,
            doubleJumpEnabled = doubleJumpEnabled,
                                          
            running = running,
            runningInPlace = runningInPlace,
            runningOnPath = runningOnPath,
            standingUp = standingUp,
            jump = jump,
            jumping = jumping,
            inAir = inAir,
            sinking = sinking,
            strugglingWind = strugglingWind,
            sliding = sliding,
            hanging = hanging,
            dead = dead,
            doubleJumping = doubleJumping,
                
            syncMoveActive = syncMoveActive,
            barJumpActive = barJumpActive,
            wallRunActive = wallRunActive,
            vaultActive = vaultActive,
            rollActive = rollActive,
            bigVaultActive = bigVaultActive,
            jumpFancyActive = jumpFancyActive,
            laneChangeActive = laneChangeActive,
            dodgeDownActive = dodgeDownActive,
            inAirMovesActive = inAirMovesActive,
            miniGameActive = miniGameActive,
            invulnerable = invulnerable,
            syncMoveJustEnded = syncMoveJustEnded
        };
    }
}

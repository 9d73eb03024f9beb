/*
 * A central table of Animator hashes, each computed once from a parameter or state name with
 * Animator.StringToHash. Callers such as the menu motor, footstep and pigeon scripts pass these
 * ints to SetTrigger, SetBool, GetFloat and Play instead of hashing strings on every call. A hash
 * matches only if its string equals the controller's name exactly, including case and spaces.
 * Renaming anything in an Animator Controller needs the matching string here changed as well. Most
 * entries are plain names; a few hash layer-qualified state paths.
 */
using UnityEngine;

public static class HashIDs
{
    /// <summary>
    /// These static readonly fields are all initialised together before HashIDs is first used. Each
    /// value never changes afterwards.
    /// </summary>
    public readonly static int jumping = Animator.StringToHash("jumping");
    public readonly static int inAir = Animator.StringToHash("inAir");
    public readonly static int isGrounded = Animator.StringToHash("isGrounded");
    public readonly static int isFalling = Animator.StringToHash("isFalling");
    public readonly static int dodgeDown = Animator.StringToHash("dodgeDown");
    public readonly static int navDodgeDown = Animator.StringToHash("navDodgeDown");
    public readonly static int running = Animator.StringToHash("running");
    public readonly static int hanging = Animator.StringToHash("hanging");
    public readonly static int sliding = Animator.StringToHash("sliding");
    public readonly static int dieTrip = Animator.StringToHash("dieTrip");
    public readonly static int fail = Animator.StringToHash("fail");
	public readonly static int jumpingBig = Animator.StringToHash("jumpingBig");
    public readonly static int vault = Animator.StringToHash("vault");
    public readonly static int wallRunLeft = Animator.StringToHash("wallRunLeft");
    public readonly static int wallRunRight = Animator.StringToHash("wallRunRight");
	public readonly static int transLeft = Animator.StringToHash("transLeft");
	public readonly static int transRight = Animator.StringToHash("transRight");
	public readonly static int turnLeft = Animator.StringToHash("turnLeft");
	public readonly static int turnRight = Animator.StringToHash("turnRight");
	public readonly static int spawn = Animator.StringToHash("spawn");
	public readonly static int laneChange = Animator.StringToHash("laneChange");
	public readonly static int landFromBar = Animator.StringToHash("landFromBar");
	public readonly static int hover = Animator.StringToHash("hover");
	/// <summary>
	/// CharacterMotorMenu.StartLevel fires this trigger just before it schedules the revive prop.
	/// </summary>
	public readonly static int exit = Animator.StringToHash("exit");
    /// <summary>
    /// The field name differs from its string "footstep". FootStepsHandler reads this float and
    /// reacts only when it becomes exactly -1 or 1.
    /// </summary>
    public readonly static int step = Animator.StringToHash("footstep");
    public readonly static int jumpType = Animator.StringToHash("jumpType");
    public readonly static int hoverTurnRight = Animator.StringToHash("hoverTurnRight");
    public readonly static int hoverTurnLeft = Animator.StringToHash("hoverTurnLeft");
    public readonly static int preTurnRight = Animator.StringToHash("preTurnRight");
    public readonly static int preTurnLeft = Animator.StringToHash("preTurnLeft");
    public readonly static int jumpDir = Animator.StringToHash("jumpDir");
    public readonly static int jumpOffWall = Animator.StringToHash("jumpOffWall");
    public readonly static int landFromBarType = Animator.StringToHash("landFromBarType");
    public readonly static int jumpFancy = Animator.StringToHash("jumpFancy");
    /// <summary>
    /// This is a layer-qualified state path, not a parameter name. It can match only a hash taken
    /// from the same full "layer.state" string.
    /// </summary>
    public readonly static int rideFlyer = Animator.StringToHash("FlyerSyncRide.syncFlyerRide");
    public readonly static int hitSpike = Animator.StringToHash("hitSpike");
    public readonly static int spinLeft = Animator.StringToHash("spinLeft");
    public readonly static int spinRight = Animator.StringToHash("spinRight");
    public readonly static int quickVault = Animator.StringToHash("quickVault");
    
    public readonly static int inAirMoveType = Animator.StringToHash("inAirMoveType");
    public readonly static int inAirMoves = Animator.StringToHash("inAirMoves");
    public readonly static int shootStar = Animator.StringToHash("shootStar");
    /// <summary>
    /// CharacterMotorMenu.OnEnable uses this as its default entry. Its "enterBig" alternative is
    /// passed as a string and has no entry here.
    /// </summary>
    public readonly static int enter = Animator.StringToHash("enter");    
    public readonly static int struggle = Animator.StringToHash("struggle");

    /// <summary>
    /// This is another full path in the same layer as rideFlyer; the short name alone would hash
    /// differently.
    /// </summary>
    public readonly static int enterFlierRide = Animator.StringToHash("FlyerSyncRide.syncFlyerEnterBack");
    public readonly static int variation = Animator.StringToHash("variation");
    public readonly static int stomp = Animator.StringToHash("stomp");
    public readonly static int quickerVault = Animator.StringToHash("quickerVault");

    public readonly static int roll = Animator.StringToHash("roll");
    public readonly static int breakThrough = Animator.StringToHash("breakThrough");

    public readonly static int navHover = Animator.StringToHash("navHover");
    public readonly static int navJump = Animator.StringToHash("navJump");
    public readonly static int lookback = Animator.StringToHash("lookback");
    public readonly static int lookbackLeft = Animator.StringToHash("lookbackLeft");
    public readonly static int lookbackRight = Animator.StringToHash("lookbackRight");
    public readonly static int navGuard = Animator.StringToHash("navGuard");
    public readonly static int hitLeft = Animator.StringToHash("hitLeft");
    public readonly static int hitRight = Animator.StringToHash("hitRight");

    public readonly static int attEnterLeft = Animator.StringToHash("attEnterLeft");
    public readonly static int attEnterRight = Animator.StringToHash("attEnterRight");
    public readonly static int attSwing = Animator.StringToHash("attSwing");
    public readonly static int hitBack = Animator.StringToHash("hitBack");
    
    /// <summary>
    /// The "Base Layer." prefix makes this the full path of a state on the base layer, not a bare
    /// parameter name.
    /// </summary>
    public readonly static int navRun = Animator.StringToHash("Base Layer.navRun");
    public readonly static int pullStar = Animator.StringToHash("pullStar");

    public readonly static int bumpFront = Animator.StringToHash("bumpFront");
    public readonly static int bumpBack = Animator.StringToHash("bumpBack");
    public readonly static int hitFront = Animator.StringToHash("hitFront");
    /// <summary>
    /// PigeonAnimator sets this as a bool on each bird, one bird at a time.
    /// </summary>
    public readonly static int fly = Animator.StringToHash("fly");
    public readonly static int syncMoveActive = Animator.StringToHash("syncMoveActive");
    public readonly static int exitSyncMove = Animator.StringToHash("exitSyncMove");

    public readonly static int peck = Animator.StringToHash("peck");
    /// <summary>
    /// PigeonAnimator passes navWalk and navPeck to Animator.Play on layer 0 with a random
    /// normalised time, so they must name states, not parameters.
    /// </summary>
    public readonly static int navWalk = Animator.StringToHash("navWalk");
    public readonly static int navPeck = Animator.StringToHash("navPeck");

    public readonly static int pop = Animator.StringToHash("pop");
    public readonly static int onPress = Animator.StringToHash("onPress");
    public readonly static int focus = Animator.StringToHash("focus");

    public readonly static int appear = Animator.StringToHash("appear");
    public readonly static int succeed = Animator.StringToHash("succeed");
    public readonly static int disappear = Animator.StringToHash("disappear");
    public readonly static int done = Animator.StringToHash("done");
    public readonly static int starCoinFloat = Animator.StringToHash("starCoinFloat");
    public readonly static int starCoinFall = Animator.StringToHash("starCoinFall");
    public readonly static int reset = Animator.StringToHash("reset");

}

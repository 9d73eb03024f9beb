/*
 * Runs a lane-based runner character on top of a CharacterController. Each FixedUpdate sets speed
 * from originalSpeed times speedMultiplier, then moves the character along moveDirection with
 * gravity and jumps, blends sideways lane shifts through TransitionLane, handles corner turns, and
 * updates animator flags in SetAnimState. Swipe and tap notifications from NotificationCenter
 * reach the control handlers, which set buffered flags (jump, dodge, lane change, turn) that the
 * physics step then uses. Collision callbacks choose between absorbing a hit (invulnerability,
 * shield, speed power), bumping sideways, mounting a flyer, and death, which posts "OnPlayerDead"
 * back to OnPlayerDead. A coroutine started by Initialize watches module hooks to advance and
 * unload level modules, and the animator setters copy every change to the ridden character while a
 * sync move is active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// RequireComponent makes Unity add both components when the script is attached, so the
/// GetComponent fallbacks in Awake find a CharacterController and an Animator.
/// </summary>
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(Animator))]
public class CharacterMotor : MonoBehaviour {
    
    /// <summary>
    /// Hides Component.transform with a field that Awake fills from gameObject.transform, so the
    /// many per-step position reads use a stored reference.
    /// </summary>
    [HideInInspector]
    public new Transform transform;
    
    [HideInInspector]
    public float baseSpeed = 10f;
    //default is 10
    public float originalSpeed = 10f;
    /// <summary>
    /// Overwritten every FixedUpdate with originalSpeed * speedMultiplier, so changes made in the
    /// inspector at runtime do not last; originalSpeed is copied from baseSpeed in Awake.
    /// Lane-change speed, quick-evade ranges, camera tween times and the module polling interval
    /// all scale with this value.
    /// </summary>
    public float speed = 10f;
    public float jumpHeight = 10f;
    public float gravity = 9.8f;
    /// <summary>
    /// Negative downward limit: gravity is applied only while directionVector.y is above it, and
    /// DropDown returns half of it (-60 with the default) as an instant fall speed.
    /// </summary>
    public float terminalVelocity = -120f;
    public float speedMultiplier = 1f;

    public float jumpMultiplier = 1f;
    public float gravityMultiplier = 1f;

    /// <summary>
    /// Unit axis the runner travels along. TurnCorner rotates it by a cross product with up, so it
    /// stays one of the four horizontal axes that GetMoveDirection recognises.
    /// </summary>
    public Vector3 moveDirection = new Vector3(0, 0, 1f);
	/// <summary>
	/// Per-second velocity built by MoveCharacter; it is multiplied by Time.fixedDeltaTime before
	/// being handed to controller.Move.
	/// </summary>
	public Vector3 directionVector = Vector3.zero;
	/// <summary>
	/// Displacement applied to the controller in the latest physics step, including any lane shift;
	/// GetDistanceCrossed reads it to report distance per step.
	/// </summary>
	public Vector3 finalMoveVector = Vector3.zero;

    public AnimatorOverrideController animatorOverrideController;
    /// <summary>
    /// Local height of the last ground contact; OnControllerColliderHit uses it to move the death
    /// plane, and Reset spawns 15 units above it.
    /// </summary>
    public float groundPlane = 0f;
    public PlayerLevelSpecifics[] levelSetSettings;
    
    /// <summary>
    /// Forward speed that ramps toward speed by 0.5 per physics step: from 0 with speed 10 it takes
    /// 20 steps (0.4 s at a 0.02 s step) to reach full speed, and it drops to speed at once when
    /// speed falls.
    /// </summary>
    float velocity;
    public CharacterController controller;
    public Animator animator;
    public PowerUpper powerUpper;
    public TweenManager tweenManager;
    public FXHandler fxHandler;
    public GameObject shadow;

    public CameraShake cameraShake;
    public CameraController cameraController;
    public Transform cameraTarget;
    public float cameraLaneOffsetAmount = 0.2f;

    /// <summary>
    /// Reset to zero on ground contact and increased by ApplyGravity, so gravity loss per step
    /// grows with the square of the airborne time.
    /// </summary>
    public float secondsInAir = 0f;

    public PlayerState state = new PlayerState();
    
    /// <summary>
    /// Collider size saved in Awake before any crouch or jump resizing; StandUp restores these
    /// values and LieDown keeps x and z of the saved center.
    /// </summary>
    Vector3 controllerCenter;
    float controllerHeight;
    float controllerRadius;
    
    /// <summary>
    /// Index into levelBuilder.activeModules of the module being run on; CheckForEndOfModule
    /// increments it and the FirstModuleUnloaded notification decrements it so it stays aligned
    /// after the front module is removed.
    /// </summary>
    public int currentModuleIndex = 0;
	public int modulesCrossed = 0;
	
    /// <summary>
    /// Lateral distance between lane centers; a lane's target offset from the turn pivot is
    /// currentLane * laneWidth, for example lane 1 sits 1.6 units to the right.
    /// </summary>
    public float laneWidth = 1.6f;
	/// <summary>
	/// Lanes are -1, 0 and 1; ChangeLaneToRight and ChangeLaneToLeft refuse to step past these
	/// bounds.
	/// </summary>
	public int currentLane = 0;
	public int previousLane = 0;
	/// <summary>
	/// Current sideways distance from turnPivot along the lateral axis; TransitionLane moves it
	/// toward currentLane * laneWidth and ends the lane change when they are equal.
	/// </summary>
	public float currentOffset = 0f;
	public float laneChangeSpeed = 2f;
    
    /// <summary>
    /// Set from outside to offer a turn; a swipe in the matching direction calls PrepForTurn, which
    /// works out turnAt and sets readyToTurn, and FixedUpdate calls TurnCorner once
    /// ShouldCharacterTurn reports the point reached.
    /// </summary>
    public bool turnRight = false;
    public bool turnLeft = false;
    public Vector3 turnPivot = Vector3.zero;
    public Vector3 turnAt = Vector3.zero;
    public float speedTurnTriggerDistance;
    private bool readyToTurn = false;
    private int turnIntoLane = 0;

    private Vector3 cameraTargetOrigPos;
    
    Vector3 endOfModuleDirection = Vector3.forward;
    
    /// <summary>
    /// Play-time stamp of the last side bump. A second non-ground hit within sideBumpTime of it
    /// kills the player (cornered), and sideBumpMinTime is the shortest gap between two bounces
    /// during a lane change.
    /// </summary>
    float sideBumpTimer = 0;
    public float sideBumpTime = 0.5f;
    public float sideBumpMinTime = 0.1f;
    /// <summary>
    /// Edge detector for SetAnimState: landing work runs on the step where it turns true and
    /// take-off work on the step where it turns false.
    /// </summary>
    bool wasGroundedLastFrame = false;

    public WeaponTrigger weaponTrigger;

    /// <summary>
    /// When set, FixedUpdate removes the swipe and tap observers once and then calls StopRunning as
    /// soon as the animator is in the navRun state.
    /// </summary>
    public bool prepareToStopRunning = false;
    bool userControlsDisabled = false;

    /// <summary>
    /// Buffered swipe-down: used in the air by MoveCharacter as a DropDown, or on landing by
    /// SetAnimState as a DodgeDown; Jump and DodgeDown clear it.
    /// </summary>
    [HideInInspector]
    public bool shouldDodgeWhenGrounded = false;
    bool shouldJumpWhenGrounded = false;

    LevelModule currentModule;
    Vector3 endOfModule;
    
    /// <summary>
    /// Controller velocity from the latest airborne step; a value below -25 on y counts as a hard
    /// landing and plays the landing sound.
    /// </summary>
    Vector3 lastInAirVelocity = Vector3.zero;

    public bool collidingWithSpeedGround = false;
    /// <summary>
    /// Name passed to PlayerDead (usually the collider root's name); OnPlayerDead logs it, reports
    /// "Fell Down" when it is null, and counts laser deaths when it contains "laser".
    /// </summary>
    string causeOfFail = null;

    /// <summary>
    /// Input gates checked at the top of the swipe and tap handlers; pausing, wall runs, tutorials
    /// and SuspendTap toggle them, and Initialize clears them all.
    /// </summary>
    public bool swipeSuspended = false;
    public new bool swipeUpSuspended = false;
    public new bool swipeDownSuspended = false;
    public bool swipeLeftSuspended = false;
    public bool swipeRightSuspended = false;
    public bool tapSuspended = false;

    public RaycastEveryFrame rayCast;
    public ShootingManager shooter;
    public WarpController warpController;

    public bool skipsFirstRevive = false;

    /// <summary>
    /// Filled by StandUp's ground probe; OnDrawGizmos redraws the last ray length in the editor.
    /// </summary>
    RaycastHit standUpRayHit;
    float rayCastLength;

    //tween states
    bool mirroringControl = false;
    /// <summary>
    /// Set while falling with the Leap power so the forward raycast is tilted along the fall; on
    /// landing it triggers the landing sound and is cleared along with the ray offset.
    /// </summary>
    bool checkForObstaclesBelow = false;
    public float stompHeight = 4f;
    public float flyerSyncJumpMultiplier = 2f;

    //sync move
    int syncMoveAnimHashID = 0;
    /// <summary>
    /// Partner component for a sync move, used with the animation hash stored just above; while
    /// state.syncMoveActive is true every SetAnim* call is copied to its animator.
    /// </summary>
    SyncMove otherCharacterSyncMove;
    public bool forceSyncStartOnContact = false;

    /// <summary>
    /// Hooks raised at points in the character's life; Initialize sets most of them to null on each
    /// spawn (OnInit, OnModuleCrossed and OnSyncMoveStart keep their subscribers) and re-adds the
    /// Leap shutdown to OnLand.
    /// </summary>
    public System.Action OnInit;
	public System.Action OnJumpStart;
	public System.Action OnJump;
	public System.Action OnChangeLane;
    public System.Action OnChangeLaneComplete;
	public System.Action OnLand;
	public System.Action OnDrop;
	public System.Action OnDodgeDown;
	public System.Action OnModuleCrossed;
	public System.Action<SyncMove> OnSyncMoveStart;

	/// <summary>
	/// Death plane offset captured in Start before any ground contact; each grounded contact sets
	/// levelBuilder.deathPlane to groundPlane + this value, so the fail height follows the terrain.
	/// </summary>
	float startDeathPlane;

    /// <summary>
    /// True only while the latest controller hit was a death collider; DisableInvulnerability waits
    /// while it is set, and disableInvulnerabilityWhenSafe makes FixedUpdate try again each step.
    /// </summary>
    bool collidingWithDeathCollider = false;
    bool disableInvulnerabilityWhenSafe = false;

    GameState gameState;
    LevelBuilder levelBuilder;
    /// <summary>
    /// Handle to the running CheckForEndOfModule coroutine so that respawn and death can stop it
    /// before a new one starts.
    /// </summary>
    IEnumerator coroutine;
    
	/// <summary>
	/// Fills any unassigned references from this object or the main camera, saves the collider
	/// size, schedules the first spawn through Reset, turns on features by character level and
	/// subscribes to input and game notifications. If no Animator is found it returns early and
	/// skips everything after that check, including the observer registration.
	/// </summary>
	void Awake() {
        transform = gameObject.transform;

        gameState = Singlet<GameState>.Instance;
        if (controller == null) {
			controller = GetComponent<CharacterController>();
		}

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

		if (powerUpper == null) {
			powerUpper = GetComponent<PowerUpper>();
		}

        if (tweenManager == null)
        {
            tweenManager = GetComponent<TweenManager>();
        }

        if (rayCast == null) {
			rayCast = GetComponent<RaycastEveryFrame>();
		}

        if (shooter == null) {
            shooter = GetComponent<ShootingManager>();
        }

        if (warpController == null) {
            warpController = GetComponent<WarpController>();
        }

        if (!animator) {
            if (Debug.isDebugBuild)
                Debug.LogWarning("Animator has not been set");
			return;
		}

        if (animatorOverrideController != null)
        {
            animator.runtimeAnimatorController = animatorOverrideController;
        }

        if (fxHandler == null)
        {
            fxHandler = GetComponent<FXHandler>();
        }

        // Camera.main must exist here, since both camera components are fetched from it and from
        // its root.
        Camera cam = Camera.main;
        if (cameraShake == null)
        {
            cameraShake = cam.GetComponent<CameraShake>();
        }

        if (cameraController == null) { 
            cameraController = cam.transform.root.GetComponent<CameraController>();
        }

        // Saved so Initialize can put the camera target back after turns have moved and rotated
        // it.
        cameraTargetOrigPos = cameraTarget.localPosition;

        // These must be read before Reset, because Initialize calls StandUp, which restores the
        // collider from these saved values.
        controllerCenter = controller.center;
		controllerHeight = controller.height;
		controllerRadius = controller.radius;
		
		// Places the character 15 units above groundPlane and calls Initialize 0.5 s later.
		Reset();

        originalSpeed = baseSpeed;

        if (Debug.isDebugBuild)
            Debug.Log("gameState.characterLevel: " + gameState.characterLevel);

        // Thresholds add up: level 9 turns on all five unlocks, and level 6 turns on sync moves
        // and shooting only.
        if(gameState.characterLevel >= 5)
        {
            state.syncMoveEnabled = true;
        }
        if(gameState.characterLevel >= 6)
        {
            state.shootingEnabled = true;
        }
        if(gameState.characterLevel >= 7)
        {
            gameState.speedMeterActive = true;
        }
        if(gameState.characterLevel >= 8)
        {
            powerUpper.GetPowerUp(ItemType.Speed).pullActive = true;
        }
        if(gameState.characterLevel >= 9)
        {
            state.stompEnabled = true;
        }

        // Each name matches a method of this class that handles that notification; swipe and tap
        // observers are removed again in FixedUpdate when running is about to stop.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnSwipeUp");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnSwipeRight");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnSwipeLeft");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnSwipeDown");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTap");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");
        NotificationCenter.DefaultCenter.AddObserver(this, "PauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "UnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "FirstModuleUnloaded");
    }

    /// <summary>
    /// Looks up the level builder here, after every Awake, and subscribes AdjustJumpHeights to
    /// ceiling changes. startDeathPlane is read before any ground contact has moved the death
    /// plane.
    /// </summary>
    void Start() {
        levelBuilder = Singlet<LevelBuilder>.Instance;

        levelBuilder.OnCeilingChange += AdjustJumpHeights;

        startDeathPlane = levelBuilder.deathPlane;
		modulesCrossed = levelBuilder.startModuleIndex;
    }

    /// <summary>
    /// Cancels every pending Invoke on this component, such as scheduled StandUp, DisableWeapon,
    /// invulnerability timers and the Initialize queued by Reset.
    /// </summary>
    void OnDisable() {
        CancelInvoke();
    }

    /// <summary>
    /// Physics tick: a dead character only falls; otherwise speed is recomputed, the character is
    /// moved forward, kept in place or turned, and then the camera offset, animator state, item
    /// pulling and deferred invulnerability end are updated in that order.
    /// </summary>
    void FixedUpdate() {
        
        if (state.dead)
        {   //handle post death fall
            // After death the body keeps falling under gravity until it drops below the death
            // plane or starts sinking, then stays still.
            if (!state.sinking && transform.position.y > levelBuilder.deathPlane) 
            {
                directionVector.y = ApplyGravity(directionVector.y);
                controller.Move(directionVector * Time.fixedDeltaTime);
            }
            return;
        }
        
        speed = originalSpeed * speedMultiplier;

        //handle disabling user controls before stopping player
        if (prepareToStopRunning)
        {
            if (!userControlsDisabled)
            {
                NotificationCenter.DefaultCenter.RemoveObserver(this, "OnSwipeUp");
                NotificationCenter.DefaultCenter.RemoveObserver(this, "OnSwipeRight");
                NotificationCenter.DefaultCenter.RemoveObserver(this, "OnSwipeLeft");
                NotificationCenter.DefaultCenter.RemoveObserver(this, "OnSwipeDown");
                NotificationCenter.DefaultCenter.RemoveObserver(this, "OnTap");
                userControlsDisabled = true;
            }
            //requires Blend Mode = Cross Fade in the animator
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base.navRun"))
            {
                StopRunning();
                prepareToStopRunning = false;
            }
        }
        
        if (state.running)
        {
            // While a tween drives the character, MoveCharacter is skipped; TransitionLane still
            // runs so currentOffset and the lane-change flags advance, but its returned
            // displacement is not applied.
            if (!tweenManager.tweening)
            {
                MoveCharacter(moveDirection);
            }
            else if (state.laneChangeActive)
            {
                TransitionLane();
            }
            // PrepForTurn has to set readyToTurn first; TurnCorner then clears it, so a turn runs
            // once per prepared corner.
            if (readyToTurn && ShouldCharacterTurn())
            {
                TurnCorner();
            }
        }
        else if (state.runningInPlace)
        {
            MoveCharacterInPlace();
        }
        // While a turn is pending, PrepForTurn's tweens own cameraTarget, so the lane-based offset
        // would fight them.
        if (!readyToTurn) {
			SetCameraTargetOffset();
		}

        SetAnimState();

        // While airborne, nearby pickups within a radius of 1 are drawn in unless a power-up is
        // already pulling items.
        if (state.inAir && !powerUpper.IsPullingPickupItems())
        {
            PullPickupItems(1f);
        }

        // Finishes an invulnerability end that DisableInvulnerability deferred while the character
        // was touching a death collider.
        if(disableInvulnerabilityWhenSafe && state.invulnerable)
        {
            DisableInvulnerability();
        }
    }

    /// <summary>
    /// Builds the per-second velocity: on the ground the direction gets y -1 before scaling, so the
    /// controller is pushed into the floor and stays grounded; in the air gravity or a drop changes
    /// y, and a pending jump replaces y last. Example: direction (0,0,1) and velocity 10 give
    /// (0,-10,10), or (0,-0.2,0.2) for a 0.02 s step.
    /// </summary>
    void MoveCharacter(Vector3 direction) {
        if (velocity != speed)
        {
            velocity = Mathf.Min(velocity + 0.5f, speed);
        }

        if (controller.isGrounded) {
            directionVector = direction;
            directionVector.y--;
			directionVector *= velocity;
            secondsInAir = 0f;
		}
		else {
            // Falling below the death plane while airborne ends the run through PlayerDead, which
            // logs "Fell Down" because the cause is null.
            if (transform.position.y <= levelBuilder.deathPlane) { //player in death gap
                PlayerDead();
            }
			directionVector.x = direction.x * velocity;
            directionVector.z = direction.z * velocity;
            
            // A buffered swipe-down in the air becomes a fast drop; DropDown clears dropEnabled,
            // so the drop happens once per airtime.
            if (shouldDodgeWhenGrounded && state.dropEnabled) {
                directionVector.y = DropDown();
            }
            else if (directionVector.y > terminalVelocity) {
                directionVector.y = ApplyGravity(directionVector.y);
            }
		}
		
		// Runs after gravity so the jump value replaces this step's fall; a pending jump waits
		// while the dodge-down animator bool is on.
		if (state.jump && !animator.GetBool(HashIDs.dodgeDown)) {
			directionVector.y = jumpHeight * jumpMultiplier;
			state.jump = false;
			state.jumping = true;
		}

        //need to deal with lane changes
        if (state.laneChangeActive)
        {
            // TransitionLane already returns a per-step displacement, so only the forward part is
            // scaled by the time step.
            finalMoveVector = directionVector * Time.fixedDeltaTime + TransitionLane();
        }
        else
        {
            finalMoveVector = directionVector * Time.fixedDeltaTime;
        }

        controller.Move(finalMoveVector);
	}

    //used for minigames
    void MoveCharacterInPlace(bool floatInAir = true) {
        // FixedUpdate calls this without an argument, so floatInAir is true: the gravity and jump
        // block is skipped and the only movement is the sideways lane shift. Passing false brings
        // back grounding, gravity, drops and jumps without forward travel.
        if (!floatInAir)
        {
            if (velocity != speed)
            {
                velocity = Mathf.Min(velocity + 0.5f, speed);
            }

            if (controller.isGrounded)
            {
                // Only a downward push of velocity keeps the controller grounded; there is no
                // horizontal part.
                directionVector = new Vector3(0, -velocity, 0);
                secondsInAir = 0f;
            }
            else
            {
                if (transform.position.y <= levelBuilder.deathPlane)
                { //player in death gap
                    PlayerDead();
                }

                if (shouldDodgeWhenGrounded && state.dropEnabled)
                {
                    directionVector.y = DropDown();
                }
                else if (directionVector.y > terminalVelocity)
                {
                    directionVector.y = ApplyGravity(directionVector.y);
                }
            }

            if (state.jump && !animator.GetBool(HashIDs.dodgeDown))
            {
                directionVector.y = jumpHeight * jumpMultiplier;
                state.jump = false;
                state.jumping = true;
            }
        }

        //need to deal with lane changes
        if (state.laneChangeActive)
        {
            finalMoveVector = TransitionLane();
        }
        else
        {
            finalMoveVector = Vector3.zero;
        }

        controller.Move(finalMoveVector);
    }

	/// <summary>
	/// Trigger-type death colliders do not produce controller hits, so they go through TakeDamage,
	/// with the collider root's name as the cause.
	/// </summary>
	void OnTriggerEnter(Collider other) {
        if (other.CompareTag("DeathCollider"))
        {
            TakeDamage(other.transform.root.name);
        }
    }

    /// <summary>
    /// Classifies each controller hit. hit.moveDirection stands in for the contact direction and is
    /// compared by exact vector equality, so only moves that are exactly straight down
    /// (-transform.up) or straight ahead (transform.forward) match those branches. Death colliders
    /// are checked first, then wall colliders, then the generic cornered, side and head-on rules
    /// for anything that is not ground; ground contacts update the death plane.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit) {
        
        if (state.dead || state.sinking)
            return;

        Collider col = hit.collider;
		Vector3 normal = hit.moveDirection;

        // Reset on every hit so the flag describes only the latest contact; DisableInvulnerability
        // waits while it is true.
        collidingWithDeathCollider = false;

        if (col.CompareTag("DeathCollider")) {
            collidingWithDeathCollider = true;
            // While fighting wind, a death-collider hit counts only if it comes from a rigidbody
            // moving at 3 units/s or more (squared speed 9); other hits are ignored.
            if (state.strugglingWind)
            {
                Rigidbody hitProjectile = hit.rigidbody;
                if(hitProjectile == null || hitProjectile.velocity.sqrMagnitude < 9)
                {
                    return;
                }
            }

            if (Debug.isDebugBuild)
                Debug.Log("collided with: " + hit.transform.name + " at: " + hit.transform.root.name + " angle: " + normal);

            if (state.runningInPlace) {
                if (state.miniGameActive) {
                    //minigame collision, end it
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnMinigameEnd");
                    return;
                }
            }

            // When forced, touching a flyer from any side mounts it instead of hurting.
            if (forceSyncStartOnContact && !state.syncMoveActive && col.name.StartsWith("Flyer"))
            {
                SyncMove contactSyncMove = col.GetComponent<SyncMove>();
                if (contactSyncMove != null)
                    StartSyncMove(HashIDs.enterFlierRide, contactSyncMove);
                if (state.syncMoveActive)
                    return;
            }

            // Protection order: invulnerability or speed power absorbs the hit, then a shield
            // absorbs it and is used up, then a sync move breaks on a head-on hit.
            bool isShieldActive = powerUpper.IsPowerActive(ItemType.Shield);
            if (state.invulnerable || powerUpper.IsPowerActive(ItemType.Speed)) {
                // Landing on top does not disable the obstacle or shake the camera; any other
                // contact direction adds it to the power-upper's disabled list.
                if (normal != -transform.up) {
                    powerUpper.AddToDisabledList(col);
                    ShakeCamera(1f, 0.2f);
                }
                return;
            }
            else if (isShieldActive) {
                if (normal == -transform.up) { //don't want to deactivate shield when player is falling, just do nothing
                    return;
                }
                powerUpper.AddToDisabledList(col);
                ShakeCamera(1f, 0.2f);
                ((PowerUpShield)powerUpper.GetPowerUp(ItemType.Shield)).Deactivate(true, 0.5f);
                return;
            }
            else if (state.syncMoveActive)
            {
                // A head-on hit while riding ends the ride with 0.2 s of invulnerability instead
                // of killing; other contact directions during a ride fall through to the generic
                // checks below.
                if (normal == transform.forward)
                {// hit head on
                    MakeInvulnerable(0.2f);
                    powerUpper.AddToDisabledList(col);
                    ShakeCamera(1.5f, 0.3f);
                    EndSyncMove();
                    return;
                }
            }
            else if (normal == -transform.up) {
                // walking on a death collider
                if (Debug.isDebugBuild)
                    Debug.Log("colliding with: " + hit.transform.root.name + " angle: " + normal);
                
                // Landing on top of a death collider: a flyer is mounted when sync moves are
                // unlocked and no ride is active, and a small crystal kills. Other tops fall
                // through to the generic checks below, which ignore straight-down contacts.
                SyncMove syncMove = col.GetComponent<SyncMove>();

                //handle sync moves for fliers here
                if (state.syncMoveEnabled && !state.syncMoveActive
                    && syncMove != null && col.name.StartsWith("Flyer"))
                {
                    StartSyncMove(HashIDs.rideFlyer, syncMove);
                }
                else if (col.name == "crystalSmall(Clone)")
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("collided with: " + hit.transform.root.name + " angle: " + normal);
                    PlayerDead(col.transform.root.name);
                    if (MasterAudio.SoundsReady)
                    {
                        MasterAudio.PlaySound3DAtTransformAndForget("bump", transform);
                    }
                    return;
                }
            }
            else if (normal == transform.forward) {
                //normal hit
                PlayerDead(col.transform.root.name);

                //check if it's a running game object and stop it!!
                Obstacle obsCollided = col.GetComponent<Obstacle>();
                // Only obstacles whose breakable part implements IBumpable are nudged; the sign of
                // the dot product of the two forward vectors picks the side, so both facing +z
                // gives 1 and BumpBack.
                if (obsCollided != null && obsCollided.breakableObstacle != null && obsCollided.breakableObstacle is IBumpable)
                {
                    IBumpable bumpedobsCollided = obsCollided.breakableObstacle as IBumpable;

                    //determine the angle
                    float angle = Vector3.Dot(transform.forward, obsCollided.transform.forward);
                    if(angle > 0)
                    {
                        bumpedobsCollided.BumpBack();
                    }
                    else
                    {
                        bumpedobsCollided.BumpFront();
                    }
                }

                if (MasterAudio.SoundsReady)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget("bump", transform);
                }
                return;
            }

        }
        else if (col.CompareTag("WallCollider"))
        {
            // Walls do not kill here; with any protection active they are disabled with a camera
            // shake, a shield is used up, and the hit stops being processed.
            bool isShieldActive = powerUpper.IsPowerActive(ItemType.Shield);
            if (state.invulnerable || isShieldActive || powerUpper.IsPowerActive(ItemType.Speed))
            {
                powerUpper.AddToDisabledList(col);
                ShakeCamera(1f, 0.2f);
                if (isShieldActive)
                {
                    ((PowerUpShield)powerUpper.GetPowerUp(ItemType.Shield)).Deactivate(true, 0.5f);
                }
                return;
            }
        }
        
        // Updated on every hit, so the flag shows only whether the latest contact was speed
        // ground.
        if (col.CompareTag("SpeedGround")) {
            collidingWithSpeedGround = true;
        }
        else {
            collidingWithSpeedGround = false;
        }

        if (!col.CompareTag("GroundCollider")) {
            // Cornered rule: with sideBumpTimer at 12.0 and sideBumpTime 0.5, any non-ground,
            // non-downward hit before 12.5 kills unless riding or under shield or speed power.
            if (gameState.playStats.elapsedTime < (sideBumpTimer + sideBumpTime) 
                && !state.syncMoveActive && normal != -transform.up
                && !powerUpper.IsPowerActive(ItemType.Shield, ItemType.Speed)) {
                //if second collision bump didn't happen fast enough, they are dead, cuz they are cornered
                if (Debug.isDebugBuild)
                    Debug.Log("collided twice with: " + hit.transform.root.name + " angle: " + normal);
                PlayerDead(col.transform.root.name);
                if (MasterAudio.SoundsReady)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget("bump", transform);
                }
            }
            else if ((moveDirection.z != 0 && normal.x != 0) 
                || (moveDirection.x != 0 && normal.z != 0)) {
                //sidebump
                if (state.laneChangeActive) {
                    // Side contact means the hit has a component across the travel axis (x while
                    // moving along z, or z while moving along x). During a lane change the
                    // character bounces back, at most once per sideBumpMinTime; without a lane
                    // change the side hit kills.
                    if (gameState.playStats.elapsedTime >= sideBumpTimer + sideBumpMinTime) {
                        SideBump();
                    }
                }
                else {
                    if(Debug.isDebugBuild)
                        Debug.Log("side collision with: " + col.transform.root.name +" collider: " +col.name + " angle: " + normal);
                    PlayerDead(col.transform.root.name);
                }
            }
            else if (normal == moveDirection && !col.CompareTag("GroundCollider")) 
            {
                // A non-ground hit exactly along the travel direction kills, which covers
                // obstacles that are not tagged as death colliders.
                if (Debug.isDebugBuild)
                    Debug.Log("head on collision with: " + hit.transform.root.name + " collider: " + col.name + " same as move angle: " + normal);
                PlayerDead(col.transform.root.name);
                if (MasterAudio.SoundsReady)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget("bump", transform);
                }
            }
        }
        else if (controller.isGrounded) {
			// Only grounded ground contacts move the fail height: groundPlane 5 and
			// startDeathPlane -10 put levelBuilder.deathPlane at -5.
			groundPlane = transform.localPosition.y;
            levelBuilder.deathPlane = groundPlane + startDeathPlane;
        }

        // Runs for any hit that reaches this point while SetAnimState has not yet marked the
        // character as grounded, so the landing sound plays on the first contact after being
        // airborne, unless invulnerable.
        if (!wasGroundedLastFrame)
        {
            if (MasterAudio.SoundsReady && !state.invulnerable)
                MasterAudio.PlaySound3DAtTransformAndForget("land", transform);
        }
    }

    /// <summary>
    /// Damage from outside the controller-hit path. It returns true only when the hit kills; a
    /// minigame ends instead, a shield is used up, invulnerability or speed power shakes the
    /// camera, and a ride ends with brief invulnerability. When not running or already dead it does
    /// nothing and returns false.
    /// </summary>
    public bool TakeDamage(string colliderName = null, float deathAnimVariation = 1f)
    {
        if (state.runningInPlace && state.miniGameActive)
        {   //minigame collision, end it
            NotificationCenter.DefaultCenter.PostNotification(this, "OnMinigameEnd");
            return false;
        }
        else if (state.running && !state.dead)
        {
            bool isShieldActive = powerUpper.IsPowerActive(ItemType.Shield);
            if (isShieldActive)
            {
                ShakeCamera(1f, 0.2f);
                ((PowerUpShield)powerUpper.GetPowerUp(ItemType.Shield)).Deactivate(true, 0.5f);
                return false;
            }
            else if (state.invulnerable || powerUpper.IsPowerActive(ItemType.Speed))
            {
                ShakeCamera(1f, 0.2f);
                return false;
            }
            else if (state.syncMoveActive)
            {
                ShakeCamera(1.5f, 0.3f);
                MakeInvulnerable(0.2f, 0f);
                EndSyncMove();
                return false;
            }
            else
            {
                ShakeCamera(1.5f, 0.3f);
                PlayerDead(colliderName, deathAnimVariation);
                // The death effect is started here only; deaths from controller hits call
                // PlayerDead directly.
                fxHandler.PlayFX(6);
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Subtracts gravity * multiplier * t² every step, where t is secondsInAir including this step.
	/// At 9.8 and a 0.02 s step the first step removes about 0.004 and a step after one full second
	/// removes 9.8. Time.timeScale scales the loss.
	/// </summary>
	float ApplyGravity(float val) {
        secondsInAir += Time.fixedDeltaTime;
		val -= gravity * gravityMultiplier * (secondsInAir * secondsInAir * Time.timeScale);
		return val;
	}

    /// <summary>
    /// Fast fall. Outside a ride it may start a stomp (unlocked, and no hit on layer mask 1
    /// &lt;&lt; 8 within stompHeight below the collider center), plays an effect, arms the foot
    /// weapon just below the body and restores the standing collider. It clears dropEnabled and
    /// returns half the terminal velocity (-60 by default) as the new vertical speed.
    /// </summary>
    public float DropDown() {
        if (!state.syncMoveActive) {
            if(state.stompEnabled && !Physics.Raycast(transform.position + controller.center, -Vector3.up, stompHeight, 1 << 8)){
                powerUpper.Activate(ItemType.Stomp, false);
                shouldDodgeWhenGrounded = false;
            }
            fxHandler.PlayFX(5);
            EnableWeapon(new Vector3(0, -0.5f ,0), 0f, WeaponType.Feet);
            StandUp();
        }
        state.dropEnabled = false;
        if (OnDrop != null) {
            OnDrop();
        }

        return terminalVelocity * 0.5f;
    }

    /// <summary>
    /// Moves one lane at a time toward the target: from lane -1, a target of 1 calls
    /// ChangeLaneToRight twice, which updates previousLane, animation and OnChangeLane for each
    /// step.
    /// </summary>
    public void ChangeLane(Lane lane)
    {
        int destinationLane = (int)lane;

        //check if already in that lane
        if (destinationLane == currentLane)
            return;

        //lane number left is -1, middle lane is 0, and right is 1
        //calculate how many time to fire change lane method (helpful if player is swiping in the air)
        if(destinationLane > currentLane)
        {
            int lanesCrossed = destinationLane - currentLane;
            for(int i = 0; i < lanesCrossed; i++)
            {
                ChangeLaneToRight();
            }
        }
        else
        {
            int lanesCrossed = currentLane - destinationLane;
            for (int i = 0; i < lanesCrossed; i++)
            {
                ChangeLaneToLeft();
            }
        }
    }

	/// <summary>
	/// Steps one lane right unless already in lane 1. If the forward ray sees a death collider
	/// closer than speed / 4 (2.5 at speed 10), the collider radius drops to 0.1 for a tight
	/// squeeze (StandUp restores it), a spin animation plays and a quick evade is counted, scoring
	/// 100 after 0.5 s; the spinRight check stops the same spin from scoring twice.
	/// </summary>
	void ChangeLaneToRight() {
		if (currentLane < 1) {
			state.laneChangeActive = true;
			previousLane = currentLane;
			currentLane += 1;
            if (rayCast.collided
                && rayCast.hitInfo.distance < (speed / 4)
                && rayCast.hitInfo.collider.CompareTag("DeathCollider"))
            {
                //dodge!!!
                controller.radius = 0.1f;
                if (!animator.GetBool(HashIDs.spinRight))
                {
                    SetAnimBool(HashIDs.transRight, false);
                    SetAnimBool(HashIDs.transLeft, false);
                    SetAnimBool(HashIDs.spinRight, true);
                    SetAnimBool(HashIDs.spinLeft, false);
                    //Do the quick evade stuff here
                    StartCoroutine(GrantScorePoints(100, "Awesome!\n"));
                    gameState.playStats.quickEvades++;
                    MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 0.4f, UnityEngine.Random.Range(0.8f, 1.2f), 0, "whip1");
                }
            }
            else if (!animator.GetBool(HashIDs.transRight))
            {
                SetAnimBool(HashIDs.transRight, true);
                SetAnimBool(HashIDs.transLeft, false);
                SetAnimBool(HashIDs.spinRight, false);
                SetAnimBool(HashIDs.spinLeft, false);
                MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 0.2f, UnityEngine.Random.Range(0.7f, 1.0f), 0, "whip1");
            }

            if (OnChangeLane != null) {
				OnChangeLane();
			}
		}
	}
	
	/// <summary>
	/// Mirror of ChangeLaneToRight for the left side, bounded at lane -1, with the same quick-evade
	/// test and scoring.
	/// </summary>
	void ChangeLaneToLeft() {
		if (currentLane > -1) {
			state.laneChangeActive = true;
			previousLane = currentLane;
			currentLane -= 1;
            if (rayCast.collided
                && rayCast.hitInfo.distance < (speed / 4)
                && rayCast.hitInfo.collider.CompareTag("DeathCollider"))
            {
                //dodge!!!
                controller.radius = 0.1f;
                if (!animator.GetBool(HashIDs.spinLeft))
                {
                    SetAnimBool(HashIDs.transRight, false);
                    SetAnimBool(HashIDs.transLeft, false);
                    SetAnimBool(HashIDs.spinRight, false);
                    SetAnimBool(HashIDs.spinLeft, true);
                    StartCoroutine(GrantScorePoints(100, "Awesome!\n"));
                    gameState.playStats.quickEvades++;
                    MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 0.4f, UnityEngine.Random.Range(0.8f, 1.2f), 0, "whip1");
                }
            }
            else if (!animator.GetBool(HashIDs.transLeft))
            {
                SetAnimBool(HashIDs.transRight, false);
                SetAnimBool(HashIDs.transLeft, true);
                SetAnimBool(HashIDs.spinRight, false);
                SetAnimBool(HashIDs.spinLeft, false);
                MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 0.2f, UnityEngine.Random.Range(0.7f, 1.0f), 0, "whip1");
            }

            if (OnChangeLane != null) {
				OnChangeLane();
			}
		}
	}

	/// <summary>
	/// Bounce back to the lane just left, recording the time that the cornered-death and
	/// minimum-interval checks in OnControllerColliderHit compare against.
	/// </summary>
	public void SideBump() {
		ReverseLaneChange();
		sideBumpTimer = gameState.playStats.elapsedTime;
		ShakeCamera(0.7f, 0.5f);
        if (MasterAudio.SoundsReady)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("bump", transform);
        }
    }
    /// <summary>
    /// Same bounce, but to an explicit lane through ChangeLane, which may step across more than one
    /// lane.
    /// </summary>
    public void SideBump(Lane goBackTolane)
    {
        ChangeLane(goBackTolane);

        sideBumpTimer = gameState.playStats.elapsedTime;
        ShakeCamera(0.7f, 0.5f);
        if (MasterAudio.SoundsReady)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("bump", transform);
        }
    }

    /// <summary>
    /// Swaps previous and current lanes so TransitionLane heads back. Reversing a move from -1 to 0
    /// gives current -1 and previous 0, a negative difference, so transLeft is set.
    /// </summary>
    public void ReverseLaneChange() {
		int newLane = previousLane;
		state.laneChangeActive = true;
		previousLane = currentLane;
		currentLane = newLane;
		
		//moving from right to center, currentLane - previousLane is +, so transRight should become true
		if (currentLane - previousLane > 0) {
            SetAnimBool(HashIDs.transRight, true);
            SetAnimBool(HashIDs.transLeft, false);
		}
		else {
            SetAnimBool(HashIDs.transRight, false);
            SetAnimBool(HashIDs.transLeft, true);
		}
	}

	/// <summary>
	/// Moves the camera target against the lateral offset: currentOffset 1.6 with an amount of 0.2
	/// sets local x to -0.32.
	/// </summary>
	void SetCameraTargetOffset() {
		var tempOffset = cameraTarget.localPosition;
        cameraTarget.localPosition = new Vector3(-currentOffset * cameraLaneOffsetAmount, tempOffset.y, tempOffset.z);
	}
	
	/// <summary>
	/// Recomputes currentOffset from the real position against turnPivot, advances it by speed *
	/// laneChangeSpeed * dt toward the target lane, and trims the last step so it lands exactly on
	/// the target. With speed 10, laneChangeSpeed 2 and a 0.02 s step each step moves 0.4; from 1.5
	/// heading to lane 1 the raw 1.9 is cut, valChange becomes 0.1 and the offset 1.6. Once the
	/// offset equals the target, it clears the flags and raises OnChangeLaneComplete.
	/// </summary>
	Vector3 TransitionLane() {
		if (currentOffset != (currentLane * laneWidth)) {
			int currentMove = currentLane - previousLane;
            
			if (state.running) {
				//need to calculate how far the player has gone along the axis they are on
				float moveAxisX = Mathf.Abs(moveDirection.x);
				float moveAxisZ = Mathf.Abs(moveDirection.z);
                if (moveAxisX > moveAxisZ)
                {
					currentOffset = -moveDirection.x * (transform.localPosition.z - turnPivot.z);
				}
                else if (moveAxisZ > moveAxisX)
                {
					currentOffset = moveDirection.z * (transform.localPosition.x - turnPivot.x);
				}
                else //diagonal
                {
					currentOffset = transform.localPosition.x - turnPivot.x;
				}
			}
            else if(state.runningInPlace)
            {
                currentOffset = transform.localPosition.x;
            }
			
			float valChange = (speed * laneChangeSpeed) * Time.fixedDeltaTime;
			
			currentOffset += (currentMove * valChange);
			
			// The clamps set exact values, which is what lets the equality test at the top end the
			// lane change.
			if (currentLane < 0 && currentOffset < -laneWidth) {
				valChange += (currentOffset + laneWidth);
				currentOffset = -laneWidth;
			}
			else if (currentLane > 0 && currentOffset > laneWidth) {
				valChange -= (currentOffset - laneWidth);
				currentOffset = laneWidth;
			}
			else if (currentLane == 0) {
				// Moving into the center lane, the offset stops at 0 from whichever side it comes.
				if (currentMove > 0 && currentOffset > 0) {
					valChange -= (currentOffset);
					currentOffset = 0;
				}
				else if (currentMove < 0 && currentOffset < 0) {
					valChange += (currentOffset);
					currentOffset = 0;
				}
			}

            Vector3 newMoveVector = transform.right * currentMove * valChange;
            return newMoveVector;
		}

        // Reached once the offset matches the target; laneChangeActive is checked so the
        // completion event fires once per change.
        if (state.laneChangeActive)
        {
            state.laneChangeActive = false;
            SetAnimBool(HashIDs.transLeft, false);
			SetAnimBool(HashIDs.transRight, false);
			SetAnimBool(HashIDs.spinLeft, false);
			SetAnimBool(HashIDs.spinRight, false);
            if (OnChangeLaneComplete != null) {
                OnChangeLaneComplete();
            }
        }
        return Vector3.zero;
    }

    public void PushUp()
    {
        if (powerUpper.IsSpeedActive())
        {
        }
        else if (powerUpper.IsPowerActive(ItemType.Shield))
        {
        }
    }

	/// <summary>
	/// Works out where the corner turn happens. The point where the current lane meets the new axis
	/// is turnPivot moved along moveDirection by currentLane * modifierToLane * laneWidth: pivot z
	/// 50, moving +z, lane 1, turning right gives z 48.4. If that point is still ahead it is used;
	/// if not, the pivot itself; if not, one lane past the pivot when that is within a lane width.
	/// Any of these sets readyToTurn, starts the turn animation and effects, blocks lane changes
	/// and tweens the camera target toward the new heading.
	/// </summary>
	public void PrepForTurn() {
        readyToTurn = false;
        int modifierToLane = 0;
        //calculate modifierToLane based on turn new axis 
		if (turnRight) {
            modifierToLane = -1;
		}
		else {
            modifierToLane = 1;
        }

        if(!state.syncMoveActive)
            EnableWeapon(new Vector3(0, 0.4f, 0.4f), 0f, WeaponType.Feet);

        //find new lane location based on new axis / calculate distance to turn based off of new axis
        Vector3 nextLaneLocation = turnPivot + (currentLane * modifierToLane * laneWidth) * moveDirection;

        //do not set readytoturn flag if distance is less than tolerance
        Vector3 distanceVector = Vector3.Scale(nextLaneLocation - transform.position, moveDirection);
		// Scale by moveDirection gives a signed distance that is positive ahead of the character
		// for either sign of the axis; a point that has already been passed cannot be the turn
		// point.
		if (distanceVector.z > 0.00001f || distanceVector.x > 0.00001f) {
            turnAt = nextLaneLocation; //set where moveCorner must be called - only for runner style
            
            //player's going to turnAt the angle of the lane they are heading into
            turnIntoLane = currentLane;
            readyToTurn = true;
        }
        else {
            distanceVector = Vector3.Scale(turnPivot - transform.position, moveDirection);
			if (distanceVector.z > 0.00001f || distanceVector.x > 0.00001f) {
                turnAt = turnPivot; //set where moveCorner must be called - only for runner style

                //player's going to turnAt the angle at lane 0
                turnIntoLane = 0;
                readyToTurn = true;
            }
            else if (Mathf.Abs(distanceVector.z + distanceVector.x) < laneWidth) { //two lanes ahead and moved one lane right (typically), turnpivot is far left relative to char
                turnAt = turnPivot + (laneWidth * moveDirection); //set where moveCorner must be called - only for runner style

                //player's going to turnAt the angle of the lane they were in previously
                turnIntoLane = modifierToLane;
                readyToTurn = true;
            }
		}

        //extra state changes for when ready to turn
		if (readyToTurn) {
			//animation flag
			if (turnRight) {
                SetAnimBool(HashIDs.turnRight, true);
			}
			else {
                SetAnimBool(HashIDs.turnLeft, true);
			}

			// Slide effects and sound only when turning on the ground without the speed power;
			// TurnCorner stops them.
			if (controller.isGrounded && !powerUpper.IsPowerActive(ItemType.Speed)) {
				fxHandler.PlayFX(1, false, new Vector3(0f,0f,-0.5f), Vector3.zero, transform);
				fxHandler.PlayFX(2, false, new Vector3(0f, 0f, -0.3f), Vector3.zero, transform);
                if (MasterAudio.SoundsReady)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget("slide", transform);
                }
            }
		}

		//animate camera	
		float cameraOffsetVertical = cameraTarget.localPosition.y;
		float cameraRotationTime;

        // Camera tween duration is the distance to turnAt along the larger axis divided by speed,
        // for example 3.4 units at speed 10 gives 0.34 s, so the camera finishes as the character
        // reaches the corner.
        if (distanceVector.z > distanceVector.x) {
			cameraRotationTime = Mathf.Abs(turnAt.z - transform.position.z) / speed;
		}
		else {
			cameraRotationTime = Mathf.Abs(turnAt.x - transform.position.x) / speed;
		}

        if (readyToTurn) {
            // Lane changes stay blocked until TurnCorner sets laneChangeEnabled again, which keeps
            // turnIntoLane valid.
            state.laneChangeEnabled = false;
        }
        // The camera tweens to the offset of the lane it will be in after the turn and turns to
        // face -modifierToLane * transform.right, which is the new heading (transform.right for a
        // right turn).
        Vector3 cameraHeightOffset = new Vector3(0, cameraOffsetVertical, -turnIntoLane * modifierToLane * laneWidth * cameraLaneOffsetAmount);
		StartCoroutine(TweenPosition(cameraTarget, cameraHeightOffset, cameraRotationTime, EaseType.Out));
        StartCoroutine(TweenRotation(cameraTarget, -modifierToLane * transform.right, cameraRotationTime, EaseType.Out));
	}
	
    /// <summary>
    /// Eased move of a transform in local or world space. Progress goes up by fixedDeltaTime /
    /// duration each time it resumes, and the loop stops early once readyToTurn is cleared, because
    /// TurnCorner then places the camera target itself. A zero duration moves straight to the
    /// destination.
    /// </summary>
    IEnumerator TweenPosition(Transform obj, Vector3 destination, float duration, EaseType easeType, bool worldPosition = false) {
		if (duration == 0) {
            if (worldPosition)
            {
                obj.position = destination;
            }
            else
            {
                obj.localPosition = destination;
            }
            yield break;
		}

		float t = 0f;
		float lerpSpeed = 1f / duration;
		Vector3 origPos;
		
		if (worldPosition)
        {
			origPos = obj.position;
        }
		else
        {
			origPos = obj.localPosition;
        }
		
		if (worldPosition) {
			while (t < 1f) {
                if (!readyToTurn)
                {
                    break;
                }
				t += lerpSpeed * Time.fixedDeltaTime;
				if (t > 1f) {
					t = 1f;
				}
                obj.position = Vector3.Lerp(origPos, destination, Utils.Ease(t, easeType));
                yield return null;
            }
		}
		else {
			while (t < 1f) {
                if (!readyToTurn)
                {
                    break;
                }
                t += lerpSpeed * Time.fixedDeltaTime;
				if (t > 1f) {
					t = 1f;
				}
				obj.localPosition = Vector3.Lerp(origPos, destination, Utils.Ease(t, easeType));
                yield return null;
            }
		}
	}

    /// <summary>
    /// Eased rotation that blends the starting forward vector toward lookAt; like TweenPosition it
    /// stops early when readyToTurn clears, and a zero duration snaps at once.
    /// </summary>
    IEnumerator TweenRotation(Transform obj, Vector3 lookAt, float duration, EaseType easeType) {
		if (duration == 0) {
			obj.rotation = Quaternion.LookRotation(lookAt);
            yield break;
        }

		Vector3 objForward = obj.forward;
		float t = 0f;
		float lerpSpeed = 1f / duration;
		
		while (t < 1f) {
            if (!readyToTurn)
            {
                break;
            }
            
            t += lerpSpeed * Time.fixedDeltaTime;
			if (t > 1f) {
				t = 1f;
			}

			obj.rotation = Quaternion.LookRotation(Vector3.Lerp(objForward, lookAt, Utils.Ease(t, easeType)));
            yield return null;
        }
	}

	/// <summary>
	/// Returns true once the signed distance to turnAt along the travel axis is within 2% of speed
	/// (0.2 at speed 10, one step at 0.02 s), so the character turns within one step of the point.
	/// With the speed power it starts the pre-turn animation from speedTurnTriggerDistance * speed
	/// away but still returns false until close.
	/// </summary>
	bool ShouldCharacterTurn() {
        Vector3 distanceVector = Vector3.Scale(turnAt - transform.position, moveDirection);

        float speedTolerance = speed * 0.02f;

        float absoluteX = Mathf.Abs(moveDirection.x);
        float absoluteZ = Mathf.Abs(moveDirection.z);
        float distance = 0;

        if(absoluteZ > absoluteX)
        {
            distance = distanceVector.z;
        }
        else
        {
            distance = distanceVector.x;
        }


        if (distance <= speedTolerance)
        {
            return true;
        }
        else if(distance <= speedTurnTriggerDistance * speed && powerUpper.IsPowerActive(ItemType.Speed))
        {
            //start animation
            if (turnRight)
            {
                SetAnimBool(HashIDs.preTurnRight, true);
            }
            else if (turnLeft)
            {
                SetAnimBool(HashIDs.preTurnLeft, true);
            }
        }

        return false;
    }

    /// <summary>
    /// Performs the turn. It snaps the character onto turnAt along the old axis, moves it into
    /// turnIntoLane while adjusting the offset, and rotates moveDirection by a cross product:
    /// (0,0,1) crossed with up gives (-1,0,0) for a left turn, and with -up (1,0,0) for a right
    /// one. It then resets turn flags, schedules the weapon off and puts the camera target back
    /// behind the new lane.
    /// </summary>
    void TurnCorner() {
        state.laneChangeEnabled = true;

        SetAnimBool(HashIDs.turnLeft, false);
        SetAnimBool(HashIDs.turnRight, false);

        SetAnimBool(HashIDs.preTurnLeft, false);
        SetAnimBool(HashIDs.preTurnRight, false);

        if (powerUpper.IsPowerActive(ItemType.Speed))
        {
            if (turnRight)
            {
                animator.SetTrigger(HashIDs.hoverTurnRight);
            }
            else if (turnLeft)
            {
                animator.SetTrigger(HashIDs.hoverTurnLeft);
            }
        }

        Vector3 rotationTemp = Vector3.up;
		if (turnRight) {
            rotationTemp = -rotationTemp;
		}

        // Only the old travel axis is kept, so the leftover distance or overshoot to turnAt is
        // removed along that axis and the lateral position is unchanged.
        Vector3 bumpMoveDirection = Vector3.Scale(turnAt  - transform.position, new Vector3(Mathf.Abs(moveDirection.x), 0 , Mathf.Abs(moveDirection.z)));

        SetCurrentLane(turnIntoLane, true);

        turnLeft = false;
        turnRight = false;
        
        moveDirection = Vector3.Cross(moveDirection, rotationTemp);
        transform.rotation = Quaternion.LookRotation(moveDirection, Vector3.up);
        transform.position += bumpMoveDirection;

        readyToTurn = false;
        // PrepForTurn armed the foot weapon outside rides; it stays on 0.2 s past the corner.
        Invoke("DisableWeapon", 0.2f);
		
		cameraTarget.localRotation = Quaternion.identity;
        cameraTarget.localPosition = new Vector3(laneWidth * -currentLane * cameraLaneOffsetAmount, cameraTarget.localPosition.y, 0);

        MasterAudio.StopSoundGroupOfTransform(transform, "slide");
        fxHandler.StopFX(1);
        fxHandler.StopFX(2);
    }

    /// <summary>
    /// Does nothing when the lane is unchanged. With setOffset, currentOffset moves by the lane
    /// difference times laneWidth, so moving from 0 to 1 adds 1.6.
    /// </summary>
    public void SetCurrentLane(int lane, bool setOffset = false) {
        if (currentLane != lane)
        {
            previousLane = currentLane;
            currentLane = lane;

            if (setOffset)
            {
                currentOffset += ((currentLane - previousLane) * laneWidth);
            }
        }
    }
    
	/// <summary>
	/// Slide under obstacles: LieDown shrinks the collider and schedules StandUp after 0.87 s, and
	/// outside rides a weapon is armed ahead of the feet. If already sliding, the slide animation
	/// restarts from its first frame instead of setting the flags again.
	/// </summary>
	public void DodgeDown() {
        CancelInvoke("StandUp");
		LieDown(0.87f);
        if (!state.syncMoveActive) 
            EnableWeapon(new Vector3(0, 0.4f, 1.0f));

        if (animator.GetBool(HashIDs.dodgeDown) && !state.syncMoveActive)
        {
            animator.Play(HashIDs.navDodgeDown, 0, 0f);
        }
        else
        {
            SetAnimBool(HashIDs.transLeft, false);
            SetAnimBool(HashIDs.transRight, false);
            SetAnimBool(HashIDs.jumping, false);
            SetAnimBool(HashIDs.jumpingBig, false, true);
            SetAnimBool(HashIDs.dodgeDown, true);
            if (state.syncMoveActive)
                SetAnimFloat(HashIDs.variation, 1f);
        }

		fxHandler.PlayFX(2, false, new Vector3(0f, 0f, 0.7f), Vector3.zero, transform);
        shouldDodgeWhenGrounded = false;
        state.dodgeDownActive = true;
        MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 1f, UnityEngine.Random.Range(0.8f, 1f), 0, "whip2");
        if(OnDodgeDown != null)
        {
            OnDodgeDown();
        }
	}

    /// <summary>
    /// Crouched capsule: height at most 0.6 with center y 0.3, so its bottom stays at the
    /// character's feet, and radius at most 0.3. A positive duration schedules StandUp, and any
    /// earlier pending StandUp is cancelled first.
    /// </summary>
    public void LieDown(float duration = 0) {
        CancelInvoke("StandUp");
		if (controller.height > 0.6f) {
			controller.height = 0.6f;
		}
		
		controller.center = new Vector3(controllerCenter.x, 0.3f, controllerCenter.z);
		
		if (controller.radius > 0.3f) {
			controller.radius = 0.3f;
		}
		
		state.standingUp = false;

		if (duration > 0) {
			Invoke("StandUp", duration);
		}
    }

    /// <summary>
    /// Restores the saved capsule. When the restored capsule reaches further below its center than
    /// the current one, a ray from the current center down to where the full capsule's bottom would
    /// be lifts the character to any hit point so it does not stand up inside the ground. With a
    /// saved height 2 and center y 1 against a crouched 0.6 and 0.3, the ray is 0.3 long and ends
    /// at the feet.
    /// </summary>
    public void StandUp() {
		if (!state.dead) {

            float totalFinalHeight = (controllerHeight - controllerCenter.y);
            float additionalHeightToAdd =  (controllerHeight - controllerCenter.y) - (controller.height  - controller.center.y);
            if(additionalHeightToAdd > 0)
            {
                //raycast down to make sure they don't stand partially underground
                rayCastLength = totalFinalHeight + (controller.center.y - controllerCenter.y);
                Vector3 characterToRayStart = controller.center;

                if (Physics.Raycast(transform.position + characterToRayStart, -Vector3.up, out standUpRayHit, rayCastLength, 1 | 1 << 8 | 1 << 11))
                {
                    //hit, raise character up by tweening to hit point
                    transform.position = standUpRayHit.point;
                }
            }
		}
        // Ends a slide; the weapon stays armed while the falling flag is set, because the landing
        // logic uses it.
        if (state.dodgeDownActive) {
			state.dodgeDownActive = false;
            SetAnimBool(HashIDs.dodgeDown, false);
			if (!animator.GetBool(HashIDs.isFalling)) {
				DisableWeapon();
			}
			fxHandler.StopFX(2);
		}
		controller.height = controllerHeight;
        controller.center = controllerCenter;
        controller.radius = controllerRadius;
		
		state.standingUp = true;
	}

	/// <summary>
	/// Clears the buffered jump; JumpWhenGrounded schedules this to bound the buffer window.
	/// </summary>
	public void CancelJumpWhenGrounded() {
		shouldJumpWhenGrounded = false;
	}
	
	/// <summary>
	/// Buffers a jump for SetAnimState to run on the next grounded step; a positive timeWindow
	/// drops the request if landing does not happen in time.
	/// </summary>
	public void JumpWhenGrounded(float timeWindow = 0) {
		shouldJumpWhenGrounded = true;
		if (timeWindow > 0) {
			Invoke("CancelJumpWhenGrounded", timeWindow);
		}
	}

	/// <summary>
	/// Starts a jump of the highest-priority available type: bar jump, vault or roll, wall run exit
	/// or wall jump, fancy jump, quick vault, then a plain or double jump. Most branches set
	/// state.jump, which MoveCharacter turns into upward velocity on the next step. If a tween is
	/// ready afterwards, the tween runs instead and state.jump is cleared.
	/// </summary>
	public void Jump() {
        if (OnJumpStart != null)
        {
            if (Debug.isDebugBuild)
                Debug.Log("OnBeforeJump was TRIGGERED");
            OnJumpStart();
        }

		CancelJumpWhenGrounded();
        
		shouldDodgeWhenGrounded = false;
		CancelInvoke("StandUp");
        
		if (!state.standingUp) {
			StandUp();
		}
		
		state.inAir = true;
        SetAnimBool(HashIDs.isFalling, false);
        SetAnimBool(HashIDs.isGrounded, false);
		SetAnimBool(HashIDs.transLeft, false);
		SetAnimBool(HashIDs.transRight, false);
        // Resets the jump blend to the basic jump; the double-jump branch sets it to 1.
        SetAnimFloat(HashIDs.jumpType, 0f, true);

        //new order of jumps: bar jump (specific columns), vault jumps, wall run jumps, fancy jumps, double jump, basic jumps
        // basic jumps are just regular jumps
        if (state.barJumpEnabled && state.barJumpActive)
        {
            //big jump
            SetAnimBool(HashIDs.jumpingBig, true);
        }
        else if (state.vaultEnabled && ((state.vaultActive && tweenManager.IsTweenReady("vault")) || (state.rollActive && tweenManager.IsTweenReady("pushOut"))))
        {
            //vault jump, if vault active, but at far end already, goes to wallrun
            if (state.rollActive)
            {
                SetAnimBool(HashIDs.roll, true, true);
            }
            else
            {
                SetAnimBool(HashIDs.vault, true, true);
            }
            // Vault and roll shrink the capsule to a quarter of its height and raise it to center
            // y 1.25 so it clears the obstacle; they do not set state.jump, so the motion comes
            // from the tween started below.
            controller.height = controllerHeight * 0.25f;
            controller.center = new Vector3(controllerCenter.x, 1.25f, controllerCenter.z);
            state.standingUp = false;
            state.vaultActive = false;
            state.rollActive = false;

            MasterAudio.PlaySound3DFollowTransformAndForget("player_jump", transform);
        }
        else if (state.wallRunEnabled && state.wallRunActive)
        {
            //in the middle of wallrun, need to determine how to leave wallrun
            if (animator.GetBool(HashIDs.wallRunLeft) || animator.GetBool(HashIDs.wallRunRight))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Wallrun - already on the wall");
                if (tweenManager.tweening)
                {
                    // A wall-run tween in progress is stopped before leaving the wall.
                    tweenManager.StopTween("wallRun");
                }

                if (!tweenManager.IsTweenReady())
                {
                    // 50/50 choice between the jump-off-wall and the plain jump animation when no
                    // tween is queued.
                    if (UnityEngine.Random.Range(0, 2) == 1)
                    {
                        //jumpOffWall
                        SetAnimBool(HashIDs.jumpOffWall, true, true);
                    }
                    else
                    {
                        //jumping
                        SetAnimBool(HashIDs.jumping, true, true);
                    }
                }
                else
                {
                    //jumping
                    SetAnimBool(HashIDs.jumping, true, true);
                    // Cancels the earlier scheduled flag reset so the jumping flag is not cleared
                    // in the middle of the hop to the next wall.
                    CancelInvoke("TurnOffJumpAnimFlag");

                    //continue with wallrun to the end (don't want the camera to cancel the offset distance)
                    state.laneChangeActive = true;
                    swipeSuspended = true;
                    state.dodgeDownEnabled = false;
                    state.wallRunActive = true;

                }
            }
            else
            {
                //check if it's a jumping tween while wallrunning; start play anim and start tween
                Tween nextTween = tweenManager.GetNextTween();
                // Starts the first wall run only when the next queued tween is a wall jump into
                // the lane the character is in.
                if (nextTween != null && nextTween.tweenName == "wallJump" && nextTween.laneNumber == currentLane)
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("Wallrun - starting first wall run");
                    if (tweenManager.tweening)
                    {
                        tweenManager.StopTween(false);
                    }
                    //start wallrunning
                    SetAnimBool(HashIDs.jumping, true, true);
                    CancelInvoke("TurnOffJumpAnimFlag");
                    swipeSuspended = true;
                    state.dodgeDownEnabled = false;
                    state.wallRunActive = true;

                }
            }

            if (Debug.isDebugBuild)
                Debug.Log("Wallrun - adjust capsule and check if wallJump tween");
            
            controller.height = controllerHeight * 0.75f;
            state.standingUp = false;

            //jump instead off the wall if not a wallJump Tween
            if (!tweenManager.IsTweenReady("wallJump"))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Wallrun - Deactivating WallRun and then jumping");
                tweenManager.StopTween("wallRun");
                state.jump = true;
            }

            MasterAudio.PlaySound3DFollowTransformAndForget("player_jump", transform);
        }
        else if (state.jumpFancyActive && !powerUpper.IsPowerActive(ItemType.Leap))
        {
            //dancing jump
            SetAnimBool(HashIDs.jumpFancy, true, true);
            state.jump = true;
            state.jumpFancyActive = false;
            
            MasterAudio.PlaySound3DFollowTransformAndForget("player_jump", transform);
        }
        else
        {
            //check for quick vault
            if (state.quickVaultEnabled && !state.syncMoveActive
                && rayCast.collided
                && rayCast.hitInfo.distance < (speed / 4)
                && !powerUpper.IsPowerActive(ItemType.Leap))
            {
                // Quick vault over a death-collider obstacle one unit high within speed / 4 ahead:
                // half jump height, animator speed speed / 10 (1.5 at speed 15) and a small
                // capsule raised to center y 2. SetAnimState restores animator speed and jump
                // multiplier on landing.
                Collider obs = rayCast.hitInfo.collider;
                Obstacle od = obs.transform.GetComponentInParent<Obstacle>();
                if (obs.CompareTag("DeathCollider") && od != null && od.dimensions.y == 1)
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("Quick Vault Over " + obs.transform.root.name);
                    SetAnimBool(HashIDs.quickVault, true);
                    jumpMultiplier = 0.5f;
                    animator.speed = speed / 10;
                    if (controller.radius > 0.3f)
                    {
                        controller.radius = 0.3f;
                    }
                    if (controller.height > 0.6f)
                    {
                        controller.height = 0.6f;
                    }
                    controller.center = new Vector3(controllerCenter.x, 2f, controllerCenter.z);
                    StartCoroutine(GrantScorePoints(100, "Awesome!\n"));
                    gameState.playStats.quickEvades++;
                    state.jump = true;
                }
            }

            //in the end, do jump if didn't qualify for other types of jumps
            if (!state.jump) {
				
				// Plain jump capsule: three quarters of the standing height with center y 1.2.
				controller.height = controllerHeight * 0.75f;
				controller.center = new Vector3(controllerCenter.x, 1.2f, controllerCenter.z);

                //double jump, only on second jump
                if (state.doubleJumpEnabled && state.doubleJumping)
                {
                    //successful double jump
                    CancelInvoke("TurnOffJumpAnimFlag");
                    // Restarting secondsInAir resets the quadratic gravity term, so the second
                    // jump gets the full jump velocity against fresh gravity.
                    secondsInAir = 0;
                    SetAnimFloat(HashIDs.jumpType, 1, true);
                    animator.Play(HashIDs.navJump, 0, 0);
                }

                SetAnimBool(HashIDs.jumping, true);
                
                state.jump = true;
			}
			
			state.standingUp = false;
		}
		
        // The jumping animator flags are cleared 0.4 s later unless a branch above cancelled this
        // schedule.
        Invoke("TurnOffJumpAnimFlag", 0.4f);

        // A ready tween takes over the jump: the physical jump flag is cleared, so neither OnJump
        // nor the upward velocity happens.
        if (tweenManager.IsTweenReady())
        {
            //tween exists, so we're doing a tween jump
            state.jump = false;
            tweenManager.StartTween(0);
            MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 0.4f, UnityEngine.Random.Range(1f, 1.3f), 0, "whip3");
        }
        
        // OnJump is raised only for a physical jump.
        if (state.jump){
            MasterAudio.PlaySound3DAtTransformAndForget("whip", transform, 0.4f, UnityEngine.Random.Range(1f, 1.3f), 0, "whip3");
            if (OnJump != null) {
                OnJump();
            }
        }
        
    }

    /// <summary>
    /// Clears the jump flags; vertical motion is not affected.
    /// </summary>
    void TurnOffJumpAnimFlag()
    {
        SetAnimBool(HashIDs.jumping, false);
        SetAnimBool(HashIDs.jumpingBig, false, true);
    }

    /// <summary>
    /// Keyboard time scaling in 0.1 steps; fixedDeltaTime follows the scale, so 0.5 gives 0.01 s
    /// physics steps.
    /// </summary>
    void ScaleTime() {
		if (Input.GetKeyDown(KeyCode.Comma)) {
			if (Time.timeScale >= 0.1f) {
				Time.timeScale -= 0.1f;
			}
		}
		else if (Input.GetKeyDown(KeyCode.Period)) {
			Time.timeScale += 0.1f;
		}
		else if (Input.GetKeyDown(KeyCode.Slash)) {
			Time.timeScale = 1f;
		}
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}

	/// <summary>
	/// Exact matches for the four axis directions; any other value returns an empty string.
	/// </summary>
	public string GetMoveDirection() {
        if (moveDirection == Vector3.forward) {
            return "z";
		}
        if(moveDirection == -Vector3.forward) {
			return "-z";
		}
		if (moveDirection == Vector3.right) {
			return "x";
		}
        if(moveDirection == -Vector3.right) {
            return "-x";
		}
		return string.Empty;
	}

	/// <summary>
	/// Runs every physics step after movement. On the first grounded step it shakes the camera,
	/// restores values changed by vaults and quick vaults, resets the jump and vault flags, stands
	/// up unless a jump or dodge is buffered, and raises OnLand; buffered dodge and jump requests
	/// are then used. On the first airborne step it enables drops; while falling it switches to the
	/// falling animation and, under Leap, steers the obstacle ray and may start a swipe tutorial.
	/// </summary>
	void SetAnimState() {
		if (controller.isGrounded) {
			if (!wasGroundedLastFrame) {

                // With terminalVelocity -120 the split is -30: falls faster than that shake with
                // 0.8, others with 1.2.
                if(directionVector.y < terminalVelocity * 0.25f)
                    ShakeCamera(0.8f, 0.5f);
                else
                    ShakeCamera(1.2f, 0.5f);

                // Vaults and quick vaults change animator speed and jumpMultiplier; they are
                // restored here, but during a ride the flyer jump multiplier is kept.
                if (animator.GetBool(HashIDs.isFalling) || animator.GetBool(HashIDs.jumpingBig) 
                    || animator.GetBool(HashIDs.vault) || animator.GetBool(HashIDs.quickVault)
                    || animator.GetBool(HashIDs.quickerVault)) {
					fxHandler.PlayFX(2, true, new Vector3(0f, 0f, 0.7f), Vector3.zero, transform);
                    animator.speed = 1f;
                    if(!state.syncMoveActive)
                        jumpMultiplier = 1f;
				}

				// Landing from a fall arms the feet weapon for 0.5 s; other landings only schedule
				// it off.
				if (animator.GetBool(HashIDs.isFalling)) {
					EnableWeapon(Vector3.zero, 0f, WeaponType.Feet, 0.5f);
				}
				else {
					Invoke("DisableWeapon", 0.5f);
				}

                state.inAir = false;
                state.doubleJumping = false;
                state.syncMoveJustEnded = false;

                SetAnimBool(HashIDs.isGrounded, true);
                SetAnimBool(HashIDs.isFalling, false);
                SetAnimBool(HashIDs.jumping, false);
                SetAnimBool(HashIDs.jumpingBig, false, true);
                SetAnimBool(HashIDs.jumpOffWall, false, true);
                SetAnimBool(HashIDs.jumpFancy, false, true);
                //vault comes after big jump, but it shouldn't matter, because having the flag true means 
                //the player landaed before it was done
                SetAnimBool(HashIDs.vault, false, true);
                SetAnimBool(HashIDs.roll, false, true);
                SetAnimBool(HashIDs.wallRunLeft, false, true);
                SetAnimBool(HashIDs.quickVault, false, true);
                SetAnimBool(HashIDs.quickerVault, false, true);
                
				//sometimes player can jump while seemingly on grouind, so this is to suppress
				//thd landing effect in that situation. landing effect also only happens when unity say it's touching the ground
				if (checkForObstaclesBelow || shouldDodgeWhenGrounded || lastInAirVelocity.y < -25f) {
				    if(!powerUpper.IsPowerActive(ItemType.Speed))
				    		MasterAudio.PlaySound3DFollowTransformAndForget("player_land", transform);
				    checkForObstaclesBelow = false;
					rayCast.directionOffset = Vector3.zero;
				}
				
                state.dropEnabled = false;
				wasGroundedLastFrame = true;
                // A buffered dodge or jump will set the collider shape itself, so standing up here
                // would undo it.
                if(!shouldDodgeWhenGrounded && !shouldJumpWhenGrounded)
                {
                    StandUp();
                }

				if (OnLand != null) {
					OnLand();
				}
			}
			
            // A buffered swipe-down becomes a slide on landing if dodging is allowed; otherwise
            // the request is dropped.
            if(shouldDodgeWhenGrounded && state.dodgeDownEnabled) {
				DodgeDown();
			}
			else {
				shouldDodgeWhenGrounded = false;
			}
			
			if (shouldJumpWhenGrounded) {
				Jump();
			}
		}
		else {
			// Leaving the ground allows one DropDown for this airtime.
			if (wasGroundedLastFrame) {
                state.inAir = true;
                SetAnimBool(HashIDs.isGrounded, false);
                state.dropEnabled = true;
				wasGroundedLastFrame = false;
				fxHandler.StopFX(2);
			}
			lastInAirVelocity = controller.velocity;

			// Tween-driven motion is skipped, so tween arcs do not switch to the falling
			// animation.
			if (lastInAirVelocity.y < 0 && !tweenManager.tweening) {
                if (!animator.GetBool(HashIDs.isFalling)) {
                    state.jumping = false;
                    SetAnimBool(HashIDs.isFalling, true);
                    SetAnimBool(HashIDs.jumping, false);
                    SetAnimBool(HashIDs.jumpingBig, false, true);
                    SetAnimBool(HashIDs.jumpFancy, false, true);
                    SetAnimBool(HashIDs.wallRunLeft, false, true);
                    SetAnimBool(HashIDs.wallRunRight, false, true);

                    // With Leap, the obstacle ray is tilted along the fall and later steps keep
                    // updating it until an obstacle shows up or the character lands.
                    if (powerUpper.IsPowerActive(ItemType.Leap))
                    {
                        rayCast.directionOffset = GetDirectionRayCastOffset();
                        checkForObstaclesBelow = true;
                    }
				}
				else if (checkForObstaclesBelow && !state.laneChangeActive) {
                    //if player doesn't swipe done while in leap ability to dodge, go straight to tutorial
					if (rayCast.collided
                        && rayCast.hitInfo.distance < 8f
                        && gameState.tutorial != null)
					{
                        // Under Leap, a one-lane-wide, non-breakable obstacle within 8 units
                        // starts a swipe tutorial toward an open lane, and tap is suspended until
                        // OnLandStopTutorial runs on landing. In the center lane, a hit to the
                        // right prompts left, otherwise right.
                        Obstacle od = rayCast.hitInfo.collider.GetComponentInParent<Obstacle>();
						
						rayCast.directionOffset = Vector3.zero;
						checkForObstaclesBelow = false;

                        if (od != null && od.breakableObstacle == null && od.dimensions.x == 1) {
                            if (currentLane == -1) {
                                if(!rayCast.CastRay(transform.right * laneWidth))
                                    PlayTutorial(TutorialType.SwipeRight, 4f, 0.1f);
                                OnLand += OnLandStopTutorial;
                                tapSuspended = true;
                            }
                            else if (currentLane == 1) {
                                if (!rayCast.CastRay(-transform.right * laneWidth))
                                    PlayTutorial(TutorialType.SwipeLeft, 4f, 0.1f);
                                OnLand += OnLandStopTutorial;
                                tapSuspended = true;
                            }
                            else {
                                if (rayCast.CastRay(transform.right * laneWidth))
                                    PlayTutorial(TutorialType.SwipeLeft, 4f, 0.1f);
                                else
                                    PlayTutorial(TutorialType.SwipeRight, 4f, 0.1f);
                                OnLand += OnLandStopTutorial;
                                tapSuspended = true;
                            }
                        }
                    }
					else {
						rayCast.directionOffset = GetDirectionRayCastOffset();
					}
				}
                
                if (!state.standingUp)
                {
					StandUp();
				}
			}
		}
	}

	/// <summary>
	/// Direction of motion minus forward, scaled by 0.4: directionVector (0,-10,10) at velocity 10
	/// gives (0,-1,1) - (0,0,1), so (0,-0.4,0), tilting the ray downward.
	/// </summary>
	Vector3 GetDirectionRayCastOffset() {
        return ((directionVector / velocity) - transform.forward) * 0.4f;
	}

	/// <summary>
	/// Removes itself from OnLand after running, so it fires only on the landing right after the
	/// tutorial prompt.
	/// </summary>
	void OnLandStopTutorial() {
		OnLand -= OnLandStopTutorial;
		tapSuspended = false;
        gameState.tutorial.Stop();
    }

    /// <summary>
    /// Fills a Tutorial from the arguments, hands it to the game state's tutorial player and
    /// returns it.
    /// </summary>
    public Tutorial PlayTutorial(TutorialType tutorialType, float duration = 4f, float timeScale = 0.1f, bool mustBeGrounded = false, bool displayMessage = false)
    {
        Tutorial tutorial = new Tutorial();
        tutorial.type = tutorialType;
        tutorial.duration = duration;
        tutorial.timeScale = timeScale;
        tutorial.mustBeGrounded = mustBeGrounded;
        tutorial.displayMessage = displayMessage;

        gameState.tutorial.Play(tutorial);
        return tutorial;
    }
    
    #region Controls

    /// <summary>
    /// The tutorial is told about the swipe before the dead and suspension checks, so tutorials
    /// register input even while swipes are suspended.
    /// </summary>
    public void OnSwipeUp() {
        if (gameState.tutorial != null && gameState.tutorial.isActiveAndEnabled && gameState.tutorial.playing)
            gameState.tutorial.SetPlayerInput(TutorialType.SwipeUp);

        if (state.dead || swipeSuspended || swipeUpSuspended)
            return;

        gameState.playStats.swipeUp++;
        if (state.jumpEnabled && (state.running || state.runningInPlace)) {
            // && binds tighter than ||, so this jumps when wall-running under a tween, when
            // grounded, or within 0.1 s of leaving the ground with no jump pending or running (a
            // grace window for late swipes).
            if((state.wallRunActive && tweenManager.tweening) ||
                (!state.jump && !state.jumping && state.inAir && (secondsInAir < 0.1f) || controller.isGrounded)) {
                Jump();
            }
            else if (state.inAirMovesEnabled && powerUpper.IsPowerActive(ItemType.Leap)) {
                PerformInAirMoves();
			}
            else if (state.syncMoveActive) {
                EndSyncMove();
            }
            else if (state.doubleJumpEnabled && !state.doubleJumping && !tweenManager.tweening && !powerUpper.IsPowerActive(ItemType.Speed)) {
                state.doubleJumping = true;
                Jump();
            }
            else {
                JumpWhenGrounded(0.15f);
            }
        }
    }

    /// <summary>
    /// A swipe-down that also carries a sideways flick becomes a lane change when a one-lane-wide,
    /// non-breakable death obstacle is within speed / 2.5 (4 at speed 10), with no speed or shield
    /// power and no WarpController. Otherwise it buffers a slide for MoveCharacter or SetAnimState
    /// to carry out.
    /// </summary>
    public void OnSwipeDown(Notification notification = null) {
        if (gameState.tutorial != null && gameState.tutorial.isActiveAndEnabled && gameState.tutorial.playing)
            gameState.tutorial.SetPlayerInput(TutorialType.SwipeDown);
        if (state.dead || swipeSuspended || swipeDownSuspended)
            return;

        gameState.playStats.swipeDown++;
        if (state.running || state.runningInPlace) {
			//check if player is about to go into something, change it to way player can go
			if (rayCast.collided
				&& notification != null && notification.data.Count != 0
				&& rayCast.hitInfo.distance < (speed/2.5f)
				&& !powerUpper.IsPowerActive(ItemType.Speed, ItemType.Shield)
                && warpController == null) { //can't be doing a tutorial or speed case
				
				Collider col = rayCast.hitInfo.collider;
				Obstacle od = col.GetComponent<Obstacle>();
				
				if (col.CompareTag("DeathCollider") && od != null && od.dimensions.x == 1 && od.breakableObstacle == null) {
					
                    GameInputHandler.FlickDirection flickABC = (GameInputHandler.FlickDirection)notification.data["swipes"];
                    
                    // The swipe data is a flag set, so a diagonal flick can contain both Left and
                    // Right; Left is tested first.
                    if ((flickABC & GameInputHandler.FlickDirection.Left) != 0 && currentLane > -1) {
                        if (Debug.isDebugBuild)
                            Debug.Log("Changing swipe to LEFT");
                        OnSwipeLeft();
						return;
					}
                    else if ((flickABC & GameInputHandler.FlickDirection.Right) != 0 && currentLane < 1) {
                        if (Debug.isDebugBuild)
                            Debug.Log("Changing swipe to RIGHT");
                        OnSwipeRight();
						return;
					}
				}
			}
			
			//proceed with normal action
			if (state.dodgeDownEnabled) {
				shouldDodgeWhenGrounded = true;
			}
		}
	}
	
    public void OnSwipeLeft(Notification notification = null) {
        if (gameState.tutorial != null && gameState.tutorial.isActiveAndEnabled && gameState.tutorial.playing)
            gameState.tutorial.SetPlayerInput(TutorialType.SwipeLeft);

        if (state.dead || swipeSuspended || swipeLeftSuspended)
            return;

        // With mirrored controls, mirroringControl is set before calling the opposite handler;
        // that handler sees the flag, skips mirroring, clears it and handles the swipe as its own
        // direction, so the two calls do not recurse. The tutorial receives both directions.
        if (gameState.mirrorControls && !mirroringControl)
        {
            mirroringControl = true;
            OnSwipeRight();
            return;
        }

        mirroringControl = false;
        gameState.playStats.swipeLeft++;
        if (state.running || state.runningInPlace) {
            // A pending left turn takes the swipe; it does not also change lanes.
            if (turnLeft) {
                PrepForTurn();
            }
            else if (state.wallRunActive) {
                Tween t = tweenManager.GetNextTween();
                //can only change lanes to where next tween is to avoid collision
                if ((state.jumpEnabled && t != null && t.laneNumber == -1) && ((tweenManager.tweening && currentLane != -1) || controller.isGrounded)) {
                    //jump into next tween
                    if (Debug.isDebugBuild)
                        Debug.Log("Jump to next wall");
                    ChangeLaneToLeft();
                    Jump();
                }
                else if (state.laneChangeEnabled && currentLane != -1) {
                    if (Debug.isDebugBuild)
                        Debug.Log("Change Lane from WallRun");
                    if (!tweenManager.tweening || !tweenManager.IsTweenReady() || controller.isGrounded)
                    {
                        ChangeLaneToLeft();
                    }
                }
            }
            else if (state.laneChangeEnabled) {
                ChangeLaneToLeft();
            }
        }
    }
	
	/// <summary>
	/// Mirror of OnSwipeLeft for the right side and lane 1.
	/// </summary>
	public void OnSwipeRight(Notification notification = null) {
        if (gameState.tutorial != null && gameState.tutorial.isActiveAndEnabled && gameState.tutorial.playing)
            gameState.tutorial.SetPlayerInput(TutorialType.SwipeRight);

        if (state.dead || swipeSuspended || swipeRightSuspended)
            return;

        if (gameState.mirrorControls && !mirroringControl)
        {
            mirroringControl = true;
            OnSwipeLeft();
            return;
        }

        mirroringControl = false;
        gameState.playStats.swipeRight++;
        if (state.running || state.runningInPlace) {
            if (turnRight) {
                PrepForTurn();
            }
            else if (state.wallRunActive) {
                Tween t = tweenManager.GetNextTween();
                //can only change lanes to where next tween is to avoid collision
                if ((state.jumpEnabled && t != null && t.laneNumber == 1) && ((tweenManager.tweening && currentLane != 1) || controller.isGrounded))
                {
                    //jump into next tween
                    if (Debug.isDebugBuild)
                        Debug.Log("Jump to next wall");
                    ChangeLaneToRight();
                    Jump();
                }
                else if (state.laneChangeEnabled && currentLane != 1) {
                    if (Debug.isDebugBuild)
                        Debug.Log("Change Lane from WallRun");
                    if (!tweenManager.tweening || !tweenManager.IsTweenReady()) {
                        ChangeLaneToRight();
                    }
                }
            }
            else if (state.laneChangeEnabled) {
                ChangeLaneToRight();
            }
        }
    }
	
    /// <summary>
    /// notification.data is read for the tutorial, so a tap during a playing tutorial must come
    /// with a notification.
    /// </summary>
    public void OnTap(Notification notification = null) {
        if (gameState.tutorial != null && gameState.tutorial.isActiveAndEnabled && gameState.tutorial.playing)
            gameState.tutorial.SetPlayerInput(TutorialType.Tap, notification.data);

        if (state.dead || tapSuspended)
            return;

            // Tapping only shoots; shooting is unlocked at character level 6 and can be paused by
            // SuspendShooting.
            if (state.shootingEnabled)
                shooter.Shoot(HashIDs.shootStar);
    }
    /// <summary>
    /// Pauses shooting for period seconds; if shooting is already off it does nothing, so it does
    /// not turn shooting on later.
    /// </summary>
    public void SuspendShooting(float period = 0.1f)
    {
        if (state.shootingEnabled)
        {
            state.shootingEnabled = false;
            Invoke("EnableShooting", period);
        }
    }
    public void EnableShooting()
    {
        state.shootingEnabled = true;
    }

    #endregion
    #region Player Control
    /// <summary>
    /// Gives movement back to the animator's root motion.
    /// </summary>
    public void StopRunning()
    {
        SetAnimBool(HashIDs.running, false);
        animator.applyRootMotion = true;
        state.running = false;
    }

    public void ActivateStartMenu()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "OnLevelStart");
    }

    public void PlayerLanded()
    {
        cameraShake.Shake(0.3f, 0.1f);
    }

    /// <summary>
    /// Hands movement from root motion to the controller. runEnabled is set at the end of
    /// Initialize, so this works from the first spawn onward. Spawn invulnerability from Initialize
    /// is scheduled to end 1 s after running starts.
    /// </summary>
    public void StartRunning()
    {
        if (Debug.isDebugBuild)
            Debug.Log("Start Running Triggered");
        if (state.runEnabled) {
            animator.applyRootMotion = false;
            SetAnimBool(HashIDs.spawn, false);
            SetAnimBool(HashIDs.running, true);
            state.running = true;

            if (state.invulnerable)
            {   //if player is invulnerable from other means, queue up disabling invulnerability
                Invoke("DisableInvulnerability", 1f);
            }

            cameraController.RunCam();
        }
    }
    #endregion

    /// <summary>
    /// Death handler, reached through the "OnPlayerDead" notification; the dead check makes it run
    /// once per life. It logs a Player_Failed event with module index modulesLoaded -
    /// modulesOnScreen + currentModuleIndex (10 - 4 + 1 = 7), then stops wall runs, module
    /// tracking, tweens and rides, plays the fail animation, clears power-ups and effects and
    /// counts the fail.
    /// </summary>
    void OnPlayerDead() {
        if (!state.dead) {
			swipeSuspended = false;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Level", gameState.activeLevel.ToString());
            parameters.Add("Time Played", gameState.GetGameElapsedTime().ToString());
            parameters.Add("Module Index", (levelBuilder.modulesLoaded - levelBuilder.modulesOnScreen + currentModuleIndex).ToString());
            parameters.Add("Module Name", levelBuilder.activeModules[currentModuleIndex].name);
            parameters.Add("Cause", (causeOfFail == null) ? "Fell Down" : causeOfFail);
            parameters.Add("Speed", speed.ToString());
            parameters.Add("Sync Move Active", state.syncMoveActive.ToString());
            parameters.Add("Tweening", tweenManager.tweening.ToString());
            NerdFlurry.Instance.LogEvent("Player_Failed", parameters);
            
            EndWallRun();
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            tweenManager.StopTween(true);
            state.vaultActive = false;
            state.rollActive = false;
            state.running = false;
            state.runningInPlace = false;
            // dead is set before EndSyncMove(false) so the ride ends without the exit trigger and
            // without a jump.
            state.dead = true;
            EndSyncMove(false);
			SetAnimTrigger(HashIDs.fail, true);
            SetAnimBool(HashIDs.running, false);
            StandUp();
            directionVector = Vector3.zero;
            powerUpper.DeactivateAll();
            gameState.playStats.fails++;
            if (causeOfFail != null && causeOfFail.Contains("laser"))
            {
                gameState.playStats.failByLaser++;
            }
            fxHandler.StopAllFX();
            collidingWithSpeedGround = false;
            ShakeCamera(1.5f, 0.3f);
        }
    }
    /// <summary>
    /// Stores the cause and picks the death animation blend; a variation of exactly 1 (the default
    /// from TakeDamage) hands motion to root motion. The rest happens in OnPlayerDead once the
    /// notification arrives.
    /// </summary>
    public void PlayerDead(string cause = null, float deathAnimVariation = 0)
    {
        causeOfFail = cause;
        if(deathAnimVariation == 1f)
        {
            animator.applyRootMotion = true;
        }
        SetAnimFloat(HashIDs.variation, deathAnimVariation);
        if (Debug.isDebugBuild)
            Debug.Log("PLAYER DEAD");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerDead");
    }
	
	/// <summary>
	/// Default spawn two units along +z facing +z; Reset invokes this overload by name.
	/// </summary>
	public void Initialize() {
		Initialize(Vector3.forward * 2f, Vector3.forward);
	}
	
	/// <summary>
	/// Full respawn: clears most event subscribers, snaps the location to ground, restores the
	/// collider and places the character, resets movement, lane, turn and state flags, clears
	/// tweens and animator flags, and turns on invulnerability. It then resets the camera, marks
	/// running as enabled, locates the current module and restarts the module-tracking coroutine.
	/// </summary>
	public void Initialize(Vector3 location, Vector3 direction) {
        if (Debug.isDebugBuild)
            Debug.Log("Initializing Character");


        OnJumpStart = null;
        OnJump = null;
        OnChangeLane = null;
        OnChangeLaneComplete = null;
        OnLand = null;
        OnDrop = null;
        OnDodgeDown = null;

        // Re-added after the reset above so Leap ends on every landing.
        OnLand += () =>
        {
            powerUpper.Deactivate(ItemType.Leap);
        };
        

        RaycastHit hit;
        // Casts 30 units down from 15 above the given point on mask 1 << 8 and uses any hit as the
        // spawn point; with no hit the given point is kept.
        if (Physics.Raycast(location + Vector3.up * 15f, -Vector3.up, out hit, 30f, 1 << 8)) {
            location = hit.point;
        }

        groundPlane = location.y;
        
        // The capsule is restored before moving so a crouched or vault-sized collider from the
        // previous life is not carried over.
        StandUp();
        
        transform.position = location;
        transform.LookAt(location + 2 * direction);
        moveDirection = direction;
        directionVector = Vector3.zero;
        finalMoveVector = Vector3.zero;
        velocity = 0f;
        secondsInAir = 0f;

        // Marks the spawn as grounded so SetAnimState does not run landing effects on the first
        // step.
        wasGroundedLastFrame = true;

        state.inAir = false;
        state.barJumpActive = false;
        state.wallRunActive = false;
        state.vaultActive = false;
        state.rollActive = false;
        state.bigVaultActive = false;
        state.laneChangeActive = false;
        state.dodgeDownActive = false;
        state.dead = false;
        state.jump = false;
        state.jumping = false;
        state.hanging = false;
        state.sliding = false;
        state.jumpFancyActive = false;
        state.strugglingWind = false;
        state.sinking = false;
        state.syncMoveActive = false;
        state.syncMoveJustEnded = false;
        turnLeft = false;
        turnRight = false;
        readyToTurn = false;
        turnPivot = location;
        tweenManager.Clear();

        currentLane = 0;
        currentOffset = 0f;

		DisableWeapon();
		// Invulnerable from spawn; StartRunning schedules the end 1 s after running begins.
		EnableInvulnerability();

        speedMultiplier = 1f;
        jumpMultiplier = 1f;

        SetAnimBool(HashIDs.dieTrip, false);
        SetAnimBool(HashIDs.dodgeDown, false);
        SetAnimBool(HashIDs.hanging, false, true);
        SetAnimBool(HashIDs.isFalling, false);
        SetAnimBool(HashIDs.jumping, false);
        SetAnimBool(HashIDs.jumpingBig, false);
        SetAnimBool(HashIDs.running, false, true);
        SetAnimBool(HashIDs.turnLeft, false);
        SetAnimBool(HashIDs.turnRight, false);
        SetAnimBool(HashIDs.vault, false, true);
        SetAnimBool(HashIDs.wallRunLeft, false, true);
        SetAnimBool(HashIDs.wallRunRight, false, true);
        SetAnimBool(HashIDs.isGrounded, true);
        SetAnimBool(HashIDs.running, false);
        SetAnimBool(HashIDs.transLeft, false);
        SetAnimBool(HashIDs.transRight, false);
        SetAnimBool(HashIDs.spinLeft, false, true);
        SetAnimBool(HashIDs.spinRight, false, true);
        SetAnimBool(HashIDs.hitSpike, false, true);
        SetAnimBool(HashIDs.quickVault, false, true);
        SetAnimBool(HashIDs.quickerVault, false, true);
        SetAnimBool(HashIDs.hover, false, true);
        SetAnimBool(HashIDs.jumpFancy, false, true);
        SetAnimBool(HashIDs.spawn, true, true);
        SetAnimBool(HashIDs.struggle, false, true);
        SetAnimBool(HashIDs.stomp, false, true);
        SetAnimFloat(HashIDs.lookback, 0f, true);

        // runEnabled is still false on the very first spawn, so the triggers are only reset on
        // respawns; SpawnCam also receives the value from before it is set true below.
        if (state.runEnabled) {
            animator.ResetTrigger(HashIDs.exitSyncMove);
            animator.ResetTrigger(HashIDs.breakThrough);
        }
        
		swipeSuspended = false;
        swipeUpSuspended = false;
        swipeDownSuspended = false;
        swipeLeftSuspended = false;
        swipeRightSuspended = false;
        tapSuspended = false;
        checkForObstaclesBelow = false;
        shouldDodgeWhenGrounded = false;
        shouldJumpWhenGrounded = false;

        lastInAirVelocity = Vector3.zero;

        cameraTarget.localPosition = cameraTargetOrigPos;
        cameraController.target = cameraTarget;
        cameraController.SpawnCam(location + cameraTarget.localPosition, state.runEnabled);
        state.runEnabled = true;
        // Any module coroutine from a previous life is stopped before a fresh one starts.
        SetCurrentModule();
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = CheckForEndOfModule();
        StartCoroutine(coroutine);

        MasterAudio.PlaySoundAndForget("BellTree", 0.5f);
        MasterAudio.PlaySoundAndForget("spawn", 0.5f);
        if (OnInit != null) {
            OnInit();
        }
    }
    
    /// <summary>
    /// Calling without an argument hides the shadow.
    /// </summary>
    public void SetShadowActive(bool on = false) {
        if (shadow != null) {
            shadow.SetActive(on);
        }
    }

    /// <summary>
    /// Distance moved in the latest step along the dominant horizontal axis, taken from the tween's
    /// vector while a tween moves the character: (0.05,-0.2,0.2) gives 0.2. Returns 0 when not
    /// running.
    /// </summary>
    public float GetDistanceCrossed() {
        if(state.running)
        {
            float moveAxis1 = 0;
            float moveAxis2 = 0;
            if (tweenManager.tweening)
            {
                moveAxis1 = Mathf.Abs(tweenManager.finalMoveVector.x);
                moveAxis2 = Mathf.Abs(tweenManager.finalMoveVector.z);
            }
            else
            {
                moveAxis1 = Mathf.Abs(finalMoveVector.x);
                moveAxis2 = Mathf.Abs(finalMoveVector.z);
            }

            if (moveAxis2 < moveAxis1)
            {
                return (moveAxis1);
            }
            else
            {
                return (moveAxis2);
            }
        }
        
        return 0f;
    }
    
    /// <summary>
    /// Queues a wall run: a wall-jump tween to targetPoints[0] followed by a wall-run tween to
    /// targetPoints[1], which starts when the jump tween ends, so the array needs at least two
    /// points. During an ongoing wall run the jump uses a Peak ease, or is skipped when the
    /// character is already in that lane. Nothing is queued during a ride.
    /// </summary>
    public void StartWallRun(Lane lane, Transform[] targetPoints, bool triggerRightAway = false) {
        bool noNeedForJump = false;

        if (!state.syncMoveActive)
        {
            // A wall jump that is still queued is dropped along with its wall run, so the new pair
            // replaces the old one.
            if (tweenManager.IsTweenReady("wallJump"))
            {
                tweenManager.Remove("wallJump");
                tweenManager.Remove("wallRun");
            }

            EaseType easeType = EaseType.Out;
            if (state.wallRunActive)
            {   //is this the second wall? need to do peak spline motion
                if (currentLane == (int)lane)
                {   //don't do this wall run at all
                    noNeedForJump = true;
                }
                easeType = EaseType.Peak;
            }

            if (!noNeedForJump)
            {
                Tween tweenJump = new Tween("wallJump", new Transform[] { targetPoints[0] }, easeType, 0.8f, TweenTrigger.None, OnJumpToWall, OnJumpToWallEnd);
                tweenJump.laneNumber = (int)lane;
                // The lane is switched when the tween starts, and laneChangeActive keeps the
                // camera offset updating during the jump.
                tweenJump.OnStart += () =>
                {
                    SetCurrentLane(tweenJump.laneNumber);
                    state.laneChangeActive = true;
                };
                tweenManager.Add(tweenJump, triggerRightAway);
            }
            Tween tweenWallRun = new Tween("wallRun", new Transform[] { targetPoints[1] }, EaseType.None, 0, TweenTrigger.OnTweenEnded, DoWallRun, EndWallRun);
            tweenManager.Add(tweenWallRun);
            state.wallRunActive = true;
            //invulnerable during jump phase, make vulnerable only on second wall (Do it IN tween)
        }

        // If a lane change into this wall's lane is in progress, a jump is buffered for the next
        // landing.
        if (!triggerRightAway && state.laneChangeActive && currentLane == (int)lane)
        {   //don't want to stay in the middle of jump from 1st array point to 2nd array point when wallrunning on a speedsled
            JumpWhenGrounded();
        }
    }

    /// <summary>
    /// Start of the jump onto a wall: invulnerable during the jump, physical jump flags cleared,
    /// camera raised and brought closer.
    /// </summary>
    public void OnJumpToWall()
    {
        EnableInvulnerability();
        state.jump = false;
        state.jumping = false; //stops animation for double leap

        cameraController.SetHeight(1f);
        cameraController.SetDistance(3f, 1f);
    }

    public void OnJumpToWallEnd()
    {
        TurnOffJumpAnimFlag();
    }

    /// <summary>
    /// Start of the wall-run phase: the wall-side animation comes from the lane (left for -1, right
    /// for 1), swipes and dodges are allowed again, invulnerability ends, and vertical velocity is
    /// set to -speed to press against the surface.
    /// </summary>
    public void DoWallRun() {
        if (Debug.isDebugBuild)
            Debug.Log("Starting WallRun");

        state.wallRunActive = true;
        cameraController.SetHeight(1f);
        cameraController.SetDistance(3f, 1f);
		swipeSuspended = false;
		state.dodgeDownEnabled = true;
		
		if (currentLane == -1) {
			animator.SetBool(HashIDs.wallRunLeft, true);
		}
		else if (currentLane == 1) {
			animator.SetBool(HashIDs.wallRunRight, true);
		}
		
		animator.SetBool(HashIDs.jumping, false);
		animator.SetBool(HashIDs.jumpingBig, false);
		animator.SetBool(HashIDs.isFalling, false);
		
		DisableInvulnerability();
		directionVector.y = -speed;
		finalMoveVector = Vector3.zero;
		secondsInAir = 0f;
	}
	
	/// <summary>
	/// swipeSuspended is always cleared; the camera and animation reset only when a wall run was
	/// active.
	/// </summary>
	public void EndWallRun() {
        swipeSuspended = false;
        if (state.wallRunActive) {
			SetAnimBool(HashIDs.wallRunLeft, false);
			SetAnimBool(HashIDs.wallRunRight, false);
            state.wallRunActive = false;
			cameraController.ResetDistance(1f);
			cameraController.ResetHeight();
            state.dodgeDownEnabled = true;
        }
    }

    /// <summary>
    /// Safe to call before camera setup; without a CameraShake nothing happens.
    /// </summary>
    public void ShakeCamera(float shakeAmount = 0, float decay = 0) {
        if (cameraShake != null) {
            cameraShake.Shake(shakeAmount, decay);
        }
    }

    /// <summary>
    /// Polls every 2 / speed seconds (0.2 s at speed 10). A module counts as passed once the
    /// character is at or beyond the hook along the hook's forward: hook z 100 facing +z with the
    /// character at 100.5 gives 1 * (100 - 100.5) = -0.5, which is ≤ 0. It then requests the next
    /// module while loading continues, moves to it and unloads front modules beyond the on-screen
    /// count. The loop stops when the character dies.
    /// </summary>
    IEnumerator CheckForEndOfModule() {
        float delay = 0;
        while (!state.dead) {
            delay = 2f / speed;
            if (state.running) {
                bool proceed = false;
                if (Mathf.Abs(endOfModuleDirection.z) > Mathf.Abs(endOfModuleDirection.x)) {
                    if (endOfModuleDirection.z * (endOfModule.z - transform.position.z) <= 0) {
                        proceed = true;
                    }
                }
                else {
                    if (endOfModuleDirection.x * (endOfModule.x - transform.position.x) <= 0) {
                        proceed = true;
                    }
                }
                
                if (proceed) {
                    if (!levelBuilder.doneLoading) {
                        levelBuilder.MoveToNextModule(delay);
                    }
                    currentModuleIndex++;
                    modulesCrossed++;
                    SetCurrentModule();
                    
                    if (currentModuleIndex >= levelBuilder.modulesOnScreen) {
                        // Removes enough front modules to bring the index back under
                        // modulesOnScreen: index 4 with 4 on screen unloads one.
                        for (int i = 0; i < currentModuleIndex - (levelBuilder.modulesOnScreen-1); i++) {
                            levelBuilder.UnloadFirstModule();
                        }
                    }

					if (OnModuleCrossed != null) {
						OnModuleCrossed();
					}
                }
            }
            yield return Yielders.Get(delay);
        }
    }

    /// <summary>
    /// Reads the hook of the module at currentModuleIndex as the end marker and its facing; a
    /// module without a hook stops the module-tracking coroutine.
    /// </summary>
    public void SetCurrentModule() {
        currentModule = levelBuilder.activeModules[currentModuleIndex].GetComponent<LevelModule>();
        if (currentModule.hook != null) {
            endOfModule = currentModule.hook.position;
            endOfModuleDirection = currentModule.hook.forward;
        }
        else {
            if (Debug.isDebugBuild)
                Debug.LogWarning(currentModule.name + " does not have a hook. Stopping CheckForEndOfModule.");
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
    }
    
    /// <summary>
    /// The module list shifted down by one, so the index does the same to keep pointing at the same
    /// module.
    /// </summary>
    void FirstModuleUnloaded() {
        currentModuleIndex--;
    }
    
    /// <summary>
    /// Pausing blocks swipes only; taps are controlled by tapSuspended.
    /// </summary>
    void PauseGame() {
        swipeSuspended = true;
    }

    void UnPauseGame() {
        swipeSuspended = false;        
    }

    /// <summary>
    /// Places the character 15 units above groundPlane, and Initialize, 0.5 s later, snaps it to
    /// the ground below.
    /// </summary>
    public void Reset()
    {
        transform.position = new Vector3(0, groundPlane + 15f, 2f);
        Invoke("Initialize", 0.5f);
    }

    #region SyncMove
    //start sync move with a syncmove from a character
    void StartSyncMove()
    {
        // Core of the overloads, using the animation hash and partner they stored. It refuses when
        // dead, locked, already riding, without a partner or with the speed power, and also when
        // the partner's StartSyncMove returns false. For flyer rides it ends Leap and Stomp, sets
        // speed ×1.25, gravity ×0.3 and the flyer jump multiplier, arms the flyer weapon and turns
        // off other jump types; EndSyncMove undoes this.
        if (state.dead || !state.syncMoveEnabled || state.syncMoveActive || otherCharacterSyncMove == null)
        {
            return;
        }

        if (powerUpper.IsPowerActive(ItemType.Speed))
        {
            return;
        }

        // The partner component is enabled before being asked to start.
        otherCharacterSyncMove.enabled = true;
        bool syncMoveSuccessful = otherCharacterSyncMove.StartSyncMove(syncMoveAnimHashID);

        if (!syncMoveSuccessful)
            return;

        if (Debug.isDebugBuild)
            Debug.Log("Starting SyncMove");

        state.syncMoveActive = true;
        shouldDodgeWhenGrounded = false;
        StandUp();

        if (syncMoveAnimHashID == HashIDs.rideFlyer || syncMoveAnimHashID == HashIDs.enterFlierRide) { //add more when there are more types of syncs
            if (Debug.isDebugBuild)
                Debug.Log("STARTING Sync Move");
            powerUpper.Deactivate(ItemType.Leap);
            powerUpper.Deactivate(ItemType.Stomp);
            speedMultiplier = 1.25f;
            gravityMultiplier = 0.3f;
            jumpMultiplier = flyerSyncJumpMultiplier;
            EnableWeapon(new Vector3(0, 1f, 0.4f), 1.25f, WeaponType.Flyer);
            state.barJumpEnabled = false;
            state.vaultEnabled = false;
            state.wallRunEnabled = false;
            state.quickVaultEnabled = false;
            fxHandler.PlayFX(1, false, new Vector3(0, 0, -0.5f), Vector3.zero, transform);
            fxHandler.PlayFX(2, false, new Vector3(0, 0, -0.3f), Vector3.zero, transform);

            if(syncMoveAnimHashID == HashIDs.enterFlierRide)
            {
                MakeInvulnerable(2f); //make player invulnerable only during jump animation
            }
            gameState.playStats.flyerRides++;
        }

        SetAnimFloat(HashIDs.variation, 0f);
        // Clears any exit trigger left from an earlier ride so the new ride animation is not
        // exited at once.
        animator.ResetTrigger(HashIDs.exitSyncMove);

        animator.speed = 1f;
        animator.Play(syncMoveAnimHashID, 0, 0f);

        if (OnSyncMoveStart != null)
            OnSyncMoveStart(otherCharacterSyncMove);
    }

    /// <summary>
    /// Sets only the animation; the partner stored from an earlier call is used.
    /// </summary>
    public void StartSyncMove(int syncAnimHash)
    {
        syncMoveAnimHashID = syncAnimHash;
        StartSyncMove();
    }

    //start sync move with a syncmove from an object
    public void StartSyncMove(SyncMove syncMoveOfOtherCharacter)
    {
        // Sets only the partner; the animation hash stored from an earlier call is used.
        otherCharacterSyncMove = syncMoveOfOtherCharacter;
        StartSyncMove();
    }

    public void StartSyncMove(int syncAnimHash, SyncMove syncMoveOfOtherCharacter)
    {
        otherCharacterSyncMove = syncMoveOfOtherCharacter;
        syncMoveAnimHashID = syncAnimHash;
        StartSyncMove();
    }

    /// <summary>
    /// Ends a ride: for flyer rides it restores multipliers and jump types, hops off with a jump
    /// unless dead or under Leap or speed (syncMoveJustEnded stays set until the next tween start
    /// or landing), and disables the ride weapon and effects. Disabled obstacles come back after 1
    /// s when no protection remains. The partner is released even when no ride was active.
    /// </summary>
    public void EndSyncMove(bool jump = true)
    {
        if (state.syncMoveActive)
        {
            state.syncMoveActive = false;
            if (syncMoveAnimHashID == HashIDs.rideFlyer || syncMoveAnimHashID == HashIDs.enterFlierRide)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("ENDING Sync Move");

                if (!state.dead)
                {
                    animator.SetTrigger(HashIDs.exitSyncMove);
                }
                speedMultiplier = 1f;
                jumpMultiplier = 1f;
                gravityMultiplier = 1f;
                state.barJumpEnabled = true;
                state.vaultEnabled = true;
                state.wallRunEnabled = true;
                if (jump && !state.dead && !powerUpper.IsPowerActive(ItemType.Leap, ItemType.Speed))
                {
                    state.syncMoveJustEnded = true;
                    tweenManager.OnTweenStart += OnTweenStartHandler;
                    secondsInAir = 0;
                    Jump();
                }
                state.quickVaultEnabled = true;
                DisableWeapon();
                fxHandler.StopFX(1);
                fxHandler.StopFX(2);
                syncMoveAnimHashID = 0;
            }

            if (!powerUpper.IsPowerActive(ItemType.Shield, ItemType.Speed) && !state.invulnerable)
            {
                powerUpper.ReEnableDisabledObjectsDelayed(1f);
            }
        }
        if (otherCharacterSyncMove != null)
        {   //flier sync move
            otherCharacterSyncMove.EndSyncMove();
            otherCharacterSyncMove = null;
        }
    }

    #endregion



    /// <summary>
    /// Hit reaction that does not kill: skipped under invulnerability, shield or speed, otherwise
    /// it plays the reaction and posts the star-streak reset and lock notifications.
    /// </summary>
    public void HitReact()
    {
        if (state.invulnerable || powerUpper.IsPowerActive(ItemType.Shield, ItemType.Speed))
            return;
        animator.SetTrigger(HashIDs.hitSpike);
        MasterAudio.PlaySoundAndForget("drainMeter");
        MasterAudio.PlaySound3DFollowTransformAndForget("player_react", transform);
        NotificationCenter.DefaultCenter.PostNotification(this, "ResetStarStreak");
        NotificationCenter.DefaultCenter.PostNotification(this, "StarStreakLocked");
        ShakeCamera(1f, 0.2f);

    }

    /// <summary>
    /// Starts a random trick while in-air moves are active, but not while a trick is in its first
    /// half: Random.Range(0,4) gives 0 to 3, so the blend value is 0, 0.333, 0.667 or 1. Each trick
    /// counts and scores 50 after 0.5 s.
    /// </summary>
    public void PerformInAirMoves()
    {
        if (state.inAirMovesActive)
        {
            //dont perform another inAirMove if in inAirMoves and normalize time is less than 0.5f (i.e., 50%)
            AnimatorStateInfo currentAnimState = animator.GetCurrentAnimatorStateInfo(0);
            if (currentAnimState.tagHash != HashIDs.inAirMoves || currentAnimState.normalizedTime > 0.5f)
            {
                animator.SetFloat(HashIDs.inAirMoveType, 0.3333333f * UnityEngine.Random.Range(0, 4));
                //above is an alternate of directly tampering animations
                if (state.inAirMovesActive)
                {
                    animator.Play(HashIDs.inAirMoves, 0, 0f);
                    gameState.playStats.inAirMoves++;
                    StartCoroutine(GrantScorePoints(50, "Awesome!\n"));
                }
            }
        }
    }

    /// <summary>
    /// Moves the weapon trigger to pos and sets its type; an enabled flyer weapon is never replaced
    /// here, so a ride's weapon survives dodges and drops. A pending disable is cancelled, and a
    /// positive duration schedules a new one.
    /// </summary>
    public void EnableWeapon(Vector3 pos, float radius = 0, WeaponType theWeaponType = WeaponType.Feet, float duration = 0)
    {
        if (weaponTrigger == null)
            return;
        if (weaponTrigger.isEnabled && weaponTrigger.weaponType == WeaponType.Flyer)
            return;
        if (IsInvoking("DisableWeapon"))
        {
            CancelInvoke("DisableWeapon");
        }
        if (radius > 0)
        {
            weaponTrigger.Move(pos, radius);
        }
        else
        {
            weaponTrigger.Move(pos);
        }
        weaponTrigger.weaponType = theWeaponType;
        if (duration > 0)
        {
            Invoke("DisableWeapon", duration);
        }
    }

    /// <summary>
    /// The weapon stays on during a slide or a ride; those paths call this again after they end.
    /// </summary>
    public void DisableWeapon()
    {
        if (weaponTrigger != null)
        {
            if (!state.dodgeDownActive
                && !state.syncMoveActive)
            {
                weaponTrigger.weaponType = WeaponType.None;
                weaponTrigger.Disable();
            }
        }
    }

    IEnumerator AimWeaponFX() {
		while (true) {
			fxHandler.fxList[6].fx.TransformDirection(finalMoveVector);
            yield return null;
        }
	}
    
    #region Invulnerability


    /// <summary>
    /// Make charater invulnerable for an amount of time with an optional delay
    /// </summary>
    /// <param name="time">the amount of time invulnerability would be active</param>
    /// <param name="delay">the amount of time to wait before activating invulnerable, defaults to zero</param>
    public void MakeInvulnerable(float time, float delay = 0)
    {
        // Cancelling first lets the new window replace a pending end: calling this with 0.2 during
        // a 2 s window ends protection after 0.2 s.
        CancelInvoke("DisableInvulnerability");
        if(delay > 0)
        {
            Invoke("EnableInvulnerability", delay);
            Invoke("DisableInvulnerability", delay + time);
        }
        else
        {
            EnableInvulnerability();
            Invoke("DisableInvulnerability", time);
        }
    }

    /// <summary>
    /// Enables invulnerable to true
    /// </summary>
    public void EnableInvulnerability()
    {
        state.invulnerable = true;
    }

    /// <summary>
    /// Disables invulnerable after a delay
    /// </summary>
    /// <param name="delay">the amount of time to wait before turning invulnerable to false</param>
    public void DisableInvulnerability(float delay)
    {
        // Replaces any pending end with one at the new delay.
        CancelInvoke("DisableInvulnerability");
        Invoke("DisableInvulnerability", delay);
    }

    /// <summary>
    /// Public method: turns the invulnerable flag as well as re-enables objects afterwards. Use EnableInvulnerability to just toggle the flag.
    /// </summary>
    public void DisableInvulnerability()
    {
        // Already off: nothing to re-enable.
        if (!state.invulnerable)
            return;
        // Protection is not dropped while touching a death collider; FixedUpdate tries again each
        // step until a later hit clears collidingWithDeathCollider.
        if (collidingWithDeathCollider)
        {
            disableInvulnerabilityWhenSafe = true;
        }
        else
        {
            // During a ride the disabled obstacles stay disabled; EndSyncMove re-enables them
            // after a delay.
            if(!state.syncMoveActive)
                powerUpper.ReEnableDisabledObjects();
            state.invulnerable = false;
            disableInvulnerabilityWhenSafe = false;
        }
    }

    #endregion

    #region Powerups/gameplay

    /// <summary>
    /// The amount of points granted. Also shows a message indiciating the score
    /// </summary>
    /// <param name="scorePoints">The amount of points granted</param>
    /// <param name="message">The message to show, this is concatenated with the points granted</param>
    public IEnumerator GrantScorePoints(int scorePoints = 0, string message = null)
    {
        // Waits 0.5 s first and gives nothing if the player died meanwhile; with a message the
        // text reads like "Awesome!\n+100".
        yield return Yielders.Get(0.5f);
        if (state.dead)
        {
            yield break;
        }
        GameMessage displayPoints = new GameMessage();
        if (!string.IsNullOrEmpty(message))
        {
            displayPoints.text = message + "+" + scorePoints;
        }
        else
        {
            displayPoints.text = "+" + scorePoints;
        }
        displayPoints.creationAt = GameMessageAnchor.Screen;
        displayPoints.anchorPoint = GameMessageAnchor.Screen;
        displayPoints.screenPosition = ScreenPosition.Middle;
        displayPoints.creationAtPoint = new Vector3(0f, 0.1f, 0f);
        displayPoints.duration = 1f;
        displayPoints.textColor = new Color(0.38f, 0.95f, 1f);
        displayPoints.textCharacterSize = 0.04f;
        displayPoints.moveOffset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 1f, 0f);
        Singlet<GameMessageManager>.Instance.DisplayMessage(displayPoints);
        gameState.AddScore(scorePoints);
    }

    /// <summary>
    /// Goes out a certain radius and asks the items that are there to move towards you
    /// </summary>
    /// <param name="radius">the radius the character goes out to get items</param>
    protected virtual void PullPickupItems(float radius)
    {
        // Finds colliders on layer mask 1 << 10 | 1 << 12 within the radius and has their
        // MoveToCharacter home in on this transform. Moving them to layer 0 takes them out of that
        // mask so later scans skip them, and their rigidbodies stop responding to gravity and
        // physics.
        Collider[] collidersInRange = Physics.OverlapSphere(transform.position, radius, 1 << 10 | 1 << 12);
        foreach (Collider colliderInRange in collidersInRange)
        {
            MoveToCharacter move = colliderInRange.GetComponent<MoveToCharacter>();
            if (move != null)
            {
                move.character = transform;
                if (!move.enabled)
                {
                    move.enabled = true;
                }
                colliderInRange.gameObject.layer = 0;
                Rigidbody rbodyInRange = colliderInRange.rigidbody;
                if (rbodyInRange != null)
                {
                    rbodyInRange.useGravity = false;
                    rbodyInRange.isKinematic = true;
                }
            }
        }
    }

    #endregion

    #region Animator Sync

    /// <summary>
    /// During a ride the same value is also written to the partner's animator unless ignoreSync is
    /// set, so the partner must be set whenever syncMoveActive is true; the trigger, float and int
    /// setters below follow the same rule.
    /// </summary>
    public void SetAnimBool(int hashID, bool val, bool ignoreSync = false)
    {
        animator.SetBool(hashID, val);

        if (!ignoreSync && state.syncMoveActive)
        {
            otherCharacterSyncMove.animator.SetBool(hashID, val);
        }
    }

    public void SetAnimTrigger(int hashID, bool ignoreSync = false)
    {
        animator.SetTrigger(hashID);

        if (!ignoreSync && state.syncMoveActive)
        {
            otherCharacterSyncMove.animator.SetTrigger(hashID);
        }
    }

    public void SetAnimFloat(int hashID, float val, bool ignoreSync = false)
    {
        animator.SetFloat(hashID, val);

        if (!ignoreSync && state.syncMoveActive)
        {
            otherCharacterSyncMove.animator.SetFloat(hashID, val);
        }
    }

    public void SetAnimInt(int hashID, int val, bool ignoreSync = false)
    {
        animator.SetInteger(hashID, val);
        if (!ignoreSync && state.syncMoveActive)
        {
            otherCharacterSyncMove.animator.SetInteger(hashID, val);
        }
    }
    #endregion

    #region Utility
    /// <summary>
    /// The break-through trigger is set on this character only, and not while the speed power is
    /// active.
    /// </summary>
    public void PlayBreakWindowAnim()
    {
        if (!powerUpper.IsSpeedActive())
            SetAnimTrigger(HashIDs.breakThrough, true);
    }

    public float GetDistance(Transform obj, bool exact = false)
    {
        return GetDistance(obj.position, exact);
    }

    /// <summary>
    /// The non-exact form is the horizontal Manhattan distance and ignores height: an offset of
    /// (3,5,4) gives 7, while the exact form gives about 7.07.
    /// </summary>
    public float GetDistance(Vector3 pos, bool exact = false)
    {
        if (exact)
        {
            return Vector3.Distance(pos, transform.position);
        }
        else
        {
            Vector3 distanceVector = pos - transform.position;
            return (Mathf.Abs(distanceVector.z) + Mathf.Abs(distanceVector.x));
        }
    }

    /// <summary>
    /// Seconds to cover that distance at current speed: 7 units at speed 10 gives 0.7.
    /// </summary>
    public float GetDistanceTime(Transform obj, bool exact = false)
    {
        return GetDistance(obj.position, exact) / speed;
    }

    public float GetDistanceTime(Vector3 pos, bool exact = false)
    {
        return GetDistance(pos, exact) / speed;
    }
    public void ResetSpeedMultiplier()
    {
        speedMultiplier = 1f;
    }

    /// <summary>
    /// Blocks taps; a positive duration lifts the block later, and zero leaves it until
    /// UnsuspendTap or Initialize.
    /// </summary>
    public void SuspendTap(float duration = 0)
    {
        tapSuspended = true;
        if (duration > 0)
        {
            Invoke("UnsuspendTap", duration);
        }
    }

    public void UnsuspendTap()
    {
        tapSuspended = false;
    }

    /// <summary>
    /// Subscribed by EndSyncMove; removes itself so it clears syncMoveJustEnded only on the first
    /// tween start after leaving a ride.
    /// </summary>
    void OnTweenStartHandler()
    {
        tweenManager.OnTweenStart -= OnTweenStartHandler;
        state.syncMoveJustEnded = false;
    }

    /// <summary>
    /// Picks the settings entry whose maxCeilingHeight is the smallest that is still at or above
    /// the new ceiling: entries 10, 20, 30 with ceiling 15 give differences -5, 5, 15 and select
    /// 20. When no entry is high enough, entry 0 is used. The flyer jump multiplier and the Leap
    /// power's jump height come from that entry, and an active ride gets the new multiplier at
    /// once.
    /// </summary>
    void AdjustJumpHeights(float ceilingHeight)
    {
        float minimumCeilingToAdjust = 1000f;
        float differenceBetweenLevelAndCeiling = 0f;
        int closestCeilingIndex = 0;
        for (int c = 0; c < levelSetSettings.Length; c++)
        {
            differenceBetweenLevelAndCeiling = levelSetSettings[c].maxCeilingHeight - ceilingHeight;
            if (differenceBetweenLevelAndCeiling >= 0f
                && differenceBetweenLevelAndCeiling < minimumCeilingToAdjust)
            {
                closestCeilingIndex = c;
                minimumCeilingToAdjust = differenceBetweenLevelAndCeiling;
            }
        }

        flyerSyncJumpMultiplier = levelSetSettings[closestCeilingIndex].flyerJumpHeightMultiplier;
        if (state.syncMoveActive)
        {
            jumpMultiplier = flyerSyncJumpMultiplier;
        }

        ((PowerUpLeap)powerUpper.GetPowerUp(ItemType.Leap)).jumpHeight = levelSetSettings[closestCeilingIndex].leapHeight;
    }

    /// <summary>
    /// Values below -0.5 look left and above 0.5 look right, each setting only its own flag; values
    /// in between clear both.
    /// </summary>
    public void PlayLookback(float side = 0)
    {
        if (side < -0.5f)
        {
            SetAnimBool(HashIDs.lookbackLeft, true);
        }
        else if (side > 0.5f)
        {
            SetAnimBool(HashIDs.lookbackRight, true);
        }
        else
        {
            SetAnimBool(HashIDs.lookbackLeft, false);
            SetAnimBool(HashIDs.lookbackRight, false);
        }
    }

    /// <summary>
    /// From the center lane the look goes toward the given side, or a random side for Center; from
    /// an outer lane it goes toward the other side, so lane 1 passes -1 and looks left.
    /// </summary>
    public void PlayLookback(Lane lookLane)
    {
        //if in middle lane, lookback to either side
        if (currentLane == (int)Lane.Center)
        {
            if (lookLane == Lane.Center)
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    PlayLookback(1);
                }
                else
                {
                    PlayLookback(-1);
                }
            }
            else
            {
                if (lookLane == Lane.Left)
                {
                    PlayLookback(-1);
                }
                else
                {
                    PlayLookback(1);
                }
            }
        }
        else
        { //look back to the other lane  other than the current lane
            PlayLookback(-(float)currentLane);
        }
    }
    #endregion

    /// <summary>
    /// Draws the last stand-up probe from the collider center in red in the editor, using the
    /// length stored by StandUp.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 charaterToRayStart = gameObject.transform.position + controller.center;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(charaterToRayStart, rayCastLength * -Vector3.up);
    }
}

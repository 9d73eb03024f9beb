/*
 * Drives a walking enemy that starts moving when the player comes within its distance trigger,
 * walks along its facing, rounds corners and turns around when its forward raycast stops finding
 * ground or a vacuum. Update handles the corner blend, the root-motion 180-degree turn and removal
 * below the death plane, while FixedUpdate writes the chosen horizontal velocity to the rigidbody.
 * A lethal hit releases pickup items from the vacuum and plays a hit-back reaction; a bump breaks
 * it with a bump animation. Being blown away pushes it at a fixed speed until StopGettingBlownAway
 * tweens speed down to zero, and Obstacle.OnInit resets motion whenever the obstacle is placed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PlayerDistanceTrigger))]
public class CollectorAnimator : BreakableObstacle, IBumpable
{						
	public GameObject vacuum;
	public PlayerDistanceTrigger distanceTrigger;
	public Obstacle obstacle;
    public Animator animator;
    
    public string soundGroup;
    
	public float speed = 3.0f;
	public float turnSpeed = 1.0f;
	public float triggerDistance = 10;
	
	/// <summary>
	/// Optional; every use is null-checked. Its collided and hitInfo results decide when the
	/// collector turns around.
	/// </summary>
	private RaycastPeriodically raycaster;
    protected Rigidbody rigidbody;
	private Vector3 facingDirection;	
	private bool started = false;
	/// <summary>
	/// Horizontal velocity that FixedUpdate applies; its y is ignored so the rigidbody keeps its
	/// own vertical velocity and gravity.
	/// </summary>
	private Vector3 velocity;

    private PickupItemManager pickupItemManager;
    protected Transform playerTransform;
    
	// turn corner vars
	private Vector3 turnPivot;
	/// <summary>
	/// A corner turn blends oldVelocity into newVelocity as turnProgress runs from 0 to 1,
	/// advancing only near turnPivot.
	/// </summary>
	private Vector3 newVelocity;
	private Vector3 oldVelocity;
	private float turnProgress;
	/// <summary>
	/// Half of turnSpeed times speed, set once in Awake; the defaults give (1 * 3) / 2 = 1.5 units.
	/// </summary>
	private float turnDistance;
	private bool turningCorner;
	
	// turn 180 vars
	private bool turning180;

    // Blow Away Vars
    private float originalSpeed;
    private bool gettingBlownAway;

	
	
	protected override void Awake()
	{
		base.Awake();

        pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();
		
		rigidbody = gameObject.rigidbody;
		transform = gameObject.transform;
		playerTransform = player.transform;
		raycaster = GetComponent<RaycastPeriodically>();
		turnDistance = (turnSpeed * speed) / 2;
		
		if(distanceTrigger == null)
			distanceTrigger = GetComponent<PlayerDistanceTrigger>();
		
		if(obstacle == null)
			obstacle = GetComponent<Obstacle>();

        if (animator == null)
            animator = GetComponent<Animator>();

        obstacle.obstacleSounds.Add(transform, new List<string> {soundGroup});

        // Blow Away setup
        originalSpeed = speed;  // for recovery after being blown away
		
		// event subscribers
		obstacle.OnInit += HandleOnInit;
        NotificationCenter.DefaultCenter.AddObserver(this, "PauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "UnPauseGame");
	}
	
	private void Update()
	{				
		// turn corner
		if(turningCorner)
		{
			// The blend advances only within turnDistance of the pivot on the axis of travel:
			// mostly-x motion checks the x gap, mostly-z motion checks the z gap. E.g. velocity
			// (3,0,0), pivot x 10 and position x 9 give a gap of 1, under 1.5, so the turn
			// proceeds.
			if((Mathf.Abs(velocity.x) > Mathf.Abs(velocity.z) && Mathf.Abs(turnPivot.x - transform.position.x) < turnDistance) || (Mathf.Abs(velocity.z) > Mathf.Abs(velocity.x) && Mathf.Abs(turnPivot.z - transform.position.z) < turnDistance))
			{
				velocity = Vector3.Lerp(oldVelocity, newVelocity, turnProgress);
				transform.LookAt(transform.position + velocity);
				
				// Progress grows by frame time, so a full blend takes about one second; clamping
				// at exactly 1 lets the equality check below end the turn.
				turnProgress += Time.deltaTime;
				
				if(turnProgress > 1)
					turnProgress = 1;
			}
			
			if(turnProgress == 1)
			{
                if (raycaster != null)
                    raycaster.StartRaycasting();

                turningCorner = false;
                turnProgress = 0;
			}
		}
		
		// determine direction
		if(started && !gettingBlownAway)
		{
			// The 180 turn ends when the animator begins transitioning into the run state: the new
			// forward becomes the walking direction and movement passes from root motion back to
			// velocity.
			if(turning180 && animator.IsInTransition(0) && animator.GetNextAnimatorStateInfo(0).nameHash == HashIDs.navRun)
			{
				turning180 = false;
				facingDirection = transform.forward;
				velocity = facingDirection * speed;
				rigidbody.isKinematic = false;
				
				animator.applyRootMotion = false;
				animator.updateMode = AnimatorUpdateMode.Normal;
				animator.SetBool(HashIDs.turnLeft, false);

                if (raycaster != null)
                    raycaster.StartRaycasting();
			}
			else if(raycaster != null && raycaster.raycasting)
			{
				// Turns around when the ray hits nothing, or hits something tagged neither
				// GroundCollider nor Vacuum; raycasting stops until the turn finishes.
				if(!raycaster.collided || (!raycaster.hitInfo.collider.CompareTag("GroundCollider") && !raycaster.hitInfo.collider.CompareTag("Vacuum")))
				{
					turning180 = true;
					
					// Root motion in the physics update mode lets the turn animation rotate and
					// move the body.
					animator.applyRootMotion = true;
					animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
					animator.SetBool(HashIDs.turnLeft, true);

                    raycaster.Stop();
				}
			}
		}
		
		// remove offscreen obstacles
		if(transform.position.y < Singlet<LevelBuilder>.Instance.deathPlane)
			obstacle.obstacleManager.Remove(transform);
	}

    void FixedUpdate()
    {
        // Kinematic bodies are left alone; before starting and when not blown away, horizontal
        // motion is zeroed with y kept, and once broken this method leaves velocity untouched.
        if (!rigidbody.isKinematic)
        {
            if (started || gettingBlownAway)
            {
                if (!broken)
                    rigidbody.velocity = new Vector3(velocity.x, rigidbody.velocity.y, velocity.z);
            }
            else
                rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, 0);
        }
    }
	
	protected override void OnEnable() 
	{		
		// OnDisable unsubscribes the same handler, so each enable holds one subscription.
		distanceTrigger.Triggered += HandleTriggered;
		
		base.OnEnable();
		
		if(vacuum != null)
			vacuum.SetActive(true);
		
		if(targetObject != null)
			targetObject.SetActive(false);
        
        // Blow Away setup
        speed = originalSpeed;
	}

	protected override void OnDisable()
	{
		if(distanceTrigger != null)
			distanceTrigger.Triggered -= HandleTriggered;

        base.OnDisable();

        if (raycaster != null && raycaster.raycasting)
            raycaster.Stop();

        gettingBlownAway = false;
	}
	
	private void HandleTriggered()
	{
		StartMoving();
		ActivateTarget();
	}
	
    private void HandleOnInit()
    {
        // Undoes the spawn rotation offset when the module one or two places before this
        // obstacle's module is a corner; index is the module's position minus one, so the first
        // module (index -1) is skipped.
        if (obstacle.rotationOffset != 0)
        {
            int index = Singlet<LevelBuilder>.Instance.GetActiveModuleIndex(obstacle.parentModule) - 1;

			if(index >= 0)
			{
            	if (Singlet<LevelBuilder>.Instance.GetActiveLevelModule(index).corner)
				{
					transform.Rotate(new Vector3(0, -obstacle.rotationOffset, 0));
                	obstacle.rotationOffset = 0;
				}
        		else if (index > 0 && Singlet<LevelBuilder>.Instance.GetActiveLevelModule(index - 1).corner)
				{
					transform.Rotate(new Vector3(0, -obstacle.rotationOffset, 0));
					obstacle.rotationOffset = 0;
				}
			}
        }

        // Each placement resets the collector to physics-driven, not started, not blown away and
        // standing still.
        rigidbody.isKinematic = false;
        animator.applyRootMotion = false;

        facingDirection = transform.forward;
        started = false;
        gettingBlownAway = false;
        rigidbody.velocity = Vector3.zero;
    }

	public override void TakeDamage(WeaponTrigger wt = null)
	{
		base.TakeDamage(wt);

        // Only a lethal hit reacts here; a survived hit just leaves damaged set by the base class.
        if (broken)
        {
            if (Debug.isDebugBuild)
                Debug.Log("GOT HIT BY WEAPON " + (wt != null ? wt.weaponType.ToString() : "none"));

            // Release Item
            if (vacuum != null)
            {
                var playerTrans = player.transform;
                // Releases the vacuum's collected score as pickup items one unit above this object
                // with spread (2,1,2), passing the player's transform, then hides the vacuum.
                pickupItemManager.Release(transform.position + Vector3.up, vacuum.GetComponent<Vacuum>().GetScore(true),
                        new Vector3(2, 1, 2), playerTrans);
                
                vacuum.SetActive(false);
            }

            // Root motion is turned on for the hit reaction unless the blowAway animator flag is
            // set.
            if(!animator.GetBool("blowAway"))
                animator.applyRootMotion = true;

            animator.SetTrigger(HashIDs.hitBack);

		    DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("enemy_ouch", transform);

            if (raycaster != null)
                raycaster.Stop();
        }
	}
	
	private void StartMoving()
	{
        if (raycaster != null)
            raycaster.StartRaycasting();

		facingDirection = transform.forward;
		velocity = facingDirection * speed;
		started = true;
		
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(soundGroup, transform, 0.1f);
	}
    	
	private void ActivateTarget()
	{
		if(targetObject != null)
			targetObject.SetActive(true);
	}
	
	public void TurnCorner(int turnDirection, Vector3 turnPoint)
	{
		// already turning
		if(turningCorner)
			return;
		
		// The sign of turnDirection picks right or left of the current facing, and the result is
		// flipped when the collector faces against its module.
		newVelocity = turnDirection * transform.right * speed;
		
		// determine left/right turn based on obstacle spawn wall
		if(!IsFacingForward())
			newVelocity *= -1;
		
		// offset by lane
		turnPivot = turnPoint + ((int)obstacle.lane * transform.right) * player.laneWidth - ((turnDirection * (int)obstacle.lane) * transform.forward) * player.laneWidth;
		
		// The snapshot is the blend's start; raycasting pauses until Update finishes the turn.
		oldVelocity = velocity;
		turnProgress = 0;
		turningCorner = true;

        if (raycaster != null)
            raycaster.Stop();
    }

    public void GetBlownAway() {
        // Blow-away speed is a fixed 6, negated when facing forward, so facingDirection * speed
        // points backward for a forward-facing collector.
        speed = 6f;

        if (IsFacingForward())
            speed *= -1;

        if (raycaster != null)
            raycaster.Stop();

        animator.SetBool("blowAway", true);

        // Only the first call sets velocity and enters the state; repeated calls update speed and
        // the animator flag but keep the current velocity.
        if (!gettingBlownAway) {
            velocity = facingDirection * speed;
            gettingBlownAway = true;
            rigidbody.isKinematic = false;
            ActivateTarget();
        }
    }

    public void StopGettingBlownAway() {
        animator.SetBool("blowAway", false);
        
        // SetSpeed receives each value as speed eases from its current value to 0 over the length
        // of the animator's next state.
        LeanTween.value(
            gameObject, 
            SetSpeed, 
            speed,
            0f,
            animator.GetNextAnimatorStateInfo(0).length)
            .setEase(LeanTweenType.easeInCubic);
        
        // With started false, FixedUpdate zeroes horizontal motion until the distance trigger
        // fires again.
        gettingBlownAway = false;
        started = false;
    }

    public void SetSpeed(float s)
    {
        speed = s;
    }
	
	public void BumpFront()
	{
		// A bump breaks visually, with sound and OnBreak, but grants no score or stats since
		// TakeDamage is not called.
		BreakObject();

        turning180 = false;
        animator.applyRootMotion = true;
        rigidbody.isKinematic = false;
        animator.SetTrigger(HashIDs.bumpFront);
	}
	
	public void BumpBack()
	{
		BreakObject();

        turning180 = false;
        animator.applyRootMotion = true;
        rigidbody.isKinematic = false;
        animator.SetTrigger(HashIDs.bumpBack);
	}

    public void BumpLeft() { }

    public void BumpRight() { }
	
	public bool IsFacingForward()
	{
		// A quaternion dot under 0.5 with the parent module's rotation counts as not facing
		// forward; e.g. a 180-degree yaw relative to the module gives a dot of 0. With no parent
		// module it counts as forward.
		if(obstacle.parentModule != null && Quaternion.Dot(transform.rotation, obstacle.parentModule.rotation) < 0.5f)
			return false;
		
		return true;
	}
}

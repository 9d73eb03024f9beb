/*
 * Drives a spear guard obstacle that walks, then turns toward the road and attacks once the player
 * is within a time-based trigger distance. The first trigger runs PrepareToAttack, which snaps the
 * guard into a whole lane and re-arms the trigger with a 1.2 s lead, so the next trigger calls
 * Attack. Animation events toggle the side spear colliders, and damage, player death and respawn
 * stop or resume the attack.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class GuardAnimator : BreakableObstacle {
	public Animator animator;
	public PlayerDistanceTrigger distanceTrigger;
	
	// The spear collider of the guard
	public Collider spearCollider;
	public TrailRenderer spearTrail;
	
	public Collider spearColliderLeft;
	public Collider spearColliderRight;
	
	public Obstacle obstacle;
	public FakeShadow spearShadowController;
	
	private bool facingRight;
	
	private bool attacking;
	public Vector3 initPos;
	
	private float triggerDistance;
	
	/// <summary>
	/// Distance moved per unit of animation start time; OnEnable uses it to advance the guard to
	/// match its randomized walk cycle.
	/// </summary>
	private float travelSpeed = 3.155f * 2.0f; 
	
	
	// --- Contruction ---
	protected override void Awake () {
		base.Awake();
		
		if(animator == null) {
			animator = GetComponent<Animator>();
		}
		if(distanceTrigger == null) {
			distanceTrigger = GetComponent<PlayerDistanceTrigger>();
		}
		if(obstacle == null) {
			obstacle = GetComponent<Obstacle>();
		}
		if(spearShadowController == null) {
			spearShadowController = GetComponent<FakeShadow>();
		}
		obstacle.OnInit += this.HandleInit;
		
		// Keeps the inspector lead time so each init randomizes from the same base, not from a
		// value already shortened or set to 1.2 by PrepareToAttack.
		triggerDistance = distanceTrigger.triggerSecondsEarlier;
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
	}
	

	// --- Update ----
	void Update () {
		// Kill if lower than the death plane
		if(transform.position.y < Singlet<LevelBuilder>.Instance.deathPlane) {
			// Removes the guard through the obstacle manager once it falls below the level's death
			// plane.
			obstacle.obstacleManager.Remove(transform);
		}
	}
	

	// --- Respawning ---
	protected override void OnEnable () {
		base.OnEnable();
		
		attacking = false;
		
		spearCollider.enabled = false;
		spearColliderLeft.enabled = false;
		spearColliderRight.enabled = false;
		
		if(spearTrail != null) {
			spearTrail.enabled = false;
		}
		
		// Random start point in the walk animation, e.g. 0.5 moves the guard 0.5 × 6.31 = 3.155
		// units forward from its placed position, which initPos keeps.
		float startTime = Random.Range(0f, 0.7f);
		animator.Play(HashIDs.navGuard, 0, startTime);
		
		initPos = transform.localPosition;
		transform.localPosition += transform.forward * startTime * travelSpeed;
		
		spearShadowController.enabled = false;
	}
	
	
	protected override void OnDisable () {
		base.OnDisable();
		
		// Unregister the distance trigger
		if(distanceTrigger != null) {
			distanceTrigger.Triggered -= this.HandleTriggered;
		}
	}
	

	// --- Start Attacking ---
	private void HandleInit () {
		// Shortens the lead by up to 0.5 s, e.g. a base of 2 gives between 1.5 and 2 seconds.
		distanceTrigger.triggerSecondsEarlier = triggerDistance - Random.Range(0f, 0.5f);
		distanceTrigger.Triggered += this.HandleTriggered;
		
		Vector3 pos = transform.InverseTransformPoint(obstacle.parentModule.position);
		// The guard faces the side where the parent module's origin lies in its local space; at
		// exactly x = 0 the previous facing is kept.
		if(pos.x < 0.0) {
			facingRight = false;
		} else if(pos.x > 0.0) {
			facingRight = true;
		}
	}
	
	/**
	 * This happens several times
	 */
	private void HandleTriggered () {
		// The first trigger only starts preparation; every later trigger swings the spear unless
		// the guard is broken.
		if(attacking == false) {
			StartCoroutine(PrepareToAttack());
			attacking = true;
			
		} else if(!broken) {		
			Attack();
		}
	}
	
	
	/**
	 * The passing one on 3-lane roads moves to a near position
	 * so that it does not occupy the spot where the player needs to dodge
	 */
	private IEnumerator PrepareToAttack () {
		Vector3 currPos = transform.localPosition;
		Vector3 diff    = (currPos - initPos);
		Vector3 newPos  = initPos;
		Vector3 parentRight = obstacle.parentModule.right;
	
		// Prepare the attack
		float val = 0f;
		if(facingRight) {
			animator.SetBool(HashIDs.attEnterRight, true);
		} else {
			animator.SetBool(HashIDs.attEnterLeft, true);
		}
		
		// Picks the world axis the module's right vector mostly follows, then rounds the offset
		// from initPos to whole lanes, e.g. a diff of 1.4 with lane width 1 gives +1; the other
		// axes fall back to initPos.
		if(Mathf.Abs(parentRight.x) > Mathf.Abs(parentRight.z)) {
			// Changing lane
			val		= Mathf.Round(diff.x / distanceTrigger.player.laneWidth) * distanceTrigger.player.laneWidth;
			newPos.x += val;
		} else {
			// Changing lane
			val		= Mathf.Round(diff.z / distanceTrigger.player.laneWidth) * distanceTrigger.player.laneWidth;
			newPos.z += val;
		}
		
		yield return null; 				// Wait till next frame for the trigger distance to be adjusted
		// Re-arms the trigger with a 1.2 s lead, so it fires again and HandleTriggered calls
		// Attack.
		distanceTrigger.triggerSecondsEarlier = 1.2f;
		distanceTrigger.StartChecking();
	
		if(facingRight) {
			transform.rotation = Quaternion.LookRotation(parentRight);
		} else {
			transform.rotation = Quaternion.LookRotation(-parentRight);
		}
		
		spearShadowController.enabled = true;
		
		// Change lane
		float t = 0.0f;
		while(t <= 1.0f) {
			transform.localPosition = Vector3.Lerp(currPos, newPos, t);
			t += Time.deltaTime;
			yield return null;
		}
	}
	
	/**
	 * Go for the player without the earlier dodging
	 */
	private void Attack () {
		animator.SetBool(HashIDs.attEnterRight, false);
		animator.SetBool(HashIDs.attEnterLeft, false);
		animator.SetBool(HashIDs.attSwing, true);
		if(spearTrail != null) {
			spearTrail.enabled = true;
		}
		
		if(!distanceTrigger.player.state.syncMoveActive) {
			spearCollider.enabled = true;
		}
	}
	
	
	// --- Damage and Destroy ---
	public override void TakeDamage (WeaponTrigger wt = null) {
		base.TakeDamage(wt);
		// Hit reactions apply only once base.TakeDamage has left the guard broken; all spear
		// colliders and the trail are then turned off.
		if(broken) {
			if(facingRight) {
				animator.SetTrigger(HashIDs.hitRight);
			} else {
				animator.SetTrigger(HashIDs.hitLeft);
			}
			spearCollider.enabled		= false;
			ShowSpearCollidersRight(0);
			ShowSpearCollidersLeft(0);
			DisableTrail();
			MasterAudio.PlaySound3DAndForget("enemy_ouch", transform);
		}
	}
	
	public void RenderUseless () {
		BreakObject();
		
		spearCollider.enabled = false;
		DisableTrail();
	}
	
	
	// --- Animation Events ---
	public void ChangeDirection () {
		if(facingRight) {
			facingRight = false;
		} else {
			facingRight = true;
		}
	}
	
	public void OnPlayerDead () {
		if(attacking) {
			animator.SetBool(HashIDs.attSwing, false);
			// Invoked by name, so the method must stay called DisableTrail; the trail stays on for
			// half a second first.
			Invoke("DisableTrail", 0.5f);
		}
	}
	
	public void OnRespawn () {
		if(attacking) {
			distanceTrigger.StartChecking();
		}
	}
	
	public void DisableTrail () {
		if(spearTrail != null) {
			spearTrail.enabled = false;
		}
	}
	
	public void ShowSpearCollidersLeft (int show = 0) {
		// Animation event argument: 0 disables, any other value enables unless the guard is
		// broken.
		if(show == 0) {
			spearColliderLeft.enabled = false;
		} else {
			if(!broken) {
				spearColliderLeft.enabled = true;
			}
		}
	}
	
	public void ShowSpearCollidersRight (int show = 0) {
		if(show == 0) {
			spearColliderRight.enabled = false;
		} else {
			if(!broken) {
				spearColliderRight.enabled = true;
			}
		}
	}
	
	public void DisableSpearCollider () {
		spearCollider.enabled = false;
	}
}

using UnityEngine;

/// <summary>
/// Patrolling guard that shoots when the player comes near and counts takedowns in play stats.
/// </summary>
public class ShooterAnimator : BreakableObstacle
{
	public Animator animator;
	public PlayerDistanceTrigger playerDistance;
	public ShootingManager shootingManager;
	public Transform playerTrans;	//for reacting to player position
	
	private bool facingRight;//the direction the shooter is traversing in
	private float travelSpeed = 6.31f;
	
	private void Start () {
		if(animator == null) {
			animator = GetComponent<Animator>();
		}
		playerTrans = Singlet<GameState>.Instance.playerMotor.transform;
		// The lambda cannot be taken off, so the handler stays attached for the life of the
		// object.
		playerDistance.Triggered += () => ReactToPlayer ();
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		
		// Runs on every enable, so each reuse turns the guard another 90 degrees.
		transform.Rotate(0f, 90f, 0f);//turn this thing around before we can do anything
		facingRight = true;
		
		//randomize frame so that all the enemies don't move in sync
		float rand = Random.Range(0f, 0.7f);
		if(animator == null) {
			animator = GetComponent<Animator>();
		}
		animator.Play(HashIDs.navGuard, 0, rand);
		transform.localPosition += transform.forward * rand * travelSpeed;//now it'll look like it's not sync'd up!
	}
	
	public override void TakeDamage(WeaponTrigger wt = null) {
		base.TakeDamage(wt);
		
		// Counts only when this hit broke the guard; the hit clip matches the direction the guard
		// is walking.
		if(broken) {
			if(facingRight) {
				animator.SetTrigger(HashIDs.hitRight);
			}
			else {
				animator.SetTrigger(HashIDs.hitLeft);	
			}
			Singlet<GameState>.Instance.playStats.guards++;
			if(golden)
				Singlet<GameState>.Instance.playStats.goldenEnemies++;
			if(player.state.syncMoveActive)
				Singlet<GameState>.Instance.playStats.syncedTakeDowns++;
		}
	}
	
	//animation event function
	public void ChangeDirection() {
		// Called from an animation event at each end of the patrol.
		if(facingRight)
			facingRight = false;
		else
			facingRight = true;
	}
	
	//animation event function
	public void ReactToPlayer() {
		if(shootingManager != null) {
			// Aims at the player's transform, lifted by Vector3.up.
			shootingManager.Shoot(playerTrans, Vector3.up, 0);
		}
	}
}

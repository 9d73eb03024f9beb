/*
 * An obstacle enemy that plays a fly animation and sounds when its PlayerDistanceTrigger fires,
 * then switches to gravity-driven sliding when the animator moves into the navFlyerSlide state. A
 * feet hit landing mostly from above starts a ride through the player's sync move. Other hits that
 * leave it broken stop physics and play a hit reaction. OnEnable resets per-use state and records
 * the start position and facing, which HandleOnInit uses to turn the flyer against its module and
 * shift it. It is removed in corner modules, below the death plane, and on respawn or minigame end
 * while sliding.
 */
using UnityEngine;

[RequireComponent (typeof (PlayerDistanceTrigger))]
public class FlyerAnimator : BreakableObstacle {

	public float triggerTimeMin;
	public float triggerTimeMax;
	public float animDistance;
	public Transform targetMark;
	public PlayerDistanceTrigger distanceTrigger;

	public bool sliding = false;
	public string screamSoundName;
	public string rocketSoundName;
	public Transform rocketSoundTransform;
	
	public Animator animator;
	public SyncMove syncMove;
	public Obstacle obstacle;
	Vector3 obstacleDirection;
	Vector3 obstaclePosition;

	bool syncTriggered = false;
	
	protected new Rigidbody rigidbody;
	
	protected override void Awake() {
		base.Awake();
		rigidbody = gameObject.rigidbody;
		if (targetMark != null) {
			targetMark = (Transform)Instantiate(targetMark);
		}
		if (distanceTrigger == null) {
			distanceTrigger = GetComponent<PlayerDistanceTrigger>();
		}
		if (animator == null) {
			animator = GetComponent<Animator>();
		}
		if (syncMove == null) {
			syncMove = GetComponent<SyncMove>();
		}
		if (syncMove != null) {
			syncMove.OnStart = () => {
				float randomPitch = UnityEngine.Random.Range(0.9f, 1.3f);
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("enemy_getSquized", transform, 1f, randomPitch);
			};
			syncMove.OnEnd = () => {
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("enemy_ouch", transform);
			};
		}
		if (obstacle == null) {
			obstacle = GetComponent<Obstacle>();
		}
		if (rocketSoundTransform == null) {
			rocketSoundTransform = transform;
		}
		obstacle.obstacleSounds.Add(rocketSoundTransform, new System.Collections.Generic.List<string>{rocketSoundName});
		distanceTrigger.Triggered += Fly;
		obstacle.OnInit += HandleOnInit;
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnMinigameEnd");
	}

	void Update () {
		// The switch to sliding happens once per use, since sliding stays true until OnEnable or
		// OnDisable clears it.
		if (!sliding && animator.IsInTransition(0)) {
			if (animator.GetNextAnimatorStateInfo(0).IsName("navFlyerSlide")) {
				rigidbody.isKinematic = false;
				rigidbody.useGravity = true;
				sliding = true;
			}
		} else if (!rigidbody.isKinematic) {
			// While the body is not kinematic, velocity is overwritten every frame to move against
			// obstacleDirection at 1.25 times player speed: speed 20 with direction (0,0,1) gives
			// (0,0,-25).
			rigidbody.velocity = obstacleDirection*-player.speed*1.25f;
		}
		if (transform.position.y < LevelBuilder.Instance.deathPlane) {
			obstacle.obstacleManager.Remove(transform);
		}
	}
	
	void HandleOnInit() {
		if (obstacle.parentModule != null) {
			// The module just before the parent module is checked; if it is a corner, the flyer is
			// removed at once.
			int index = LevelBuilder.Instance.GetActiveModuleIndex(obstacle.parentModule)-1;
			LevelModule lm = LevelBuilder.Instance.GetActiveLevelModule(index);
			if (lm.corner) {
				obstacle.obstacleManager.Remove(transform);
				return;
			}

			// Both branches leave obstacleDirection along the parent module's forward and the
			// flyer facing against it, then shift it animDistance along that forward.
			float diff = Vector3.Dot(obstacleDirection, obstacle.parentModule.forward);
			if (diff > 0) {
				transform.Rotate(new Vector3(0, 180, 0));
			} else {
				obstacleDirection *= -1;
			}
			transform.position += obstacleDirection*animDistance;
		}
	}
	
	void Fly() {
		animator.SetTrigger(HashIDs.fly);
		if (!string.IsNullOrEmpty(screamSoundName)) {
			float randomPitch = UnityEngine.Random.Range(0.7f, 1.2f);
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(screamSoundName, transform, 1f, randomPitch);
		}
		if (!string.IsNullOrEmpty(rocketSoundName)) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(rocketSoundName, rocketSoundTransform);
		}
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		syncTriggered = false;
		// Each use draws a new lead time for the distance trigger, so flyers launch at varied
		// moments.
		distanceTrigger.triggerSecondsEarlier = Random.Range(triggerTimeMin, triggerTimeMax);
		sliding = false;
		animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
		rigidbody.isKinematic = true;
		obstaclePosition = transform.position;
		obstacleDirection = transform.forward;
		if (targetMark != null) {
			targetMark.position = obstaclePosition + new Vector3(0, .01f, 0);
			targetMark.gameObject.SetActive(true);
		}
	}

	protected override void OnDisable() {
		base.OnDisable();
		sliding = false;
		if (targetMark != null) {
			targetMark.gameObject.SetActive(false);
		}
	}
	
	public override void TakeDamage(WeaponTrigger wt = null) {
		base.TakeDamage(wt);
		// The stomp test needs a feet weapon and an offset that is mostly vertical: (0.2, 1, 0.3)
		// starts the ride and (1, 0.5, 0) does not. syncTriggered limits this to once per enable.
		Vector3 wtDiff = wt != null ? transform.position-wt.theCollider.transform.position : Vector3.zero;
		if (!syncTriggered && player.state.syncMoveEnabled && !player.state.syncMoveActive && wt != null
			&& wt.weaponType == WeaponType.Feet 
			&& Mathf.Abs(wtDiff.y) > Mathf.Abs(wtDiff.x) && Mathf.Abs(wtDiff.y) > Mathf.Abs(wtDiff.z)) {
			player.StartSyncMove(HashIDs.enterFlierRide, syncMove);
			syncTriggered = true;
		} else if (broken) {
			rigidbody.isKinematic = true;
			animator.SetTrigger(HashIDs.hitFront);
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("enemy_ouch", transform);
		}
	}

	public void StartSyncMove() {
		if (player.state.syncMoveEnabled && !player.state.syncMoveActive) {
			player.StartSyncMove(HashIDs.enterFlierRide, syncMove);
			syncTriggered = true;
		}
	}
	
	public void RemoveIfSliding() {
		if (!broken && sliding) {
			obstacle.obstacleManager.Remove(transform);
		}
	}

	void OnRespawn() {
		RemoveIfSliding();
	}

	void OnMinigameEnd() {
		RemoveIfSliding();
	}
}

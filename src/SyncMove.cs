using UnityEngine;
using System;

/// <summary>
/// Synchronizes the character animation with itself.
/// </summary>
public class SyncMove : MonoBehaviour {
	public float syncIntervals = 1.0f;
	public Animator animator;
	public AudioSource audioSource;
	public float audioVolume = 1.0f;
	public bool deactivateObjectWhenDone = true;

	/// <summary>
	/// Callbacks for sync move callbacks.
	/// </summary>
	public Action OnStart, OnEnd;

	/// <summary>
	/// Is syncing currently active?
	/// </summary>
	public bool syncMoveActive;

	private Obstacle obstacle;
	protected Rigidbody rigidbody;
	protected Collider collider;
	protected Transform transform;
	private float originalVolume = 1.0f;
	private int anim;
	private Transform playerTrans;
	private CharacterMotor player;
	private AnimatorUpdateMode animUpdateMode;
	private float lastSyncTime;

	/// <summary>
	/// Cached in Start, so StartSyncMove called before it would find the player unset.
	/// </summary>
	void Start() {
		transform = gameObject.transform;
		rigidbody = gameObject.rigidbody;
		collider = gameObject.collider;
		animator = GetComponent<Animator>();
		obstacle = GetComponent<Obstacle>();
		player = Singlet<GameState>.Instance.playerMotor;
		playerTrans = player.transform;
	}

	void Update() {
		if (syncMoveActive) {
			transform.position = playerTrans.position;
			transform.rotation = playerTrans.rotation;
		}
	}

	/// <summary>
	/// Starts the sync move with the character.
	/// </summary>
	public bool StartSyncMove(string animName) {
		return StartSyncMove(Animator.StringToHash(animName));
	}

	/// <summary>
	/// Starts the sync move with the character.
	/// </summary>
	public bool StartSyncMove(int animHashID) {
		// Sync only if player is not dead and the last sync is at least syncIntervals ago
		if (player.state.dead || lastSyncTime + syncIntervals > Singlet<GameState>.Instance.GetGameElapsedTime()) {
			return false;
		}

		syncMoveActive = true;
		enabled = true;

		// Saved update mode is restored in EndSyncMove; Normal keeps the creature stepping with
		// the runner.
		animUpdateMode = animator.updateMode;
		animator.updateMode = AnimatorUpdateMode.Normal;

		if (collider != null) {
			collider.enabled = false;
		}

		if (rigidbody != null) {
			rigidbody.isKinematic = true;
		}

		if (animator != null) {
			animator.applyRootMotion = false;
			animator.ResetTrigger(HashIDs.exitSyncMove);
			animator.speed = 1.0f;
			animator.Play(animHashID, 0, 0.0f);
		}

		// Unparented so following the player is not offset by a moving module.
		obstacle.SetParent(null);
		obstacle.ClearOccupiedPoints();

		if (audioSource != null) {
			originalVolume = audioSource.volume;
			audioSource.volume = audioVolume;
		}

		if (OnStart != null) {
			OnStart();
		}

		return syncMoveActive;
	}

	/// <summary>
	/// Allows the creature to be free from the character and move on its own.
	/// </summary>
	public void EndSyncMove() {
		if (syncMoveActive) {
			syncMoveActive = false;

			animator.updateMode = animUpdateMode;

			if (collider != null) {
				collider.enabled = true;
			}

			if (rigidbody != null) {
				rigidbody.isKinematic = false;
			}

			if (animator != null) {
				animator.applyRootMotion = true;
				animator.SetTrigger(HashIDs.exitSyncMove);
			}

			// Reparented to the player's current module so it scrolls with the level again.
			obstacle.SetParent(Singlet<LevelBuilder>.Instance.activeModules[player.currentModuleIndex]);

			if (obstacle.breakableObstacle != null) {
				// Allows huge creatures to shake insted of destroy to avoid
				// levitation on the air
				obstacle.breakableObstacle.BreakObject();
			}

			if (audioSource != null) {
				audioSource.volume = originalVolume;
			}

			lastSyncTime = Singlet<GameState>.Instance.GetGameElapsedTime();

			if (OnEnd != null) {
				OnEnd();
			}

			// Disabling stops Update from snapping to the player; a new sync re-enables
			// this component.
			enabled = false;

			if (deactivateObjectWhenDone) {
				// The one-second delay lets the exit animation play before the creature goes back
				// to the pool.
				Invoke("Remove", 1.0f);
			}
		}
	}

	private void Remove() {
		obstacle.obstacleManager.Remove(transform);
	}
}

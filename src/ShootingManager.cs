using UnityEngine;

/// <summary>
/// Handles shooting of projectiles at breakable obstacles.
/// </summary>
public class ShootingManager : MonoBehaviour
{
	public float shotsPerSecond = 1.0f;
	public float shootingSpeed = 50.0f;
	public float maxDistance = 40.0f;
	public int cost = 1;
	public Transform projectileObject;
	
	/// <summary>
	/// Where the projectiles are shot from.
	/// </summary>
	public Transform shooterObject;

	public float releaseTime;
	public ObstacleManager obstacleManager;
	public Animator animator;
	public CharacterMotor playerMotor;
	public Collider[] ignoreColliders;
	public int poolCount;

	private Transform objToShoot;
	private Transform previousTarget;
	private float nextShotTime;
	private Camera cam;
	protected Instancer instancer;
	protected Transform transform;
	
	void Awake() {
		transform = gameObject.transform;

		cam = Camera.main;

		if (playerMotor == null) {
			playerMotor = GetComponent<CharacterMotor>();
		}

		if (animator == null) {
			animator = GetComponent<Animator>();
		}

		if (obstacleManager == null) {
			GameObject obstacleManagerObj = GameObject.FindGameObjectWithTag("ObstacleManager");

			if (obstacleManagerObj != null) {
				obstacleManager = obstacleManagerObj.GetComponent<ObstacleManager>();
			}
		}

		// Make sure Reusable is already created first...
		instancer = new Instancer();

		if (poolCount > 0) {
			instancer.CreateObjectPool(projectileObject, poolCount, true);
		}

		if (shooterObject == null) {
			shooterObject = transform;
		}
	}

	/// <param name="targetOffset">adjust target final position offset to where the target's collider is</param>
	/// <param name="animHash">an Animator trigger hash that will be set when a projectile is fired (ideally it is
	/// a hash of the attack animation used for shooting, so the animation will always fire when shooting.</param>
	public void Shoot(Transform target, Vector3 targetOffset = new Vector3(), int animHash = 0) {
		// A shot needs a live running player, a target, an elapsed cooldown and at least cost
		// stars.
		if (!playerMotor.state.dead && playerMotor.state.running && target != null &&
		    nextShotTime <= Time.time && Singlet<GameState>.Instance.playStats.stars >= cost) {
		
			Projectile script = instancer.CreateInstance(projectileObject,
			                                             shooterObject.position,
			                                             shooterObject.rotation).GetComponent<Projectile>();

			// Shouldn't collide with the attacker
			for (int i = 0; i < ignoreColliders.Length; i++) {
				if (ignoreColliders[i].enabled) {
					// Only enabled colliders are ignored; ones enabled later can still hit the
					// projectile.
					Physics.IgnoreCollision(ignoreColliders[i], script.collider);
				}
			}

			script.manager = this;
			script.Shoot(shooterObject, target, targetOffset, shootingSpeed, releaseTime);

			if (animHash != 0) {
				animator.SetTrigger(animHash);
			}

			if (cost > 0) {
				Singlet<GameState>.Instance.RemoveStar(cost);
			}

			// E.g. 2 shots per second sets the next shot 0.5 s ahead.
			nextShotTime = Time.time + (1.0f / shotsPerSecond);
			previousTarget = target;
		}
	}

	/// <summary>
	/// autoOffset is accepted but not read.
	/// </summary>
	public void Shoot(Vector3 targetOffset = new Vector3(), int animHash = 0, bool autoOffset = false) {
		Shoot(FindNearestTarget(), targetOffset, animHash);
	}

	/// <summary>
	/// Optionally pass in offset value for accuracy.
	/// </summary>
	/// <param name="animHash">Optional animation to play.</param>
	public void Shoot(int animHash = 0) {
		if (!playerMotor.state.dead && playerMotor.state.running) {
			Transform target = FindNearestTarget();

			if (target != null) {
				Vector3 offset = Vector3.zero;
				Collider col = target.GetComponentInChildren<Collider>();
				// The aim point is moved onto the first child collider's center so the shot hits
				// its volume rather than the pivot.
				Transform colTrans = col != null ? col.transform : target;

				if (target != colTrans) {
					offset = colTrans.localPosition;
				}

				if (col != null) {
					if (col is SphereCollider) {
						offset += ((SphereCollider)col).center;
					}
					else if (col is CapsuleCollider) {
						offset += ((CapsuleCollider)col).center;
					}
					else if (col is BoxCollider) {
						offset += ((BoxCollider)col).center;
					}
				}

				Shoot(target, offset, animHash);
			}
		}
	}
	
	public Transform FindTarget(Vector2 screenPoint) {
		Transform target = null;

		if (obstacleManager != null) {
			Ray raycastOtherHit = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y));
			RaycastHit hit;
			
			// The raycast is now a straight line into the screen space on the correct plain
			if (Physics.Raycast(raycastOtherHit, out hit, cam.farClipPlane / 4.0f, 2048)) {
				BreakableObstacle breakable = hit.transform.GetComponent<Obstacle>().breakableObstacle;

				if (breakable != null && !breakable.broken && (breakable.weaponTypes & WeaponType.Star) == WeaponType.Star) {
					target = hit.transform;
				}
			}
		}

		return target;
	}

	public Transform FindNearestTarget() {
		Transform target = null;

		if (obstacleManager != null) {
			// Targets are ranked by weight first, then by distance within the same weight; nothing
			// beyond maxDistance counts.
			float nearestDistance = maxDistance;
			float highestWeight = 0.0f;
			float distance = 0.0f;

			for (int i = 0; i < obstacleManager.loadedItems.Count; i++) {
				if (obstacleManager.loadedItems[i].gameObject.activeSelf) {
					BreakableObstacle item = obstacleManager.loadedItems[i].GetComponent<Obstacle>().breakableObstacle;

					if (item != null && !item.broken && (item.weaponTypes & WeaponType.Star) == WeaponType.Star) {
						Transform itemTrans = item.transform;

						// Don't shoot the same object it hit last time just to give
						// it more chance to hit other objects
						if (itemTrans == previousTarget && item.health <= 1) {
							continue;
						}

						Vector3 directionToTarget = itemTrans.position - transform.position;

						distance = Vector3.Magnitude(directionToTarget);
						Vector3 dir = directionToTarget / distance;
						float dot = Vector3.Dot(dir, transform.forward);

						// Must be over 2 units away and within about 37 degrees of forward, a dot
						// above 0.8.
						if (distance > 2.0f && dot > 0.8f) {
							if ((item.weaponTargetWeight > highestWeight && distance < maxDistance) ||
							    (item.weaponTargetWeight == highestWeight && distance < nearestDistance)) {
								
								// Check distance how far the object is in front of the player character
								// Also, do a raycast to make sure nothing obstructs shooting that object
								if ((item.mainMesh != null && item.mainMesh.isVisible) ||
								    (item.mainMesh == null &&
								     !Physics.Raycast(transform.position + Vector3.up, dir, distance - 2.0f, 2304))) {
							
									nearestDistance = distance;
									target = itemTrans;
									highestWeight = item.weaponTargetWeight;
								}
							}
						}
					}
				}
			}
		}

		return target;
	}
	
	public void Remove(Transform obj) {
		instancer.Add(obj);
	}
}

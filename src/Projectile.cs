/*
 * Flies a pooled projectile from a parent to a target. Shoot pins it to the parent, ReleaseItem
 * starts an arced flight after the given delay, and Update moves it each frame. When it hits
 * something with the target's name, it swaps hideOnImpact for showOnImpact and, one second later,
 * asks manager to remove it. OnEnable resets the flags and visuals so a reused instance starts
 * fresh.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Projectile : MonoBehaviour {
	
	public GameObject hideOnImpact;
	public GameObject showOnImpact;
	public string soundFX;

	private float travelSpeed = 100.0f;
	private Transform parentObject;
	private Transform targetObj;
    private Vector3 targetObjOffset = Vector3.zero;
    private bool followTargetObj = true;
	private bool itemAtParent;
	private bool movingToTarget;

	private float timeFactor;
	private Vector3 startingPoint;
	private float t;
	private Vector3 targetPos;

    private bool collided;
    private float distance;
    private float arcFactor;

	private ShootingManager _manager;

	/// <summary>
	/// Hides the inherited transform member with a reference cached in Awake.
	/// </summary>
	protected Transform transform;

	// Use this for initialization
	void Awake () {
		transform = gameObject.transform;
	}

	void OnEnable(){
		itemAtParent = false;
		movingToTarget = false;
		targetObj = null;

        collided = false;
        
        if (hideOnImpact != null) {
            hideOnImpact.SetActive(true);
        }
        
        if (showOnImpact != null) {
            showOnImpact.SetActive(false);
        }
	}

	void OnDisable() {
		CancelInvoke();
	}

	void Update() {
		if (itemAtParent){
			transform.position = parentObject.position;
			transform.rotation = parentObject.rotation;
		}else if (movingToTarget) {
			// t is the fraction of the flight. timeFactor is travelSpeed divided by distance, so a
			// flight lasts distance / travelSpeed seconds; for example, 50 units at speed 100
			// takes 0.5 s.
			t += timeFactor * Time.deltaTime;

            // A hit flagged by the collision callbacks takes effect on the next Update, not in the
            // callback itself.
            if (collided) {
                movingToTarget = false;
                t = 0.0f;

                if (hideOnImpact != null) {
                    hideOnImpact.SetActive(false);
                }

                if (showOnImpact != null) {
                    showOnImpact.SetActive(true);
                }

                // The delay lets showOnImpact be seen; OnDisable cancels the pending call if the
                // object is disabled first.
                Invoke("Deactivate", 1f);
                return;
            }

            // With followTarget set, the end point tracks the moving target; otherwise it stays
            // where the target was when Shoot ran.
            if ( followTargetObj ) {
                targetPos = targetObj.position;
            }

            // Vector3.Lerp clamps t to 0..1, so without a hit the projectile rests at the end
            // point. The vertical lift is Utils.Ease(t, Peak) scaled by arcFactor, which is a
            // tenth of the distance at release.
            transform.position = Vector3.Lerp(startingPoint, targetPos + targetObjOffset, t) + new Vector3(0f, Utils.Ease(t, EaseType.Peak) * arcFactor,0f);
		}
	}//Update()

    public void Shoot(Transform parent, Transform target, Vector3 targetOffset = new Vector3(), float speed = 100.0f, float releaseFromParentTime = 0.0f, bool followTarget = true) {
        targetObj = target;
        targetPos = targetObj.position;
        targetObjOffset = targetOffset;

		parentObject = parent;

		travelSpeed = speed;

        followTargetObj = followTarget;

		itemAtParent = true;

		// Even with a zero delay, ReleaseItem runs through Invoke rather than inside Shoot.
		Invoke ("ReleaseItem", releaseFromParentTime);
	} //Shoot()

	public void ReleaseItem() {
		itemAtParent = false;
		movingToTarget = true;

        startingPoint = transform.position;

        // Distance, arc height and speed factor are fixed from the position at release, while the
        // parent may have moved since Shoot.
        distance = Vector3.Distance(targetObj.position, startingPoint);
        
        arcFactor = distance * 0.1f;
        timeFactor = 1/(distance/travelSpeed);
        
        t = 0.0f;

		if (!string.IsNullOrEmpty(soundFX)) {
			MasterAudio.PlaySound3DFollowTransformAndForget(soundFX, transform);
		}
	}//ReleaseItem()

	public bool IsActive() {
		return (itemAtParent || movingToTarget);
	}//IsActive()

	public ShootingManager manager {
		get { return _manager; }
		set { _manager = value; }
	}

	/// <summary>
	/// manager must be assigned before the projectile is released.
	/// </summary>
	public void Deactivate() {
		manager.Remove(transform);
	}//Deactivate()

	void OnCollisionEnter (Collision col) {
		// The match is by name, so any collider named like the target counts as a hit.
		if (col.collider.name == targetObj.name) {
			collided=true;
		}
	}//OnCollisionEnter()

	void OnTriggerEnter (Collider col) {
		if (col.name == targetObj.name) {
			collided=true;
		}
	}//OnTriggerEnter()
}

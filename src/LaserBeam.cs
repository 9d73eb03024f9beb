/*
 * Stretches a laser between an aim-constrained origin and its first target, optionally moving one
 * or both ends with ping-pong LeanTween loops. The origin's local x scale is kept equal to the
 * origin–target distance at Awake, after static placement, and every frame while moving. A floor
 * reflection sprite is placed below the origin's destination, widened to the beam length and faded
 * with height.
 */
using UnityEngine;

[RequireComponent(typeof(AimConstraint))]
public class LaserBeam : MonoBehaviour {
	public AimConstraint aimConstraint;
	public Transform origin;
	public Transform target;
	
	public bool moveDiagonally;
	public bool moveOrigin;
	public bool moveTarget;
	
	public Vector3 moveOriginTo;
	public Vector3 moveTargetTo;
	public float duration;
	public float delay;
	public LeanTweenType tweenType;
	
	public bool moving;
	public float laserLength;
	
	
	private Vector3 startScale;
	private Vector3 startOriginPos;
	private Vector3 startTargetPos;
	
	private GameObject targetGo;
	private GameObject originGo;
	
	public Transform floorReflection;
	
	void Awake () {
		// These GameObjects come from the inspector fields before the fields are replaced with the
		// constraint's own objects; the tweens move these GameObjects.
		targetGo 		= target.gameObject;
		originGo 		= origin.gameObject;
		
		if(aimConstraint == null) {
			aimConstraint	= GetComponent<AimConstraint>();
		}
		
		origin			= aimConstraint.constrainedObject;
		target			= aimConstraint.targets[0].target;
		
		startScale		= origin.localScale;
		
		// Calculate size
		laserLength		= Vector3.Distance(origin.position, target.position);
		origin.localScale	= new Vector3(laserLength, startScale.y, startScale.z);
		
		startOriginPos	= origin.localPosition;
		startTargetPos	= target.localPosition;
		
		GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
		if(aimConstraint.worldUpObject == null && mainCam != null) {
			aimConstraint.worldUpObject	= mainCam.transform;
		}
		aimConstraint.worldUpType		= AimConstraint.WorldUpType.ObjectUp;
		aimConstraint.upVector			= new Vector3(0, 0, 1);
	}
	
	void OnEnable () {
		if(duration > 0.0f) {
			// Start the move
			StartMoving();
		} else {
			// Position the beam
			origin.localPosition		= moveOriginTo;
			target.localPosition		= moveTargetTo;
			
			laserLength					= Vector3.Distance(origin.position, target.position);
			origin.localScale			= new Vector3(laserLength, startScale.y, startScale.z);
		}

		// Mirrors the origin's destination height below the floor, raised by 0.1.
		PositionReflection(new Vector3(moveOriginTo.x, -moveOriginTo.y + 0.1f, 0.0f));

		// With no duration the beam is static, so the per-frame rescale is not needed.
		if(duration <= 0.0f) {
			// Disable this script, as we don't need it
			this.enabled = false;
		}
	}
	
	void OnDisable () {
		StopMoving();
	}
	
	void Update () {
		if(moving) {
			// Calculate the size of the laser
			laserLength						= Vector3.Distance(origin.position, target.position);
			origin.localScale				= new Vector3(laserLength, startScale.y, startScale.z);
		}
	}
	

	// --- Moving ---
	public void StartMoving () {
		if(delay < 0.0f) {
			// A negative delay means pick a random one in [0, duration); the field is overwritten,
			// so later enables reuse that value.
			delay 	= Random.Range(0.0f, duration);
		}
		
		// Set the origin to the start
		origin.localPosition				= startOriginPos;
		target.localPosition				= startTargetPos;
		
		// Randomize diagonal
		if(moveDiagonally) {
			// Diagonal mode moves exactly one end, chosen 50/50, since the int range excludes 2.
			if(Random.Range(0, 2) == 1) {
				moveTarget					= true;
			} else {
				moveTarget					= false;
			}
			moveOrigin						= !(moveTarget);
		}

		moving								= true;
		
		// Target
		if(moveTarget) {
			LeanTween.moveLocal(targetGo, moveTargetTo, duration).setEase(tweenType).setLoopPingPong().setDelay(delay);
		}
		
		// Origin
		if(moveOrigin) {
			LeanTween.moveLocal(originGo, moveOriginTo, duration).setEase(tweenType).setLoopPingPong().setDelay(delay);
		}
	}
	
	public void StopMoving () {
		moving		= false;
		if(LeanTween.isTweening(originGo)) {
			LeanTween.cancel(originGo);
		}
		if(LeanTween.isTweening(targetGo)) {
			LeanTween.cancel(targetGo);
		}
	}
	
	public void PositionReflection(Vector3 pos = default (Vector3)) {
		if (floorReflection) {
			Vector3 orgScale = floorReflection.localScale;
			// Height factor: e.g. y = 2.5 gives t = 0.5, a height scale of 4 and alpha 0.5; y = 0
			// gives the minimum scale 2 and full alpha; any |y| of 5 or more gives scale 8 and
			// alpha 0.
			float t = Mathf.Clamp01(Mathf.Abs(pos.y) / 5);
			floorReflection.localPosition = pos;
			floorReflection.localScale = new Vector3(Vector3.Distance(origin.position,target.position),Mathf.Clamp(t*8,2,10),orgScale.z);
			SpriteRenderer reflection = floorReflection.GetComponent<SpriteRenderer>();
			Color color = reflection.color;
			color.SetAlpha(Mathf.Lerp(1,0,t));
			reflection.color = color;
		}
	}
}

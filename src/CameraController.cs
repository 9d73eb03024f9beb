/*
 * Drives a follow camera in LateUpdate. It eases a tracked point toward a target transform, places
 * the camera behind it at a set distance, height and side offset, and aims it through a sibling
 * dummy transform. Height is clamped between the player's ground plane and the level ceiling, and
 * eases in through a tweenTime shared with the offset setters. Setters and the SpawnCam and RunCam
 * presets change these values per gameplay type, and distance eases in a coroutine. World mode
 * instead copies a fixed transform's pose, and a switch flag blocks pose writes until a tween's
 * end event clears it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Camera-Control/Camera Controller")]
public class CameraController : MonoBehaviour {

    public CharacterMotor playerMotor;
    public bool worldCam;
    public Transform worldTarget;
    public bool followTarget;
    public Transform target;
    public Vector3 wantedRotation = new Vector3(30f,0,0);
    public Vector3 lookAtTargetWeight = new Vector3(0,1,1);
    public Vector3 aimTargetOffset = new Vector3(0, -2, 0);
    /// <summary>
    /// Eased follow point. While following it lands on the target each frame; its starting value is
    /// kept as the offset Reset adds to a spawn position.
    /// </summary>
    public Vector3 lastTargetPos = new Vector3(0, 2.25f, 1);
    public float distance = 10;
    public float height = 5;
    public float offset;
    public float sideLaneOffset;
    public float damping = 2;
    public float rotationDamping = 3;

    /// <summary>
    /// Extra shift of the look-at point, multiplied by angleOffsetDecay every frame: 1 keeps it as
    /// is, 0.9 shrinks it by a tenth per frame.
    /// </summary>
    public Vector3 angleOffset = Vector3.zero;
    public float angleOffsetDecay = 1f;

    Vector3 defaultTargetPos;
    float defaultHeight;
    float defaultDistance;
    float defaultOffset;
    bool defaultLookAtTarget;

    Vector3 defaultLookAtTargetWeight;
    /// <summary>
    /// Height easing progress from 0 to 1, shared with the offset setters, which write their
    /// duration into it.
    /// </summary>
    float tweenTime;
    float distanceTweenDuration;
    float wantedDistance;

    public float groundOffset = 1;
    public bool clampAtCeilingHeight = true;

    Vector3 targetRotation;
    Vector3 velocity;
    TweenManager tweenManager;
    bool switchingCameras;
    Transform previousTarget;

    Vector3 targetPos;
    bool keepAimStill;
    /// <summary>
    /// Hides Component.transform with a field cached in Start, so it is null until Start has run.
    /// </summary>
    protected new Transform transform;

    Transform dummy;
    Vector3 rotDiff;
    LevelBuilder levelBuilder;

    Vector3 one = Vector3.one;
    Vector3 zero = Vector3.zero;

    // Use this for initialization
    void Start () {
        transform = gameObject.transform;
        // The dummy is placed under the camera's parent without keeping its world pose, so its
        // local Euler angles are in the same space as the camera's when LateUpdate compares them.
        dummy = new GameObject("cameraLookAtDummy").transform;
        if (transform.parent != null) {
            dummy.SetParent(transform.parent, false);
        }
        dummy.localPosition = transform.localPosition;
        dummy.localRotation = transform.localRotation;

        // Overwrites any inspector value; LateUpdate reads groundPlane and StopFollowing reads
        // speed from it, so it must be set by then.
        playerMotor = GameState.Instance.playerMotor;

        if (target == null && playerMotor != null)
        {
            target = playerMotor.transform.Find("cameraTarget");
        }
        tweenManager = GetComponent<TweenManager>();

        levelBuilder = LevelBuilder.Instance;

        // Defaults are captured once here so the Reset methods can undo later Set calls.
        defaultTargetPos = lastTargetPos;

        defaultHeight = height;
        defaultDistance = distance;
        defaultOffset = offset;
        defaultLookAtTargetWeight = lookAtTargetWeight;

        targetRotation = Vector3.forward;

        // Registers for the OnPlayerDead notification, handled by the method of that name below.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");
    }

    void LateUpdate()
    {
        // Follow logic runs outside world mode, or during any switch; while a switch runs it
        // computes values but writes no pose.
        if (switchingCameras || !worldCam)
        {
            if (target != null)
            {
                targetPos = target.position;

                //MOVING TARGETS ARE RESOLVED NOW
                if (followTarget)
                {
                    // Adding this velocity below puts lastTargetPos exactly on the target while
                    // following.
                    velocity = (targetPos - lastTargetPos);
                    targetRotation = target.eulerAngles;
                }
                else //TWEEN THE LAST TARGET POSITION, SO WE CAN STOP FOLLOWING A MOVING TARGET
                {
                    // After following stops the point coasts, its step shrinking by a quarter each
                    // frame, so it travels a further 0.75 + 0.5625 + ... = 3 times the last step
                    // before settling.
                    velocity *= 0.75f;
                }
                lastTargetPos += velocity;
                targetPos += aimTargetOffset;

                //	Calculate the position, based on the target's offset. Mostly used for a 3rd Person Camera
                float wantedHeight = lastTargetPos.y + height;

                // Example: groundPlane 0, groundOffset 1 and ceilingHeight 20 clamp wantedHeight
                // to the range 1 to 21.
                float minHeight = playerMotor.groundPlane + groundOffset;
                float ceilingWantedHeight = minHeight + levelBuilder.ceilingHeight;

                if (minHeight > wantedHeight)
                {
                    wantedHeight = minHeight;
                }
                if (clampAtCeilingHeight && wantedHeight > ceilingWantedHeight)
                {
                    wantedHeight = ceilingWantedHeight;
                }

                float currentHeight = transform.position.y;

                // tweenTime grows by damping per second, so with damping 2 the height eases in
                // over half a second; once it reaches 1 the height snaps to its clamped target
                // every frame.
                if (tweenTime >= 1)
                {
                    tweenTime = 1f;
                    currentHeight = wantedHeight;
                }
                else
                {
                    tweenTime += Time.deltaTime * damping;
                    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, tweenTime);
                }



                //	Damp the rotation around the Y Angle
                float currentRotation = transform.eulerAngles.y;
                float wantedRotationAngle = targetRotation.y;

                // Yaw chases the target's yaw by rotationDamping times the frame time, taking the
                // short way round 360 degrees.
                currentRotation = Mathf.LerpAngle(currentRotation, wantedRotationAngle, rotationDamping * Time.deltaTime);

                //	Set the current Rotation into a Quaternion
                Quaternion currentRotationQuaternion = Quaternion.Euler(0, currentRotation, 0);

                //	Calculate the position for the camera itself
                Vector3 wantedPosition = lastTargetPos - (currentRotationQuaternion * Vector3.forward) * distance + transform.right * offset;


                // During a switch both branches end at the final return, so nothing is written
                // this frame.
                if (switchingCameras)
                {
                    if (tweenManager == null)
                    {
                        return;
                    }
                }
                else
                {
                    // Set by StopFollowing(true); it freezes position and aim until SpawnCam
                    // clears it.
                    if (keepAimStill)
                    {
                        return;
                    }

                    transform.position = new Vector3(wantedPosition.x, currentHeight, wantedPosition.z);

                    dummy.localPosition = transform.localPosition;
                    dummy.LookAt(targetPos + angleOffset);
                    angleOffset *= angleOffsetDecay;

                    // Axes with a look-at weight below 1 are also pulled toward wantedRotation,
                    // with ShortestAngle bringing the current angles into -180 to 180 so the pull
                    // goes the short way. Example: weight (0,1,1) and wantedRotation (30,0,0)
                    // settle pitch toward 30 while yaw and roll follow the dummy fully.
                    if (lookAtTargetWeight != one)
                    {
                        rotDiff = Vector3.Scale(wantedRotation - ShortestAngle(transform.localEulerAngles), one - lookAtTargetWeight) * rotationDamping * Time.deltaTime;
                    }
                    else
                    {
                        rotDiff = zero;
                    }

                    transform.localEulerAngles += rotDiff + Vector3.Scale((dummy.localEulerAngles - transform.localEulerAngles), lookAtTargetWeight);
                    
                }
                return;
            }
        }
        // Reached in world mode when no switch is running, or when the follow branch had no
        // target.
        if (worldCam && worldTarget != null)
        {
            transform.position = worldTarget.position;
            transform.rotation = worldTarget.rotation;
        }
    }

    public void SetHeight(float h)
    {
        height = h;
        // Restarting progress makes height ease from the camera's current height toward the new
        // value.
        tweenTime = 0;
    }
    public void ResetHeight()
    {
        height = defaultHeight;
        tweenTime = 0;
    }
    public void SetDistance(float d, float tweenDuration = 1)
    {
        wantedDistance = d;
        distanceTweenDuration = tweenDuration;
        // Stops the running distance coroutine, and any other on this component, so two tweens
        // never write distance at once.
        StopAllCoroutines();
        StartCoroutine(TweenDistance());
    }
    public void ResetDistance(float tweenDuration = 1)
    {
        wantedDistance = defaultDistance;
        distanceTweenDuration = tweenDuration;
        StopAllCoroutines();
        StartCoroutine(TweenDistance());
    }

	/// <summary>
	/// Lerps distance from its current value with a growing factor until the game clock passes the
	/// end time, then clears angleOffset. A zero duration snaps distance and clears the offset at
	/// once.
	/// </summary>
	private IEnumerator TweenDistance()
	{
		if (distanceTweenDuration == 0)
		{
			distance = wantedDistance;
			angleOffset = zero;
			yield break;
		}
		
		float distanceTweenTime = 0f;
		float endTime = GameState.Instance.GetGameElapsedTime() + distanceTweenDuration;
		
		while (endTime > GameState.Instance.GetGameElapsedTime())
		{
			distanceTweenTime += Time.deltaTime / distanceTweenDuration;
			distance = Mathf.Lerp(distance, wantedDistance, distanceTweenTime);
			
			yield return null;
		}
		
		angleOffset = zero;
	}

    /// <summary>
    /// Sets angleOffset so the look-at point starts straight ahead of the camera at the target's
    /// distance, roughly where it already aims; the decay in LateUpdate then swings the aim onto
    /// the target. With offsetDecay 1 the offset holds until a distance tween ends and clears it.
    /// </summary>
    public void TweenLookAtTarget(float offsetDecay = 1)
    {
        angleOffsetDecay = offsetDecay;
        Vector3 realOffset = target.position + aimTargetOffset - transform.localPosition;
        Vector3 adjustedOffset = transform.forward * realOffset.magnitude;
        angleOffset = adjustedOffset - realOffset;
        lookAtTargetWeight = one;
    }

    public void SetOffset(float o, float tweenDuration = 1)
    {
        offset = o;
        // Writes the duration into the shared height progress: 0 restarts height easing, and 1 or
        // more makes height snap on the next frame.
        tweenTime = tweenDuration;
    }

    public void ResetOffset(float tweenDuration = 1)
    {
        offset = defaultOffset;
        tweenTime = tweenDuration;
    }
    public void SetTargetOffset(Vector3 theOffset, bool smoothTween = true)
    {
        aimTargetOffset = theOffset;
        if (smoothTween)
        {
            // At 0.9 per frame, about a tenth of the offset remains after 22 frames.
            TweenLookAtTarget(0.9f);
        }
        else
        {
            lookAtTargetWeight = one;
        }
    }
    public void ResetLookAtTargetWeight()
    {
        lookAtTargetWeight = defaultLookAtTargetWeight;
    }
    public void Reset(Vector3 newTargetPosition = new Vector3(), bool hardResetPosition = false)
    {
        // Snaps distance and rotation, restarts height easing, and returns to following with the
        // default weights.
        ResetDistance(0);
        ResetHeight();
        ResetOffset(0);
        ResetRotation();
        followTarget = true;
        lookAtTargetWeight = new Vector3(0f, 1f, 1f);

        // Once following, the next LateUpdate moves lastTargetPos onto the target, so this value
        // mainly sets where a hard reset places the camera.
        lastTargetPos = newTargetPosition + defaultTargetPos;
        targetRotation = target.forward;
        
        if (hardResetPosition)
        {
            transform.position = lastTargetPos;
        }
    }

    public void ResetRotation()
    {
        transform.localEulerAngles = wantedRotation;
    }

    /// <summary>
    /// The target parameter hides the field of the same name. The method returns early when asked
    /// for follow mode while already in it, or for a world target that is already set.
    /// </summary>
    public void SwitchCamera(bool toWorldCam = false, float duration = 1, EaseType easeType = EaseType.Linear, Transform target = null)
    {
        if (!toWorldCam && !worldCam)
        {
            return;
        }
        if (toWorldCam)
        {
            worldCam = true;
            if (worldTarget == target)
            {
                return;
            }
            
            worldTarget = target;
        }
        else
        {
            worldCam = false;
        }

        Tween camTween = new Tween("camSwitch", new Transform[] { target }, easeType)
        {
            tweenDuration = duration,
        };
        camTween.OnEnd += StopCameraSwitching;
        tweenManager.Add(camTween);
        // Stays set until the tween's end event calls StopCameraSwitching; until then LateUpdate
        // writes no pose.
        switchingCameras = true;
    }

    public void StopCameraSwitching()
    {
        switchingCameras = false;
    }

    void OnPlayerDead()
    {
        if (GameState.Instance.gameplayType == GameplayType.Normal)
        {
            StopFollowing(true);
        }
    }

    public void StopFollowing(bool stopAiming = false)
    {
        followTarget = false;
        keepAimStill = stopAiming;
        // Height easing speed follows the player's speed; for example, speed 10 gives damping 2.
        damping = playerMotor.speed / 5f;
    }

    Vector3 ShortestAngle(Vector3 angle)
    {
        return new Vector3(ShortestAngle(angle.x), ShortestAngle(angle.y), ShortestAngle(angle.z));
    }

    /// <summary>
    /// Wraps an angle into -180 to 180; for example, 350 becomes -10, 370 becomes 10 and -200
    /// becomes 160.
    /// </summary>
    float ShortestAngle(float angle)
    {
        if (angle == 0)
        {
            return angle;
        }

        if (angle > 360 || angle < -360)
        {
            angle %= 360;
        }

        if (angle > 180)
        {
            angle -= 360;
        }
        else if (angle < -180)
        {
            angle += 360;
        }

        return angle;
    }

    void OnDrawGizmo()
    {
        if (transform != null)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.localPosition, targetPos + angleOffset);
        }
    }

    public void SpawnCam(Vector3 location, bool respawn = false)
    {
        // Clears the freeze set by StopFollowing; gameplay types other than the two below change
        // nothing else.
        keepAimStill = false;
        switch (GameState.Instance.gameplayType)
        {
            case GameplayType.Normal:
                target.localRotation = Quaternion.identity;
                Reset(location);
                break;
            case GameplayType.LookBack:
                // While following, LateUpdate copies this 195-degree turn of the target into the
                // camera's yaw.
                target.localRotation = Quaternion.Euler(new Vector3(0, 195, 0));
                Reset(location);
                SetHeight(-1);
                SetTargetOffset(new Vector3(0, -0.8f, 0), false);
                break;
        }
    }

    public void RunCam()
    {
        switch (GameState.Instance.gameplayType)
        {
            case GameplayType.Normal:
                followTarget = true;
                ResetHeight();
                ResetLookAtTargetWeight();
                target.localRotation = Quaternion.identity;
                break;
            case GameplayType.LookBack:
                followTarget = true;
                target.localRotation = Quaternion.Euler(new Vector3(0, 195, 0));
                SetDistance(4, 1);
                SetHeight(-1);
                SetTargetOffset(new Vector3(0, -0.2f, 0), true);
                break;
        }
    }

    public void SetFrustumObliqueness(float horizObl, float vertObl)
    {
        var cam = GetComponentInChildren<Camera>();

        Matrix4x4 matrix = cam.projectionMatrix;
        // These entries in the projection matrix's third column shear the frustum sideways and
        // vertically. Once the matrix is assigned, Unity keeps it instead of rebuilding it from
        // the field of view until it is reset.
        matrix[0, 2] = horizObl;
        matrix[1, 2] = vertObl;
        cam.projectionMatrix = matrix;
    }
}

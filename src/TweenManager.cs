/*
 * Moves this object toward target transforms, one queued Tween at a time, from a coroutine. While
 * tweening, the head of tweenQueue is the running tween. The coroutine works out a duration from
 * the character motor's speed or from the tween's own duration, and it can change the Animator's
 * speed so the animation reaches tweenEndTime on arrival. Each frame it moves the object through
 * the CharacterController or the transform. StopTween fires the head's OnEnd, removes it and
 * chains to the next tween if that tween is triggered by OnTweenEnded. OnTweenEnd fires once the
 * queue is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Tween
{
	public Action OnStart, OnTween, OnEnd;
	
	public string tweenName;
	public Transform[] tweenTargets;
	public EaseType tweenEaseType;
	/// <summary>
	/// The normalized animation point to reach on arrival; 0 or less resets animator speed to 1
	/// instead.
	/// </summary>
	public float tweenEndTime;
	public TweenTrigger tweenStartTrigger;
	/// <summary>
	/// When above 0, this replaces the motor-derived length; the constructor never sets it, so
	/// assign it afterwards.
	/// </summary>
	public float tweenDuration;
	public int laneNumber;

	public Tween(string name, Transform[] targets, EaseType easeType = default(EaseType),
	             float endNormalizedTime = 1f, TweenTrigger trigger = TweenTrigger.None,
	             Action onStart = null, Action onEnd = null)
	{
		this.tweenName = name;
		this.tweenTargets = targets;
		this.tweenEaseType = easeType;
		this.tweenEndTime = endNormalizedTime;
		this.tweenStartTrigger = trigger;
		
		if (onStart != null)
			OnStart += onStart;

		if (onEnd != null)
			OnEnd += onEnd;
	}
	
	public void TriggerOnStart()
	{
		if (OnStart != null)
			OnStart();
	}
	
	public void TriggerOnEnd()
	{
		if (OnEnd != null)
			OnEnd();
	}
}

public class TweenManager : MonoBehaviour
{
	/// <summary>
	/// Index 0 is the running tween while tweening is true; the query methods depend on this.
	/// </summary>
	public List<Tween> tweenQueue = new List<Tween>();
	
	public Action OnTweenStart, OnTweenEnd;
	
	public Transform tweenTarget;
	public Vector3 tweenStart = Vector3.zero;
	
	public bool tweening;
	public float tweenLength;
	public float tweenProgress;

	[HideInInspector]
	public Vector3 finalMoveVector;

	/// <summary>
	/// Cached in Awake; it hides the inherited transform property, so every use below reads this
	/// field.
	/// </summary>
	protected Transform transform;

	Animator animator;
	CharacterMotor motor;
	CharacterController controller;

	float tweenFactor;
	EaseType tweenEaseType;

	float tweenPreferedDuration;
	
	bool clearing;
	
	void Awake()
	{
		transform = gameObject.transform;

		animator = GetComponent<Animator>();
		motor = GetComponent<CharacterMotor>();

		controller = GetComponent<CharacterController>();
	}
	
	public Tween GetTween(string name)
	{
		foreach (Tween t in tweenQueue)
		{
			if (t.tweenName == name)
				return t;
		}
		
		return null;
	}
	
	public Tween GetTween(int index)
	{
		if (index < tweenQueue.Count)
			return tweenQueue[index];
		
		return null;
	}
	
	/// <summary>
	/// With triggerRightAway, Clear stops the current tween without chaining, so the new tween
	/// becomes the only entry and starts at once.
	/// </summary>
	public void Add(Tween tween, bool triggerRightAway = false)
	{
		if (triggerRightAway)
			Clear();
		
		tweenQueue.Add(tween);
		
		if (triggerRightAway)
			StartTween();
	}
	
	public void Insert(Tween tween, int index = 0, bool triggerRightAway = false)
	{
		if (triggerRightAway && index != 0)
			Clear();
		
		// Indexes past the end append, e.g. index 5 on a 2-entry queue puts the tween at index 2.
		if (index > tweenQueue.Count - 1)
			tweenQueue.Add(tween);
		else
			tweenQueue.Insert(index, tween);
		
		// Restarts the coroutine on the new head without StopTween, so the old head fires no OnEnd
		// and stays queued at index 1.
		if (triggerRightAway && index == 0)
		{
			StopAllCoroutines();
			StartTween();
		}
	}
	
	public void Remove(int index = 0)
	{
		if (tweenQueue.Count > index)
			tweenQueue.RemoveAt(index);
	}
	
	public void Remove(Tween tween)
	{
		if (tweenQueue.Contains(tween))
			tweenQueue.Remove(tween);
	}
	
	public void Remove(string name)
	{
		foreach (Tween t in tweenQueue)
		{
			if (t.tweenName == name)
			{
				tweenQueue.Remove(t);
				// Breaking right after the removal is required, because continuing the foreach
				// over a changed list would throw.
				break;
			}
		}
	}

	public void RemoveAll(string name)
	{
		tweenQueue.RemoveAll(t => t.tweenName == name);
	}

	/// <summary>
	/// Drops every entry before index, so that tween becomes the head the coroutine reads.
	/// </summary>
	public void StartTween(int index = 0)
	{
		if (tweenQueue.Count > index)
		{
			if (index > 0)
			{
				tweenQueue.RemoveRange(0, index);
			}
			StartCoroutine(Tween());
		}
	}
	
	public void StartTween(string name)
	{
		if (tweenQueue.Count > 0)
		{
			for (int i = 0; i < tweenQueue.Count; i++)
			{
				// i-- keeps i at 0 after each removal; if no tween has the name, the queue ends up
				// empty and nothing starts.
				if (tweenQueue[i].tweenName != name)
					tweenQueue.RemoveAt(i--);
				else
					break;
			}
			
			if (tweenQueue.Count > 0)
				StartCoroutine(Tween());
		}
	}

	/// <summary>
	/// Runs the head tween to completion, then hands off to StopTween.
	/// </summary>
	IEnumerator Tween()
	{
		if (OnTweenStart != null)
			OnTweenStart();
		
		// Callers start this only with a non-empty queue.
		Tween tween = tweenQueue[0];
		
		if (tween == null)
			yield break;

		tweening = true;
		float distance = 0f;
		
		tweenProgress = 0f;
		
		tweenStart = transform.position;

		if (tween.tweenTargets != null)
		{
			if (tween.tweenTargets.Length > 1)
			{
				if (motor != null)
				{
					// The lane is offset by one to index the targets, e.g. currentLane 0 picks
					// tweenTargets[1].
					tweenTarget = tween.tweenTargets[motor.currentLane + 1];
				}
				else
					FindClosestTarget();
			}
			else if (tween.tweenTargets.Length == 1)
			{
				tweenTarget = tween.tweenTargets[0];
			}
		}
		
		if (motor != null)
		{
			// The larger axis of moveDirection decides which coordinate is measured. If the target
			// lies against the direction of movement, the tween is cancelled through StopTween;
			// Mathf.Sign(0) is 1, so a zero distance counts as ahead.
			if (Mathf.Abs(motor.moveDirection.z) > Mathf.Abs(motor.moveDirection.x))
			{
				distance = tweenTarget.position.z - transform.position.z;
				
				if (Mathf.Sign(motor.moveDirection.z) != Mathf.Sign(distance))
				{
					StopTween();
					yield break;
				}
			}
			else
			{
				distance = tweenTarget.position.x - transform.position.x;

				if (Mathf.Sign(motor.moveDirection.x) != Mathf.Sign(distance))
				{
					StopTween();
					yield break;
				}
			}
			
			if (tween.tweenDuration > 0f)
			{
				tweenLength = tween.tweenDuration;
			}
			else
			{
				// For example, 10 units at speed 20 gives a 0.5 s tween.
				tweenLength = Mathf.Abs(distance / motor.speed);
			}
			
			if (animator != null)
			{
				if (tween.tweenEndTime > 0f)
				{
					bool useCurrentAnimState = false;

					AnimatorStateInfo currentAnimState = animator.GetCurrentAnimatorStateInfo(0);
					int currentAnimNameHash = currentAnimState.nameHash;

					// Waits frame by frame until layer 0 either starts a transition or has already
					// changed state; the wait decides which state's length is used below.
					while (!animator.IsInTransition(0))
					{
						if (currentAnimNameHash == animator.GetCurrentAnimatorStateInfo(0).nameHash)
						{
							if (Debug.isDebugBuild)
								Debug.Log ("TweenManager: waiting for anim to switch - tweenEndTime: " + tween.tweenEndTime + " - inTransition: " + animator.IsInTransition(0));

							yield return null;
						}
						else
						{
							if (Debug.isDebugBuild)
								Debug.Log ("TweenManager: has already switched!");

							currentAnimState = animator.GetCurrentAnimatorStateInfo(0);
							useCurrentAnimState = true;
							break;
						}
					}

					float animLength = 0f;

					if (useCurrentAnimState)
					{
						animLength = currentAnimState.length;
						if (Debug.isDebugBuild)
							Debug.Log ("TweenManager: use current anim for length");
					}
					else
					{
						animLength = animator.GetNextAnimatorStateInfo(0).length;
						if (Debug.isDebugBuild)
							Debug.Log ("TweenManager: use next anim for length");
					}

					if (animLength > 0)
					{
						// For example, a 1 s clip, tweenEndTime 0.5 and tweenLength 0.25 give
						// speed 2, so half the clip plays in 0.25 s.
						animator.speed = animLength * tween.tweenEndTime / tweenLength;
					}
				}
				else
				{
					animator.speed = 1f;
				}
			}
		}
		else
		{
			// Without a motor, the length comes only from tweenDuration; the distance is not used
			// for it.
			distance = Vector3.Distance(tweenTarget.position, transform.position);
			tweenLength = tween.tweenDuration;
		}

		tweenEaseType = tween.tweenEaseType;
		tweenFactor = 1f;
		
		// tweenFactor is 1/tweenLength, so t runs from 0 to 1. With a zero length, progress is
		// clamped to 0 and the tween ends on its first frame without moving.
		if (tweenLength > 0f)
			tweenFactor = tweenFactor / tweenLength;
		
		tween.TriggerOnStart();
		
		while (tweening)
		{
			tweenProgress += Time.deltaTime;

			if (tweenProgress > tweenLength)
				tweenProgress = tweenLength;
			
			float t = tweenProgress * tweenFactor;

			// The vector is the step from the current position to the interpolated point, so the
			// target's movement and any outside displacement are corrected each frame.
			finalMoveVector	= Vector3.Lerp(tweenStart, tweenTarget.position, t) - transform.position;

			float yMultiplier;
			yMultiplier = Utils.Ease(t, tweenEaseType);

			// Peak adds 1.5 times the eased value to the vertical step; any other non-default ease
			// scales the vertical step; the default ease leaves it linear.
			if (tweenEaseType == EaseType.Peak)
			{
				finalMoveVector.y += yMultiplier * 1.5f;
			}
			else if (tweenEaseType != default(EaseType))
			{
				finalMoveVector.y *= yMultiplier;
			}

			if (controller != null)
			{
				controller.Move(finalMoveVector);
			}
			else
			{
				transform.position += finalMoveVector;
			}

			// Ending here through StopTween runs OnEnd and moves the queue on.
			if (tweenProgress >= tweenLength)
			{
				StopTween();
				
				yield break;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Resets the tween state, restores animator speed 1 and passes the last move vector to the
	/// motor. It then fires the head's OnEnd and either clears the queue or removes the head and
	/// tries to chain.
	/// </summary>
	public void StopTween(bool stopAll = false)
	{
		tweening = false;
		
		tweenLength = 0f;
		tweenProgress = 0f;
		
		tweenFactor = 0f;
		
		tweenStart = Vector3.zero;
		tweenTarget = null;
		
		tweening = false;
		
		// This also stops the coroutine that called it, which is why the coroutine yields break
		// straight after.
		StopAllCoroutines();
		
		if (animator != null)
			animator.speed = 1f;

		if (motor != null)
			motor.finalMoveVector = finalMoveVector;

		// OnEnd fires for the head before it is removed.
		if (tweenQueue.Count > 0)
			tweenQueue[0].TriggerOnEnd();
		
		if (stopAll)
			Clear();
		else
		{
			Remove(0);
			StartNextTween();
		}
		
		// OnTweenEnd fires only if chaining left nothing queued.
		if (tweenQueue.Count == 0 && OnTweenEnd != null)
			OnTweenEnd();
	}
	
	public void StopTween(string name)
	{
		if (tweenQueue.Count > 0 && tweenQueue[0].tweenName == name)
			StopTween();
	}
	
	public void StartNextTween ()
	{
		// The clearing check stops Clear's own StopTween call from starting the next queued tween
		// before the list is emptied.
		if (!clearing && tweenQueue.Count > 0 && tweenQueue[0].tweenStartTrigger == TweenTrigger.OnTweenEnded)
		{
			StopAllCoroutines();
			StartCoroutine(Tween());
		}
	}
	
	public void Clear ()
	{
		clearing = true;
		
		if (tweening)
			StopTween();
		
		tweenQueue.Clear();
		
		clearing = false;
	}
	
	public Vector3 FindClosestTarget()
	{
		return Vector3.zero;
	}
	
	/// <summary>
	/// While tweening, the head is already running, so the next tween is index 1; otherwise it is
	/// index 0. For example, tweening with one entry returns false.
	/// </summary>
	public bool IsTweenReady(string tweenName = null)
	{
		int count = tweenQueue.Count;
		
		if (string.IsNullOrEmpty(tweenName))
		{
			if ((tweening && count > 1) || (!tweening && count > 0))
				return true;
		}
		else if (count > 0)
		{
			if ((!tweening && tweenQueue[0].tweenName == tweenName) || (tweening && count > 1 && tweenQueue[1].tweenName == tweenName))
				return true;
		}
		return false;
	}
	
	public Tween GetNextTween()
	{
		int count = tweenQueue.Count;

		if (tweening && count > 1)
			return tweenQueue[1];

		if (!tweening && count > 0)
			return tweenQueue[0];

		return null;
	}
}

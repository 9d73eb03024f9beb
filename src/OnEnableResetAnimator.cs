/*
 * On every enable, clears the Animator's parameters and fires its reset trigger, using this
 * object's own Animator if none is assigned.
 */
using UnityEngine;

public class OnEnableResetAnimator : MonoBehaviour
{
	public Animator animator;

	///	Cached components:
	///		animator

	void OnEnable()
	{
		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}

		if(animator != null)
		{
			Utils.ResetAnimatorParameters(animator);
			animator.SetTrigger(HashIDs.reset);
		}
	}
}

/*
 * Each time it is enabled, sets the animator's idleChooser parameter to idleToPlay and starts the
 * wheelItemIdle state at a random normalized time. This keeps several items from idling in sync.
 */
using UnityEngine;

[RequireComponent (typeof(Animator))]
public class wheelItemAnimator : MonoBehaviour
{
	public Animator animator;
	public float idleToPlay;
	int idleChooser;
	int idleAnimNode;

	void Awake () 
	{
		if(animator == null)
		{
			animator = GetComponent <Animator> ();
		}
		// Hashing once in Awake lets OnEnable use the int overloads.
		idleChooser = Animator.StringToHash("idleChooser");
		idleAnimNode = Animator.StringToHash ("wheelItemIdle");
	}
	
	void OnEnable () 
	{
		animator.SetFloat (idleChooser, idleToPlay);
		animator.Play (idleAnimNode, 0, Random.Range(0f,1f));
	}
}

/*
 * While enabled, every 0.033 s finds colliders on layerMask within pullRadius of this object and
 * switches on their MoveToCharacter component, aimed at this transform. It also keeps a star count
 * that starts at startStarCount on each enable.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class Vacuum : MonoBehaviour 
{
	//vacuum to suck in coins, things around it
	public LayerMask layerMask;
	public float pullRadius;
	public int startStarCount;
	public int stars;
	public Animator animator;
	
	private Collider[] hitColliders;
	
	void OnEnable ()
	{
		stars = startStarCount;
		StartCoroutine (CollectItems ());
	}
	
	void OnDisable ()
	{
		StopAllCoroutines ();
	}
	
	IEnumerator CollectItems ()
	{
		while (true)
		{
			hitColliders = Physics.OverlapSphere (transform.position, pullRadius, layerMask);
			
			foreach (Collider col in hitColliders)
			{
				MoveToCharacter mtc = col.GetComponent<MoveToCharacter>();
				
				if (mtc != null)
				{
					mtc.character = transform;
					
					if (!mtc.enabled)
						mtc.enabled = true;
					
					// Moving the item to layer 0 keeps later sweeps from catching it again, unless
					// the mask includes layer 0.
					col.gameObject.layer = 0;

					if (MasterAudio.SoundsReady) {
						MasterAudio.PlaySound3DAndForget("getSuckedIn", transform);
					}
				}
			}

			hitColliders = null;

			yield return Yielders.Get(0.033f);
		}
	}
	
	public void AddStar (int points = 1)
	{
		stars += points;
		
		if (animator != null)
			animator.SetTrigger (HashIDs.pullStar);
	}
	
	/// <summary>
	/// For example, with startStarCount 0 and three AddStar() calls, GetScore(true) returns 3 and
	/// sets stars back to 0.
	/// </summary>
	public int GetScore (bool reset = false)
	{
		if (reset)
		{
			int s = stars;
			stars = startStarCount;
			return s;
		}
		
		return stars;
	}
}

/*
 * Hides this object's SpriteRenderer when EndTutorial is called; the object stays active.
 */
using UnityEngine;

public class TutorialUIEvents : MonoBehaviour
{
	
	public void EndTutorial()
	{
		GetComponent<SpriteRenderer>().enabled = false;
	}
}

/*
 * Looks up the TutorialManager by tag at Start when none is assigned in the inspector.
 */
using UnityEngine;

public class TutorialDeactivator : MonoBehaviour
{
	public TutorialManager tutorialManager;
	
	private void Start () {
		if(tutorialManager == null) {
			tutorialManager = GameObject.FindGameObjectWithTag("TutorialManager").GetComponent<TutorialManager>();
		}
	}
}

/*
 * On each enable, shows how many objectives the assigned meters report as newly completed, using
 * this object's Text when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveCountDisplay : MonoBehaviour {

	public Text uiTextObject;

	public UIObjectiveMeters objectiveMeters;
	

	void Awake()
	{
		if( uiTextObject == null )
		{
			uiTextObject = GetComponent<Text>();
		}
	}
	// Use this for initialization
	void OnEnable () 
	{
		if( uiTextObject != null && objectiveMeters != null )
		{
			uiTextObject.text = objectiveMeters.GetNewlyCompletedObjectivesCount().ToString();
		}
	}
}

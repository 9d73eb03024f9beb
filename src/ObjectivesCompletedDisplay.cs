/*
 * Shows GameState's completed objectives count in a Text, set at Start and again through
 * UpdateDisplay or NewCompleteObjective, falling back to this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivesCompletedDisplay : MonoBehaviour {

	public Text text;

	// Use this for initialization
	void Start () 
	{
		if( text == null )
		{
			text = GetComponent<Text>();
		}

		UpdateDisplay();
	}
	
	public void UpdateDisplay()
	{
		if( text != null )
		{
			int objectivesCompleted = GameState.Instance.GetCompletedObjectivesCount();
			
			text.text = objectivesCompleted + "";
		}
	}

	void NewCompleteObjective()
	{
		UpdateDisplay();
	}
}

/*
 * Holds a tutorial index, trigger type, name and target object set in the inspector; neither Start
 * nor Update changes any state.
 */
using UnityEngine;

public class SpeedMeterTutorialTrigger : MonoBehaviour
{
	public int tutorialIndex;
	public TutorialTriggerType triggerType;
	public string triggerName;
	public GameObject triggerObject;

	private void Start()
	{
		switch (this.triggerType)
		{
			case TutorialTriggerType.Activate:
				{
					if (this.triggerObject == null)
					{
						return;
					}
					break;
				}
		}
	}

	private void Update()
	{
	}
}

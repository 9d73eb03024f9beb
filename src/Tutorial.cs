using UnityEngine;

[System.Serializable]
public class Tutorial
{
	public int tutorialID = 0;//label tutorial ids, may be used for achievement unlocking
	public Transform obstacleModule;//assignable from editor
	public float triggerTime;	//at what time after the start of the game to trigger tutorials
	public float triggerDistance; //at what point on track to trigger tutorials
	public float triggerDelay;	//trigger after a few secs
	/// <summary>
	/// The trigger fields can each set when the step fires: time, distance, a delay or a section
	/// count.
	/// </summary>
	public int triggerAfterModule; //trigger after a certain amount of module has passed
	
	public TutorialType type;
	public Vector2 offsetFromCenter;
	public float inputRadius;	//touch input radius
	public string buttonName; //input identifier
	public bool ignoreOtherInputs;//do not read any other inputs until this is completed
	public bool suspendOtherInputs;//inputs are suspended only while tutorial is active
	public bool mustBeGrounded;//player must be on the ground, this is especially important for dodge controls
	public bool mustNotBeDodgingDown;//player must not be inputting downward dodge
	public bool repetitive; //input tutorial will be reset once completed
	public bool deactivateManually;//also to support inputs that can ocur simultaneously
	
	public bool completeOnFail;//also to support two or more input tutorials that can be performed simultaneously
	
	/// <summary>
	/// -1 means no linked tutorial.
	/// </summary>
	public int linkedTutorial = -1;//this tutorial must be completed in order for the currently loaded tutorial to continue
	
	//slow mo effect
	public float duration = 4.0f;//0 means infinite
	/// <summary>
	/// Time scale used while the tutorial runs, e.g. 0.1 is ten times slower.
	/// </summary>
	public float timeScale = 0.1f;//some of the tutorials may allow slow motion
	
	//The tutorial text itself
	public string tutorialText = string.Empty;
	public bool displayMessage = true;
	
	//to be decided by the game manager
	[HideInInspector]
	public bool completed;
	public bool reserved;//for jump to modules ( or will be supported using a distance marker )
}

/*
 * Shows one objective row with a label and empty or complete icons; its Animator stays off until
 * JustCompleted enables it, which only recolours the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjectiveItem : MonoBehaviour {
	
	public Text label;
	public Image emptyIcon;
	public Image completeIcon;
	
	public Animator animator;
	
	void Awake()
	{
		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if(animator != null)
		{
			animator.enabled = false;
		}
	}
	
	public void JustCompleted()
	{
		if(animator != null)
		{
			animator.enabled = true;
			animator.SetBool("justCompleted", true);
		}
		
		// Same gold tint SetCompleteState uses for a completed row.
		label.color = new Color(1.0f,0.8f,0.4f,1.0f);
	}
	
	public void SetCompleteState(bool isComplete = false)
	{
		emptyIcon.enabled = !isComplete;
		completeIcon.enabled = isComplete;
		
		if(isComplete)
		{
			label.color = new Color(1.0f,0.8f,0.4f,1.0f);
		}
		else
		{
			label.color = Color.white;
		}
	}
}

/*
 * Shows the controller's vertical velocity and the first matching state, checked in order:
 * grounded, then the animator flags isFalling, jumping, dodgeDown and inAir.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour {
	public CharacterController controller;
	public Animator animator;
	// Use this for initialization
	void Start () {
		guiText.fontSize = 20;
	}
	
	// Update is called once per frame
	void Update () {
		guiText.text = "vel Y: " + controller.velocity.y;
	// Only one state line is shown per frame, so a higher check such as isGrounded hides any
	// animator flags that are also set.
	if(controller.isGrounded)
			guiText.text += "\nisGrounded";
		else if(animator.GetBool("isFalling"))
			guiText.text += "\nisFalling";
		else if(animator.GetBool("jumping"))
			guiText.text += "\njumping";
		else if(animator.GetBool("dodgeDown"))
			guiText.text += "\ndodgeDown";
		else if(animator.GetBool("inAir"))
			guiText.text += "\ninAir";
	}
}

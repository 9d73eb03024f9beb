/*
 * Drives Animator bool parameters from trigger events. Start splits each comma-separated field
 * into parameter names once. The enter, stay and exit handlers then set every listed name to true
 * or false on the animator. When no animator is assigned, the player's Animator from the GameState
 * singleton is used.
 */
using UnityEngine;

public class AnimTrigger : MonoBehaviour {
	/// <summary>
	/// If left unassigned, Start fills it from the player's CharacterMotor object.
	/// </summary>
	public Animator animator;
	
	public string onEnterActive;
	public string onEnterInactive;
	public string onEnterRun;
	
	public string onStayActive;
	public string onStayInactive;
	public string onStayRun;
	
	public string onExitActive;
	public string onExitInactive;
	public string onExitRun;
	
	/// <summary>
	/// Start fills these from the matching string fields; a null array means that event sets
	/// nothing.
	/// </summary>
	private string[] enterActiveFlags, enterInactiveFlags, enterRun;
	private string[] stayActiveFlags, stayInactiveFlags, stayRun;
	private string[] exitActiveFlags, exitInactiveFlags, exitRun;
	
	void Start () {
		if (animator == null) {
			animator = Singlet<GameState>.Instance.playerMotor.GetComponent<Animator>();
		}
		
		// String.Split keeps spaces, so "Jump,Slide" gives Jump and Slide, but "Jump, Slide" gives
		// " Slide", which does not match a parameter named Slide.
		if (onEnterActive != string.Empty) {
			enterActiveFlags = onEnterActive.Split(new char[] { ',' });
		}
		
		if (onEnterInactive != string.Empty) {
			enterInactiveFlags = onEnterInactive.Split(new char[] { ',' });
		}
		
		if (onStayActive != string.Empty) {
			stayActiveFlags = onStayActive.Split(new char[] { ',' });
		}
		
		if (onStayInactive != string.Empty) {
			stayInactiveFlags = onStayInactive.Split(new char[] { ',' });
		}
		
		if (onExitActive != string.Empty) {
			exitActiveFlags = onExitActive.Split (new char[] { ',' });
		}
		
		if (onExitInactive != string.Empty) {
			exitInactiveFlags = onExitInactive.Split (new char[] { ',' });
		}
	}
	
	/// <summary>
	/// There is no Collider argument and no tag check, so anything entering sets the flags. Active
	/// names are set before inactive ones, so a name in both lists ends false.
	/// </summary>
	void OnTriggerEnter () {
		if (enterActiveFlags != null) {
			foreach (string flag in enterActiveFlags) {
				animator.SetBool (flag, true);
				if (Debug.isDebugBuild) Debug.Log (gameObject.name + " - " + flag + " : true on enter");
			}
		}
		
		if (enterInactiveFlags != null) {
			foreach (string flag in enterInactiveFlags) {
				animator.SetBool (flag, false);
				if (Debug.isDebugBuild) Debug.Log (gameObject.name + " - " + flag + " : false on enter");
			}
		}
	}
	
	/// <summary>
	/// Runs on every physics step while something stays inside, reapplying the same values each
	/// time.
	/// </summary>
	void OnTriggerStay () {
		if (stayActiveFlags != null) {
			foreach (string flag in stayActiveFlags) {
				animator.SetBool (flag, true);
				if (Debug.isDebugBuild) Debug.Log (gameObject.name + " - " + flag + " : true on Stay");
			}
		}
		
		if (stayInactiveFlags != null) {
			foreach (string flag in stayInactiveFlags) {
				animator.SetBool (flag, false);
				if (Debug.isDebugBuild) Debug.Log (gameObject.name + " - " + flag + " : false on Stay");
			}
		}
	}
	
	void OnTriggerExit () {
		if (exitActiveFlags != null) {
			foreach (string flag in exitActiveFlags) {
				animator.SetBool (flag, true);
				if (Debug.isDebugBuild) Debug.Log (gameObject.name + " - " + flag + " : true on Exit");
			}
		}
		
		if (exitInactiveFlags != null) {
			foreach (string flag in exitInactiveFlags) {
				
				animator.SetBool (flag, false);
				if (Debug.isDebugBuild) Debug.Log (gameObject.name + " - " + flag + " : false on Exit");
			}
		}
	}
}

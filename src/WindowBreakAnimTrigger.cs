/*
 * Plays the player's window-breaking animation on the first entry while the linked museum
 * entrance's window is still closed; enabling or respawning re-arms it.
 */
using UnityEngine;

public class WindowBreakAnimTrigger : MonoBehaviour
{
	public MuseumEnterTrigger museumEnterTrigger;

	private bool triggered;

	private void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
	}

	private void OnTriggerEnter()
	{
		if (this.triggered)
		{
			return;
		}
		if (this.museumEnterTrigger != null && !this.museumEnterTrigger.windowOpen)
		{
			Singlet<GameState>.Instance.playerMotor.PlayBreakWindowAnim();
			this.triggered = true;
		}
	}

	private void OnEnable()
	{
		this.triggered = false;
	}

	private void OnRespawn()
	{
		this.triggered = false;
	}
}

/*
 * Hides the player's listed renderers, makes the player invulnerable and plays a particle effect
 * and sound while a warp lasts. Start subscribes to the motor's OnInit, and OnPlayerInit then
 * hooks the motor events. A lane change is a warp bracketed by its start and complete events;
 * jump, drop and dodge-down each call Warp, which ends itself after duration seconds.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WarpController : MonoBehaviour
{
	//teleports the player on the horizontal axis
	//when changing lanes, dodging up/down, or jumping
	
	public CharacterMotor playerMotor;

	public Renderer[] objectToHide;
	public ParticleSystem fx;

	public float duration = 0.1f;
	public string sound;
	
	public bool warping = false;

	Transform thisTrans;
	Transform fxTrans;

	// Use this for initialization
	void Start ()
	{
		if (playerMotor == null)
			playerMotor = GetComponent<CharacterMotor>();

		thisTrans = transform;
		if (fx != null)
			fxTrans = fx.transform;

		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");

		playerMotor.OnInit += OnPlayerInit;

	}
	void OnDisable()
	{
		EndWarp();
		CancelInvoke();
	}
	void OnPlayerInit()
	{
		if (Debug.isDebugBuild)
			Debug.Log("ADDING EVENTS IN WarpController");

		playerMotor.OnChangeLane += StartWarp;
		playerMotor.OnChangeLaneComplete += EndWarp;
		playerMotor.OnJump += Warp;
		playerMotor.OnDrop += Warp;
		playerMotor.OnDodgeDown += Warp;
	}

	void OnPlayerDead()
	{
		EndWarp();
	}

	public void StartWarp ()
	{
		// If the motor is in one of these states or has one of these powers active, warping stays
		// false, so Warp schedules nothing and EndWarp does nothing.
		if (playerMotor.state.strugglingWind || playerMotor.state.sinking || playerMotor.state.syncMoveActive ||
			playerMotor.powerUpper.IsPowerActive(ItemType.Shield, ItemType.Leap, ItemType.Speed)) {
			return;
		}

		warping = true;
		playerMotor.EnableInvulnerability ();

		for (int i = 0; i < objectToHide.Length; i++) {
			objectToHide [i].enabled = false;
		}
		
		if (fx != null)
		{
			Vector3 localPos = fxTrans.localPosition;
			// Places the effect 0.4 units above the character controller's center height.
			localPos.y = playerMotor.controller.center.y + 0.4f;
			fxTrans.localPosition = localPos;
			
			fx.Play();
		}
		
		if (!string.IsNullOrEmpty(sound))
		{
			MasterAudio.PlaySound3DAtTransformAndForget(sound, thisTrans);
		}
	}
	
	public void Warp ()
	{
		StartWarp ();

		if (warping)
		{
			// Cancelling first means repeated calls extend the warp to duration seconds after the
			// last call.
			CancelInvoke("EndWarp");
			Invoke("EndWarp", duration);
		}
	}
	
	public void EndWarp ()
	{
		// The warping check means renderers are re-enabled and invulnerability released only once,
		// however many of OnDisable, death and the scheduled Invoke reach here.
		if (warping)
		{
			playerMotor.DisableInvulnerability (0.25f);

			for (int i = 0; i < objectToHide.Length; i++) {
				objectToHide [i].enabled = true;
			}

			warping = false;
		}
	}
}

/*
 * Turns the running player's entry into a light-tunnel sequence. It halts normal running, ends
 * sync moves, tweens and power-ups, plays a bell sound, counts a portal and, 0.1 s later, spawns
 * the light tunnel and hands it the screen cover. On each enable after any completed level, a
 * random roll usually swaps this trigger for the replacement prefab through the manager matching
 * its WorldItem type. The screen cover is instantiated once in Start and kept inactive until first
 * use.
 */
using UnityEngine;

public class LightTunnelTrigger : MonoBehaviour
{
	public GameObject lightTunnel;
	public Vector3 localPosition;
	public Vector3 localRotation;
	public GameObject screenCover;
	public Transform replacement;

	public int oddsOfAppearing = 5;

	CharacterMotor playerMotor;
	bool triggered;

	Transform thisTransform;

	void Start()
	{
		thisTransform = transform;
		if(screenCover != null)
		{
			// From here on screenCover refers to the scene instance, not the prefab; that instance
			// is what the LightTunnel later receives.
			screenCover = (GameObject)Instantiate(screenCover);
			ScreenPlacement screenPlacement = screenCover.GetComponent<ScreenPlacement>();
			GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
			if(screenPlacement != null && uiCamera != null) screenPlacement.renderingCamera = uiCamera.camera;		
			screenCover.SetActive(false);
		}
	}
	
	void OnEnable()
	{
		triggered = false;
		// Random.Range(0, oddsOfAppearing) gives 0..oddsOfAppearing-1, so with the default 5 the
		// tunnel survives only on a 0 (1 in 5) and is replaced 4 times in 5. With zero completed
		// levels, or an oddsOfAppearing of 1, it is never replaced.
		if(Singlet<GameState>.Instance.GetLevelCompletedCount() != 0 && Random.Range(0,oddsOfAppearing) != 0) Invoke("ReplaceTrigger", 0.1f);
	}

	void OnDisable()
	{
		// Cancels whichever delayed call is still pending, ReplaceTrigger or
		// StartLightTunnelSequence, so neither runs on a disabled trigger.
		CancelInvoke();
	}

	void ReplaceTrigger()
	{
		// Only the first WorldItem under the replacement decides which manager gets it, and
		// without one the trigger stays as it is. Any type other than PickUp, Obstacle or Prop
		// falls to the power-up manager. Each Add gets this trigger's parent module and pose, so
		// the replacement takes its place.
		WorldItem replacementWorldItem = replacement.GetComponentInChildren<WorldItem>();
		if(replacementWorldItem == null) return;
		if(replacementWorldItem.itemType == ItemType.PickUp)
		{
			PickupItemManager pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManger").GetComponent<PickupItemManager>();
			pickupItemManager.Add(GetComponent<WorldItem>().parentModule, replacement, thisTransform.position, thisTransform.rotation,true);
		}
		else if(replacementWorldItem.itemType == ItemType.Obstacle)
		{
			ObstacleManager obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
			obstacleManager.Add(GetComponent<WorldItem>().parentModule, replacement, thisTransform.position, thisTransform.rotation,true);
		}
		else if(replacementWorldItem.itemType == ItemType.Prop)
		{
			PropManager propManager = GameObject.FindGameObjectWithTag("PropManager").GetComponent<PropManager>();
			propManager.Add(GetComponent<WorldItem>().parentModule, replacement, thisTransform.position, thisTransform.rotation,true);
		}
		else
		{
			PowerUpManager powerUpManager = GameObject.FindGameObjectWithTag("PowerUpManager").GetComponent<PowerUpManager>();
			powerUpManager.Add(GetComponent<WorldItem>().parentModule, replacement, thisTransform.position, thisTransform.rotation,true);
		}
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider other)
	{
		if(!triggered && other.CompareTag("Player"))
		{
			if(playerMotor == null) playerMotor = other.GetComponent<CharacterMotor>();
			// Returns without setting triggered, so a later entry while running can still fire.
			if(playerMotor.state.dead || !playerMotor.state.running) return;
			if(screenCover != null)
			{
				// The first use only activates the cover; a reuse restarts its particles with a
				// 0.6 s lifetime after clearing old ones.
				if(!screenCover.activeSelf) screenCover.SetActive(true);
				else
				{
					ParticleSystem particle = screenCover.particleSystem;
					particle.startLifetime = 0.6f;
					particle.Clear();
					particle.Play();
				}
			}
			playerMotor.MakeInvulnerable(1f,0f);
			playerMotor.EndSyncMove(false);
			playerMotor.tweenManager.StopTween(true);
			playerMotor.powerUpper.DeactivateAll();
			if(playerMotor.state.strugglingWind) NotificationCenter.DefaultCenter.PostNotification(this,"DisableWind");
			if(Singlet<GameState>.Instance.tutorialActive && Singlet<GameState>.Instance.tutorial.playing) Singlet<GameState>.Instance.tutorial.Stop();
			// Stopping the run while keeping runningInPlace and miniGameActive set holds the
			// player still for the tunnel sequence.
			playerMotor.state.running = false;
			playerMotor.state.runningInPlace = true;
			playerMotor.state.miniGameActive = true;
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("BellTree");
			// Without a lightTunnel prefab the trigger stays active but marked triggered, so it
			// won't fire again until re-enabled.
			if(lightTunnel != null) Invoke("StartLightTunnelSequence",0.1f);
			Singlet<GameState>.Instance.playStats.portal++;
			triggered = true;
		}
	}

	void StartLightTunnelSequence()
	{
		GameObject lightTunnelParticle = (GameObject)Instantiate(lightTunnel,localPosition,Quaternion.Euler(localRotation));
		lightTunnelParticle.GetComponent<LightTunnel>().screenCover = screenCover;
		// Deactivating after the spawn also fires OnDisable, which cancels any leftover invokes.
		gameObject.SetActive(false);
	}
}

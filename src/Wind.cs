/*
 * Slows the running player while they stand in the wind's trigger and runs a struggle mini-game
 * until they leave, die or gain a speed power. It also blows away DeathCollider-tagged objects
 * that carry a CollectorAnimator. OnTriggerStay starts the struggle once per entry. DisableWind
 * undoes it and is reached from trigger exit or from the SpeedActive, DisableWind and OnPlayerDead
 * notifications. The shared strugglingWind flag keeps a second wind from starting while one runs.
 */
using UnityEngine;

[RequireComponent (typeof(StruggleMiniGame))]
public class Wind : MonoBehaviour {
	public StruggleMiniGame struggleMiniGame;
	public FallingObjectSpawner starSpawner;
	public string soundName;
	/// <summary>
	/// Target value for the player's speedMultiplier during a struggle; the tween reaches it in one
	/// second.
	/// </summary>
	public float playerSpeedMultiplier = 0.1f;
	public Obstacle obstacle;

	private CharacterMotor playerMotor;
	private bool windStruggleStarted = false;
	private LTDescr speedTween = null;
	
	void Awake () {
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		if (starSpawner == null) {
			starSpawner = GetComponent<FallingObjectSpawner>();
		}
		
		if (struggleMiniGame == null) {
			struggleMiniGame = GetComponent<StruggleMiniGame>();
		}
		
		// The spawner stays off until a struggle begins.
		if (starSpawner != null) {
			starSpawner.enabled = false;		
		}
		
		if (obstacle == null) {
			obstacle = GetComponent<Obstacle>();
		}
		
		obstacle.obstacleSounds.Add(transform, null);
		
		// Each notification name matches a method of this class.
		NotificationCenter.DefaultCenter.AddObserver(this, "SpeedActive");
		NotificationCenter.DefaultCenter.AddObserver(this, "DisableWind");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");
	}
	
	/// <summary>
	/// Resets per-activation state so a re-enabled wind can start a new struggle.
	/// </summary>
	void OnEnable() {
		windStruggleStarted = false;
		speedTween = null;
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(soundName, transform);
	}
	
	void OnTriggerEnter(Collider other) {
		if (!Singlet<GameState>.Instance.gameStarted) return;
		
		if (other.CompareTag("DeathCollider")) {
			CollectorAnimator ca = other.GetComponent<CollectorAnimator>();
			if (ca != null) {
				ca.GetBlownAway();
			}
		}
	}
	
	void OnTriggerStay(Collider other) {
		if (!windStruggleStarted && other.CompareTag("Player")) {
			// No struggle starts before the game starts, for a dead player, while another struggle
			// runs, when the player is neither running nor running in place, or with Speed or Leap
			// active.
			if (!Singlet<GameState>.Instance.gameStarted ||
				playerMotor.state.dead || playerMotor.state.strugglingWind ||
				(!playerMotor.state.running && !playerMotor.state.runningInPlace) ||
				playerMotor.powerUpper.IsPowerActive(ItemType.Speed, ItemType.Leap))
				return;

			if (Debug.isDebugBuild) Debug.Log("Starting Wind - speed,leap = " + playerMotor.powerUpper.IsPowerActive(ItemType.Speed, ItemType.Leap));

			playerMotor.state.strugglingWind = true;
			// Tweens from the current multiplier, for example from 1 down to 0.1, through
			// SetSpeedMultiplier.
			speedTween = LeanTween.value(gameObject, SetSpeedMultiplier, playerMotor.speedMultiplier, playerSpeedMultiplier, 1f);
			struggleMiniGame.StartStruggle();
			
			if (starSpawner != null) {
				starSpawner.enabled = true;
			}
			
			windStruggleStarted = true;

			NotificationCenter.DefaultCenter.PostNotification(this, "WindStarted");
		}
	}

	void SetSpeedMultiplier(float val) {
		playerMotor.speedMultiplier = val;
	}
	
	void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
			DisableWind();
		}
		else if (other.CompareTag("DeathCollider")) {
			CollectorAnimator ca = other.GetComponent<CollectorAnimator>();
			if (ca != null) {
				ca.StopGettingBlownAway();
			}
		}
	}
	
	void DisableWind() {
		if (playerMotor.state.strugglingWind) {
			// Only a lowered multiplier is put back to 1, so a value above 1 is kept.
			if (playerMotor.speedMultiplier < 1f) {
				playerMotor.speedMultiplier = 1f;
			}

			struggleMiniGame.StopStruggle();
			
			if (starSpawner != null) {
				starSpawner.enabled = false;
			}
			
			playerMotor.state.strugglingWind = false;
			if (speedTween != null) {
				speedTween.cancel();
			}

			NotificationCenter.DefaultCenter.PostNotification(this, "WindEnded");
		}
		
		// Cleared even when no struggle ran, so re-entering the wind can start one.
		windStruggleStarted = false;
		speedTween = null;
	}

	void SpeedActive() {
		DisableWind();
	}

	void OnPlayerDead() {
		DisableWind();
	}
}

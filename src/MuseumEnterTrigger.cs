/*
 * Handles glass windows at a museum entrance or exit. Awake caches the window objects and their
 * starting rotations and instantiates the shattered-window prefabs once, hidden; OnEnable and the
 * OnRespawn notification restore intact windows. An entry trigger randomly opens or closes its
 * windows on enable, and if closed, a player running through lane 0 shatters them all, shakes the
 * camera and earns 100 points. An exit trigger shatters only the window matching the player's
 * lane. In endless mode entries also raise the player's base speed and the obstacle spawn limits.
 */
using UnityEngine;

public class MuseumEnterTrigger : MonoBehaviour
{
	public bool exitTrigger;
	public bool windowOpen = true;
	public Transform[] windows;
	public Transform[] shatteredWindows;
	public bool shatteredWindowsInstanced;

	Quaternion[] originalWindowRotations;
	bool triggered;
	CharacterMotor playerMotor;
	ObstacleManager obstacleManager;
	GameObject[] windowsGo;
	GameObject[] shatteredWindowsGo;
	bool playerSpeedIncreased;

	void Awake()
	{
		if(windows != null && windows.Length > 0)
		{
			windowsGo = new GameObject[windows.Length];
			originalWindowRotations = new Quaternion[windows.Length];
			for(int i = 0; i < windows.Length; i++)
			{
				windowsGo[i] = windows[i].gameObject;
				originalWindowRotations[i] = windows[i].localRotation;
			}
		}
		// The flag keeps the shards from being instantiated again once set.
		if(!shatteredWindowsInstanced)
		{
			shatteredWindowsGo = new GameObject[shatteredWindows.Length];
			for(int i = 0; i < shatteredWindows.Length; i++)
			{
				shatteredWindows[i] = (Transform)Instantiate(shatteredWindows[i]);
				shatteredWindowsGo[i] = shatteredWindows[i].gameObject;
				shatteredWindowsGo[i].SetActive(false);
			}
			shatteredWindowsInstanced = true;
		}
		NotificationCenter.DefaultCenter.AddObserver(this,"OnRespawn");
	}

	void OnEnable()
	{
		ResetWindows();
		if(!exitTrigger)
		{
			// Half the time the windows close (identity rotation); otherwise they return to the
			// rotations captured in Awake.
			if(Random.Range(0,2) == 1)
			{
				windowOpen = false;
				for (int i = 0; i < windows.Length; i++)
				{
					windows[i].localRotation = Quaternion.identity;
				}
			}
			else
			{
				windowOpen = true;
				for (int i = 0; i < windows.Length; i++)
				{
					windows[i].localRotation = originalWindowRotations[i];
				}
			}
		}
		else windowOpen = false;
		playerSpeedIncreased = false;
	}

	void Start()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		obstacleManager = Singlet<GameState>.Instance.obstacleManager;
	}

	void OnTriggerEnter(Collider other)
	{	
		if(!triggered)
		{
			// Runs for any collider entering before the trigger fires, not only the player.
			Singlet<LevelBuilder>.Instance.ResetCeilingHeight();
			if(!playerMotor.state.dead && playerMotor.state.running && other.CompareTag("Player"))
			{
				if(exitTrigger)
				{
					// Lane 1 maps to window index 1 and lane 2 to index 0; lane 0 breaks nothing.
					int laneNum = 0;
					if(playerMotor.currentLane == 1) laneNum = 1;
					
					if(playerMotor.currentLane != 0)
					{
						windowsGo[laneNum].SetActive(false);
						shatteredWindowsGo[laneNum].SetActive(true);
						// Shards are instantiated without a parent, so their local pose is set to
						// this module root's world pose.
						shatteredWindows[laneNum].localPosition = transform.root.position;
						shatteredWindows[laneNum].localRotation = transform.root.rotation;
						playerMotor.ShakeCamera(2f,0.1f);
						DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("windowShatterSmall",transform);
						StartCoroutine(playerMotor.GrantScorePoints(100,"Awesome!\n"));
					}
				}
				else
				{
					// Only a closed window with the player in lane 0 shatters; open windows let
					// the player pass.
					if(!windowOpen && playerMotor.currentLane == 0)
					{
						for (int i = 0; i < windows.Length; i++)
						{
							windowsGo[i].SetActive(false);
						}
						for (int i = 0; i < shatteredWindows.Length; i++)
						{
							shatteredWindowsGo[i].SetActive(true);
							shatteredWindows[i].localPosition = transform.root.position;
							shatteredWindows[i].localRotation = transform.root.rotation;
						}
						playerMotor.ShakeCamera(2f,0.1f);
						DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("windowShatter",transform);
						StartCoroutine(playerMotor.GrantScorePoints(100,"Awesome!\n"));
					}
					if(Singlet<LevelBuilder>.Instance.IsEndless)
					{
						// Speed rises by 1 at most once per enable and only while below 15, so
						// 14.5 becomes 15.5 and then stops.
						if(!playerSpeedIncreased && playerMotor.originalSpeed < 15f)
						{
							playerMotor.originalSpeed += 1f;
							playerSpeedIncreased = true;
						}
						//increase the amount of obstacles that can spawn per module by 1 if the player is reacting well to this trigger
						if(obstacleManager.maxPerLane == 1) obstacleManager.maxPerLane = 2;
						// Each entry raises the per-module limit by one until it reaches 7.
						if(obstacleManager.maxPerModule < 7) obstacleManager.maxPerModule++;
					}
				}
				// Set for both exit and entry, but only once the living, running player itself
				// entered.
				triggered = true;
			}
		}
	}

	void ResetWindows()
	{
		triggered = false;
		for(int i = 0; i < windows.Length; i++)
		{
			windowsGo[i].SetActive(true);
		}
		for(int i = 0; i < shatteredWindowsGo.Length; i++)
		{
			shatteredWindowsGo[i].SetActive(false);
		}
	}
	
	void OnRespawn()
	{
		ResetWindows();
	}
}

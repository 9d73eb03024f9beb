/*
 * Obstacle trigger that, when entered, moves a lightning group into the player's lane, shows it
 * after a speed-scaled wait, then slides it forward over one second and hides it. The static
 * instancesOnScreen counter is shared by every instance and caps how many are visible, 2 by
 * default.
 */
using UnityEngine;
using System.Collections;

public class LightningTrigger : ObstacleTrigger
{
	public GameObject lightningGroup;
	public Obstacle obstacle;
	public static int instancesOnScreen;
	public static int maximumInstancesOnScreen = 2;
	Transform lightningGroupTrans;
	bool onScreen;

	protected override void Awake()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		lightningGroupTrans = lightningGroup.transform;
		if(obstacle == null) obstacle = GetComponent<Obstacle>();
	}

	void OnEnable()
	{
		lightningGroup.SetActive(false);
		triggered = false;
	}

	void OnDisable()
	{
		// Releases this instance's slot if it is disabled while showing, so the shared count
		// doesn't stay raised.
		if(onScreen) { instancesOnScreen--; onScreen = false; }
	}

	void OnTriggerEnter()
	{
		if(!triggered && canActivate && instancesOnScreen < maximumInstancesOnScreen)
		{
			StartCoroutine(Activate());
			triggered = true;
		}
	}

	IEnumerator Activate()
	{
		// Offset is the lane difference times lane width; player in lane 2, obstacle in lane 0 and
		// width 2 give x = 4.
		Vector3 pos = new Vector3((playerMotor.currentLane - (int)obstacle.lane)*playerMotor.laneWidth,0f,0f);
		lightningGroupTrans.localPosition = pos;
		// Waits 5/speed seconds, e.g. 0.25 s at speed 20.
		yield return Yielders.Get(5f/playerMotor.speed);
		lightningGroup.SetActive(true);
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("lightningCrackle", lightningGroupTrans);
		playerMotor.PlayLookback((Lane)playerMotor.currentLane);
		instancesOnScreen++;
		onScreen = true;
		yield return Yielders.Get(1f);
		LeanTween.moveLocalZ(lightningGroup,playerMotor.speed*2.5f,1f).setOnComplete(Deactivate);
	}

	void Deactivate(object obj)
	{
		lightningGroup.SetActive(false);
		DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(lightningGroupTrans);
		// The onScreen check stops a second decrement when OnDisable already released the slot.
		if(onScreen) instancesOnScreen--;
		onScreen = false;
	}
}

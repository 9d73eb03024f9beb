/*
 * Schedules the parent module's LightningStrike once per enable when the player enters while the
 * game is started and the player is running. The lookup happens in the WorldItem init hook, and a
 * module without that component disables this trigger.
 */
using UnityEngine;

public class LightningStrikeTrigger : MonoBehaviour {

	public float delay = 0f;
	public WorldItem worldItem;
	bool triggered;

	LightningStrike lightningStrike;

	void Awake()
	{
		if(worldItem == null) worldItem = GetComponent<WorldItem>();
		worldItem.OnInit += OnInitHandle;
	}

	void OnEnable()
	{
		triggered = false;
	}

	void OnInitHandle()
	{
		lightningStrike = worldItem.parentModule.GetComponent<LightningStrike>();
		if(lightningStrike == null) enabled = false;
	}
	
	void OnTriggerEnter()
	{
		if(!triggered && lightningStrike != null && Singlet<GameState>.Instance.gameStarted && Singlet<GameState>.Instance.playerMotor.state.running)
		{
			// Normal modules strike after a fixed 0.5 s; reversed modules use the delay field
			// instead.
			if(!lightningStrike.levelModule.reversed) Invoke("Strike",0.5f);
			else Invoke("Strike",delay);
			triggered = true;
		}
	}

	void Strike()
	{
		lightningStrike.Strike();
	}
}

/*
 * Runs a scripted progression for a level built from modules: each entry in a list of triggers
 * holds a threshold and a set of game events, and those events fire once distance, elapsed time,
 * modules loaded or modules crossed by the player reach that threshold. Awake resolves the
 * managers, parses the thresholds, loads the prefabs that events name from Resources, prewarms
 * pools and then starts a polling coroutine for distance and time triggers. Module-count triggers
 * are served instead by handlers subscribed in OnEnable. Events are dispatched with SendMessage
 * using the event type's name, so the receiving method is the one here whose name matches that
 * type and which takes the GameEvent. Each handler edits state on LevelBuilder, the item managers
 * or the player motor and flags the event, and a trigger counts as done once every one of its
 * events is flagged.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// This class controls and manages the game flow, the game play and other gaems system like spawning managers
/// It must be placed in your game scene only.
/// </summary> 
public class GameManager : MonoBehaviour 
{
	/// <summary>
	/// Each trigger carries a trigger type, a text value parsed into triggerValue in Awake, an
	/// events array and its own triggered flag.
	/// </summary>
	public List<GameEventTrigger> gameEventTriggers;
	/// <summary>
	/// Used only by SetParticleEmissionRate; while it is null that event returns before being
	/// flagged, so it is sent again on later checks.
	/// </summary>
	public ParticleSystem particleObject;
	
	/// <summary>
	/// Left empty in the inspector, obstacleManager and pickupItemManager are looked up by tag
	/// without checking that the object exists, while the prop, power-up and tutorial managers are
	/// optional.
	/// </summary>
	public ObstacleManager obstacleManager;
	public PickupItemManager pickupItemManager;
	public PropManager propManager;
	public PowerUpManager powerUpManager;
	/// <summary>
	/// Never looked up by tag, so SetRareItemManagerActive only has an effect when this is assigned
	/// in the inspector.
	/// </summary>
	public RareItemManager rareItemManager;
	public CharacterMotor playerMotor;
	public TutorialManager tutorialManager;

	/// <summary>
	/// True only while CreateObjectPool is building pools, and public so other components can read
	/// it.
	/// </summary>
	[HideInInspector]
	public bool pooling = true;
	
	/// <summary>
	/// Ends the TriggerEvent loop once a full pass finds no unflagged trigger.
	/// </summary>
	bool allTriggered;
	GameState gameState;
	LevelBuilder levelBuilder;
	
	/// <summary>
	/// The order matters: thresholds must be parsed before the coroutine compares them, and prefabs
	/// must be loaded into inputTransform before the pools are built from them.
	/// </summary>
	void Awake()
	{
		gameState = GameState.Instance;
		levelBuilder = LevelBuilder.Instance;
		
		if(obstacleManager == null)
			obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
		
		// Always taken from GameState, replacing any motor assigned in the inspector.
		playerMotor = gameState.playerMotor;

		if(pickupItemManager == null)
			pickupItemManager = GameObject.FindGameObjectWithTag("PickupItemManager").GetComponent<PickupItemManager>();

		if(propManager == null)
		{
			GameObject propGo = GameObject.FindGameObjectWithTag("PropManager");
			if(propGo != null)
				propManager = propGo.GetComponent<PropManager>();
		}
		
		if(powerUpManager == null)
		{
			GameObject itemGo = GameObject.FindGameObjectWithTag("PowerUpManager");
			if(itemGo != null)
				powerUpManager = itemGo.GetComponent<PowerUpManager>();
		}

		if(tutorialManager == null)
		{
			GameObject tutorialGo = GameObject.FindGameObjectWithTag("TutorialManager");
			if(tutorialGo != null)
				tutorialManager = tutorialGo.GetComponent<TutorialManager>();
		}
		
		ParseTriggerValues();
		
		LoadResources();
		
		CreateObjectPool();
		
		StartCoroutine(TriggerEvent());
	}

	/// <summary>
	/// Unity calls OnEnable after Awake, so levelBuilder and playerMotor are already set here. Each
	/// subscription is made only if at least one trigger of the matching type exists, and the break
	/// keeps it to a single subscription per pass.
	/// </summary>
	void OnEnable()
	{
		if(LevelBuilder.IsReady())
		{
			for(int i = 0; i < gameEventTriggers.Count; i++)
			{
				if(gameEventTriggers[i].trigger == GameTriggerType.ModuleIndex)
				{
					levelBuilder.OnModuleLoaded += NewModuleLoaded;
					break;
				}
			}
		}
		if(playerMotor != null)
		{
			for(int i = 0; i < gameEventTriggers.Count; i++)
			{
				if(gameEventTriggers[i].trigger == GameTriggerType.PlayerModuleIndex)
				{
					playerMotor.OnModuleCrossed += OnPlayerModuleCrossed;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Removing a handler that was never added has no effect on a C# event, so both removals are
	/// unconditional apart from the null and readiness checks. CancelInvoke drops any delayed calls
	/// queued by LoadModule.
	/// </summary>
	void OnDisable()
	{
		if(LevelBuilder.IsReady())
			levelBuilder.OnModuleLoaded -= NewModuleLoaded;
		if(playerMotor != null)
			playerMotor.OnModuleCrossed -= OnPlayerModuleCrossed;

		CancelInvoke();
	}

	/// <summary>
	/// Polls distance and time triggers, checking only while the player is running. allTriggered is
	/// set true and then cleared by any unflagged trigger, including module-count triggers this
	/// loop never fires, so the loop keeps running until the module handlers have completed those
	/// too. Example: a Distance trigger with value 500 sends each of its unflagged events on the
	/// first poll after playStats.distance reaches 500.
	/// </summary>
	IEnumerator TriggerEvent()
	{
		while(!allTriggered)
		{
			if(playerMotor.state.running)
			{
				allTriggered = true;
				
				for(int i = 0; i < gameEventTriggers.Count; i++)
				{
					if(!gameEventTriggers[i].triggered)
					{
						allTriggered = false;
						if(gameEventTriggers[i].trigger == GameTriggerType.Distance)
						{
							if(gameState.playStats.distance >= gameEventTriggers[i].triggerValue)
							{
								for(int j = 0; j < gameEventTriggers[i].gameEvents.Length; j++)
								{
									if(!gameEventTriggers[i].gameEvents[j].triggered)
										SendMessage(gameEventTriggers[i].gameEvents[j].type.ToString(), gameEventTriggers[i].gameEvents[j]);
								}
							}
						}
						else if(gameEventTriggers[i].trigger == GameTriggerType.Time)
						{
							if(gameState.GetGameElapsedTime() >= gameEventTriggers[i].triggerValue)
							{
								for(int j = 0; j < gameEventTriggers[i].gameEvents.Length; j++)
								{
									if(!gameEventTriggers[i].gameEvents[j].triggered)
										SendMessage(gameEventTriggers[i].gameEvents[j].type.ToString(), gameEventTriggers[i].gameEvents[j]);
								}
							}
						}
						// Runs for every unflagged trigger whatever its type; a trigger whose
						// events are all already flagged, or whose events array is empty, is
						// marked done here.
						MarkTriggerEventTriggered(gameEventTriggers[i]);
					}
				}
			}
			// The wait between polls comes from Yielders.Get(0.5f), so a threshold can be passed
			// up to one wait before its events are sent.
			yield return Yielders.Get(0.5f);
		}
	}
	
	/// <summary>
	/// Prewarms pools for every prefab that an Add event will later introduce, so nothing has to be
	/// instantiated when the event fires. Module counts split modulesOnScreen using half the
	/// obstacle ratio. Example: obstacleRatio 0.5 and 5 modules on screen give moduleRoadRatio
	/// 0.25, so ceil(5 × 0.75) = 4 road copies and ceil(5 × 0.25) = 2 obstacle-module copies per
	/// prefab.
	/// </summary>
	void CreateObjectPool()
	{
		pooling = true;

		for(int i = 0; i < gameEventTriggers.Count; i++)
		{
			for(int k = 0; k < gameEventTriggers[i].gameEvents.Length; k++)
			{
				if(gameEventTriggers[i].gameEvents[k].type == GameEventType.AddModule)
				{
					float moduleRoadRatio = (levelBuilder.obstacleRatio/2);
					int count = Mathf.CeilToInt(levelBuilder.modulesOnScreen * (1-moduleRoadRatio));

					for(int j = 0; j < gameEventTriggers[i].gameEvents[k].inputTransform.Length; j++)
						levelBuilder.CreateObjectPool(gameEventTriggers[i].gameEvents[k].inputTransform[j], count, true);

				}
				if(gameEventTriggers[i].gameEvents[k].type == GameEventType.AddObstacleModule)
				{
					float moduleRoadRatio = (levelBuilder.obstacleRatio/2);
					int count = Mathf.CeilToInt(levelBuilder.modulesOnScreen * moduleRoadRatio);

					for(int j = 0; j < gameEventTriggers[i].gameEvents[k].inputTransform.Length; j++)
						levelBuilder.CreateObjectPool(gameEventTriggers[i].gameEvents[k].inputTransform[j], count, true); 
				}
				// Managers whose GameObject is inactive get no pools.
				if(gameEventTriggers[i].gameEvents[k].type == GameEventType.AddObstacle && obstacleManager != null)
				{
					if(obstacleManager.gameObject.activeSelf)
						CreateObjectPool(obstacleManager, i, k, levelBuilder.modulesOnScreen);
				}
				if(gameEventTriggers[i].gameEvents[k].type == GameEventType.AddPickupItem && pickupItemManager != null)
				{
					if(pickupItemManager.gameObject.activeSelf)
						CreateObjectPool(pickupItemManager, i, k, Mathf.Min(pickupItemManager.maxPerModule, 20) * levelBuilder.modulesOnScreen/(pickupItemManager.itemBank.Count+1));
				}
				if(gameEventTriggers[i].gameEvents[k].type == GameEventType.AddProp && propManager != null)
				{
					if(propManager.gameObject.activeSelf)
						CreateObjectPool(propManager, i, k, levelBuilder.modulesOnScreen);
				}
				if(gameEventTriggers[i].gameEvents[k].type == GameEventType.AddPowerUp && powerUpManager != null)
				{
					if(powerUpManager.gameObject.activeSelf)
						CreateObjectPool(powerUpManager, i, k, 2);
				}
			}
		}
		
		pooling = false;
	}
	
	/// <summary>
	/// Accepts any of the item managers and skips null entries, which appear when a named prefab
	/// was not found by Resources.Load.
	/// </summary>
	void CreateObjectPool(WorldItemManager manager, int gameEventTriggerIndex, int gameEventIndex, int count = 1)
	{
		for(int j = 0; j < gameEventTriggers[gameEventTriggerIndex].gameEvents[gameEventIndex].inputTransform.Length; j++)
		{
			if(gameEventTriggers[gameEventTriggerIndex].gameEvents[gameEventIndex].inputTransform[j] != null)
				manager.CreateObjectPool(gameEventTriggers[gameEventTriggerIndex].gameEvents[gameEventIndex].inputTransform[j], count, true, true);
		}
	}

	/// <summary>
	/// The Increase and Set handlers that follow parse inputValue through StringToFloat or
	/// StringToInt, so unreadable text becomes 0, leaving an Increase unchanged and making a Set
	/// write 0, and the event is flagged either way.
	/// </summary>
	void IncreaseObstacleToRoadRatio(GameEvent pe)
	{
		float inputValue = StringToFloat(pe.inputValue);
		levelBuilder.obstacleRatio += inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Increased Obstacle Ratio by " + pe.inputValue);
		
	}
	
	/// <summary>
	/// Returns without flagging while a speed tween runs, so the event is retried on a later poll
	/// or callback rather than lost.
	/// </summary>
	void IncreaseCharacterSpeed(GameEvent pe)
	{
		if(playerMotor.tweenManager.tweening)
			return;

		float inputValue = StringToFloat(pe.inputValue);

		playerMotor.originalSpeed += inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Increased Character Speed by " + pe.inputValue);
		
	}
	
	void IncreaseModuleObstacleCount(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);

		obstacleManager.maxPerModule += inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Increased Module Obstacle Count by " + pe.inputValue);
		
	}
	
	void IncreaseLaneObstacleCount(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);

		obstacleManager.maxPerLane += inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Increased Lane Obstacle Count by " + pe.inputValue);
		
	}
	
	void IncreaseTotalModules(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);

		levelBuilder.totalModules += inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Increased Total Modules Count by " + pe.inputValue);
		
	}

	/// <summary>
	/// Every prefab is appended to the live road list; it is also appended to its own module set's
	/// list only when that set differs from the current levelModuleSet. Each prefab must carry a
	/// LevelModule component.
	/// </summary>
	void AddModule(GameEvent pe)
	{
		for(int i = 0; i < pe.inputTransform.Length; i++)
		{
			if(pe.inputTransform[i] != null)
			{
				levelBuilder.roadModules.Add(pe.inputTransform[i]);
				var index = pe.inputTransform[i].GetComponent<LevelModule>().moduleSetNumber;
				if(levelBuilder.levelModuleSet != index)
					levelBuilder.moduleSets[index].roadModules.Add(pe.inputTransform[i]);
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Added module(s): " + pe.inputValue);
	}

	/// <summary>
	/// Insert positions are drawn from the bank size measured before the loop, and the integer
	/// Random.Range excludes its maximum, so with 3 existing obstacles each new one lands at index
	/// 0, 1 or 2 and never after the last original entry. With an empty bank Range(0, 0) returns 0.
	/// </summary>
	void AddObstacle(GameEvent pe)
	{
		int numberOfObstacles = obstacleManager.itemBank.Count;
		
		for(int i = 0; i < pe.inputTransform.Length; i++)
		{
			if(pe.inputTransform[i] != null)
			{
				obstacleManager.itemBank.Insert(UnityEngine.Random.Range(0, numberOfObstacles) ,pe.inputTransform[i]);
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Added obstacle(s): " + pe.inputValue);
	}
	
	/// <summary>
	/// Unlike AddModule, the live obstacle list grows only when the prefab belongs to the current
	/// set, while the set's own list always grows.
	/// </summary>
	void AddObstacleModule(GameEvent pe)
	{
		for(int i = 0; i < pe.inputTransform.Length; i++)
		{
			if(pe.inputTransform[i] != null)
			{
				var index = pe.inputTransform[i].GetComponent<LevelModule>().moduleSetNumber;
				if(levelBuilder.levelModuleSet == index)
					levelBuilder.obstacleModules.Add(pe.inputTransform[i]);
				levelBuilder.moduleSets[index].obstacleModules.Add(pe.inputTransform[i]);
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Added ObstacleModule(s): " + pe.inputValue);
	}
	
	/// <summary>
	/// Returns unflagged when there is no pickup manager, so the event is sent again later.
	/// </summary>
	void AddPickupItem(GameEvent pe)
	{
		if(pickupItemManager == null)
			return;
		
		for(int i = 0; i < pe.inputTransform.Length; i++)
		{
			if(pe.inputTransform[i] !=  null)
				pickupItemManager.itemBank.Add(pe.inputTransform[i]);
			
		}

		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Added pickup item(s): " + pe.inputValue);
	}
	
	void AddProp(GameEvent pe)
	{
		if(propManager == null)
			return;

		for(int i = 0; i < pe.inputTransform.Length; i++)
		{
			if(pe.inputTransform[i] != null)
				propManager.itemBank.Add(pe.inputTransform[i]);
		}

		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Added prop(s): " + pe.inputValue);
	}
	
	void AddPowerUp(GameEvent pe)
	{
		if(powerUpManager == null)
			return;

		for(int i = 0; i < pe.inputTransform.Length; i++)
		{
			if(pe.inputTransform[i] != null)
				powerUpManager.itemBank.Add(pe.inputTransform[i]);
			
		}
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Added powerUp(s): " + pe.inputValue);
	}
	
	/// <summary>
	/// Only flags the event so that its trigger can complete.
	/// </summary>
	void AddPropLayout(GameEvent pe)
	{
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.LogWarning("AddPropLayout is not yet implemented");
	}

	/// <summary>
	/// An empty inputValue clears the whole live road list. Otherwise inputValue is a
	/// comma-separated list of names, and each name removes only the first exact Transform-name
	/// match, so "A,A" is needed to drop two copies of A. Module-set lists are not touched.
	/// </summary>
	void RemoveModule(GameEvent pe)
	{
		if(string.IsNullOrEmpty(pe.inputValue))
		{
			levelBuilder.roadModules.Clear();
		}else{
			string[] modulesToRemove = pe.inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < modulesToRemove.Length; i++)
			{
				for(int j = 0; j < levelBuilder.roadModules.Count; j++)
				{
					if(levelBuilder.roadModules[j].name == modulesToRemove[i])
					{
						levelBuilder.roadModules.RemoveAt(j);
						break;
					}
				}
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Removed Module(s): " + pe.inputValue);
	}
	
	void RemoveObstacle(GameEvent pe)
	{
		if(string.IsNullOrEmpty(pe.inputValue))
		{
			obstacleManager.itemBank.Clear();
		}else{
			string[] objectsToRemove = pe.inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < objectsToRemove.Length; i++)
			{
				for(int j = 0; j < obstacleManager.itemBank.Count; j++)
				{
					if(obstacleManager.itemBank[j].name == objectsToRemove[i])
					{
						obstacleManager.itemBank.RemoveAt(j);
						break;
					}
				}
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Removed Obstacle(s): " + pe.inputValue);
	}
	
	/// <summary>
	/// Empty input clears only the live obstacle-module list. For a name not found there, the
	/// module sets are searched in order and only the first match across all sets is removed.
	/// </summary>
	void RemoveObstacleModule(GameEvent pe)
	{
		if(string.IsNullOrEmpty(pe.inputValue))
		{
			levelBuilder.obstacleModules.Clear();
		}else{
			string[] objectsToRemove = pe.inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < objectsToRemove.Length; i++)
			{
				bool removed = false;
				for(int j = 0; j < levelBuilder.obstacleModules.Count; j++)
				{
					if(levelBuilder.obstacleModules[j].name == objectsToRemove[i])
					{
						removed = true;
						levelBuilder.obstacleModules.RemoveAt(j);
						break;
					}
				}
				if(!removed)
				{
					for(int j = 0; j < levelBuilder.moduleSets.Count; j++)
					{
						for(int k = 0; k < levelBuilder.moduleSets[j].obstacleModules.Count; k++)
						{
							if(levelBuilder.moduleSets[j].obstacleModules[k].name == objectsToRemove[i])
							{
								levelBuilder.moduleSets[j].obstacleModules.RemoveAt(k);
								removed = true;
								break;
							}
						}
						if(removed)
							break;
					}
				}
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Removing ObstacleModule(s): " + pe.inputValue);
	}
	
	/// <summary>
	/// Unlike RemoveProp and RemovePowerUp, this flags the event even when there is no pickup
	/// manager.
	/// </summary>
	void RemovePickupItem(GameEvent pe)
	{		
		if(pickupItemManager != null)
		{
			if(string.IsNullOrEmpty(pe.inputValue))
			{
				pickupItemManager.itemBank.Clear();
			}else{
				string[] objectsToRemove = pe.inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
				for(int i = 0; i < objectsToRemove.Length; i++)
				{
					for(int j = 0; j < pickupItemManager.itemBank.Count; j++)
					{
						if(pickupItemManager.itemBank[j].name == objectsToRemove[i])
						{
							pickupItemManager.itemBank.RemoveAt(j);
							break;
						}
					}
				}
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Removing PickupItem(s): " + pe.inputValue);
	}
	
	void RemoveProp(GameEvent pe)
	{
		if(propManager == null)
			return;

		if(string.IsNullOrEmpty(pe.inputValue))
		{
			propManager.itemBank.Clear();
		}else{
			string[] objectsToRemove = pe.inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < objectsToRemove.Length; i++)
			{
				for(int j = 0; j < propManager.itemBank.Count; j++)
				{
					if(propManager.itemBank[j].name == objectsToRemove[i])
					{
						propManager.itemBank.RemoveAt(j);
						break;
					}
				}
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Removed Prop " + pe.inputValue);
	}
	
	void RemovePowerUp(GameEvent pe)
	{
		if(powerUpManager == null)
			return;

		if(string.IsNullOrEmpty(pe.inputValue))
		{
			powerUpManager.itemBank.Clear();
		}else{
			string[] objectsToRemove = pe.inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < objectsToRemove.Length; i++)
			{
				for(int j = 0; j < powerUpManager.itemBank.Count; j++)
				{
					if(powerUpManager.itemBank[j].name == objectsToRemove[i])
					{
						powerUpManager.itemBank.RemoveAt(j);
						break;
					}
				}
			}
		}
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Removed Powerup " + pe.inputValue);
	}
	
	void RemovePropLayout(GameEvent pe)
	{
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.LogWarning("RemovePropLayout is not yet implemented");
	}
	
	void SetObstacleToRoadRatio(GameEvent pe)
	{
		float inputValue = StringToFloat(pe.inputValue);
		// The ratio is read as a float, so a fractional value such as "0.5" is kept.
		levelBuilder.SetObstacleRatio(inputValue, levelBuilder.modulesLoaded, 0);
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set Obstacle to road ratio to " + pe.inputValue);
		
	}
	
	/// <summary>
	/// Returns unflagged during a speed tween, just as IncreaseCharacterSpeed does.
	/// </summary>
	void SetCharacterSpeed(GameEvent pe)
	{
		if(playerMotor.tweenManager.tweening)
			return;

		float inputValue = StringToFloat(pe.inputValue);
		
		playerMotor.originalSpeed = inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set Character speed to " + pe.inputValue);
		
	}
	
	void SetModuleObstacleCount(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);
		obstacleManager.maxPerModule = inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set Module Obstacle Count to " + pe.inputValue);
		
	}
	
	void SetLaneObstacleCount(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);
		
		obstacleManager.maxPerLane = inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set Lane Obstacle Count to " + pe.inputValue);
		
	}
	
	void SetTotalModules(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);
		
		levelBuilder.totalModules = inputValue;
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set Total Modules to " + pe.inputValue);
	}

	/// <summary>
	/// Any value above 0 turns scattering on; 0, negatives and unreadable text turn it off.
	/// </summary>
	void SetScatterStars(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);
		
		if(inputValue > 0)
			pickupItemManager.scatterItems = true;
		else
			pickupItemManager.scatterItems = false;

		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set scatter stars to " + pe.inputValue);
	}
	
	void SetScatterDensity(GameEvent pe)
	{
		int inputValue = StringToInt(pe.inputValue);
		
		pickupItemManager.scatterDensity = inputValue;
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set scatter stars to " + pe.inputValue);
	}

	/// <summary>
	/// Updates the Obstacle components on CollectorAnimator objects currently found in the scene,
	/// then the first bank prefab named exactly "Collector", so obstacles spawned later also take
	/// the new increment.
	/// </summary>
	void SetCollectorAllowedRotation(GameEvent pe)
	{
		int rotationIncrement = StringToInt(pe.inputValue);
		
		CollectorAnimator[] collectors = FindObjectsOfType(typeof(CollectorAnimator)) as CollectorAnimator[];
		
		for(int i = 0; i < collectors.Length; i++)
		{
			Obstacle collector = collectors[i].GetComponent<Obstacle>();
			if(collector != null)
				collector.allowedRotationIncrement = rotationIncrement;
		}
		
		for(int i = 0; i < obstacleManager.itemBank.Count; i++)
		{
			if(obstacleManager.itemBank[i].name == "Collector")
			{
				obstacleManager.itemBank[i].GetComponent<Obstacle>().allowedRotationIncrement = rotationIncrement;
				break;
			}
		}
		
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set collector's allowed rotation to " + pe.inputValue);
	}

	void SetFlyerAllowedRotation(GameEvent pe)
	{
		int rotationIncrement = StringToInt(pe.inputValue);

		FlyerAnimator[] flyers = FindObjectsOfType(typeof(FlyerAnimator)) as FlyerAnimator[];

		for(int i = 0; i < flyers.Length; i++)
		{
			Obstacle flyer = flyers[i].GetComponent<Obstacle>();
			if(flyer != null)
				flyer.allowedRotationIncrement = rotationIncrement;
		}
		
		for(int i = 0; i < obstacleManager.itemBank.Count; i++)
		{
			if(obstacleManager.itemBank[i].name == "Flyer")
			{
				obstacleManager.itemBank[i].GetComponent<Obstacle>().allowedRotationIncrement = rotationIncrement;
				break;
			}
		}
		
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set flyer's allowed rotation to " + pe.inputValue);
	}
	
	void SetParticleEmissionRate(GameEvent pe)
	{
		if(particleObject == null)
			return;
		
		float emissionRate = StringToFloat(pe.inputValue);
		particleObject.emissionRate = emissionRate;
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set particle emissionRate to: " + pe.inputValue);
	}
	
	/// <summary>
	/// inputValue must name a public instance field of the motor's state, and that field must be a
	/// bool for the cast to hold. If no such field exists nothing changes, but the event is still
	/// flagged.
	/// </summary>
	void ToggleCharacterState(GameEvent pe)
	{
		FieldInfo field = playerMotor.state.GetType().GetField(pe.inputValue);
		bool triggerValue = false;
		if(field != null)
		{
			triggerValue = (bool) field.GetValue(playerMotor.state);
			field.SetValue(playerMotor.state, !triggerValue);
		}
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Toggled PlayerMotor.state." + pe.inputValue + " to " + !triggerValue);
	}
	
	/// <summary>
	/// When the count grows and the level is still loading, the difference is loaded at once.
	/// Example: going from 5 to 7 loads 2 modules through LoadModule with no delay.
	/// </summary>
	void SetModulesOnScreen(GameEvent pe)
	{
		int modulesOnScreen = StringToInt(pe.inputValue);
		int curModulesOnScreen = levelBuilder.modulesOnScreen;
		levelBuilder.modulesOnScreen = modulesOnScreen;
		if(modulesOnScreen > curModulesOnScreen && !levelBuilder.doneLoading)
			LoadModule(modulesOnScreen - curModulesOnScreen);
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.LogWarning("Progress: Set Modules on Screen: " + pe.inputValue + "  Use this carefully, specially when using in a scene that uses Look-Back Gameplay");
	}

	/// <summary>
	/// Input longer than one character is read as a bool such as "true" or "False"; a single
	/// character is read as an int where 0 means inactive and any other digit means active. The
	/// event is flagged even without a manager.
	/// </summary>
	void SetRareItemManagerActive(GameEvent pe)
	{
		if(rareItemManager != null)
		{
			if(pe.inputValue.Trim().Length > 1)
				rareItemManager.isActive = bool.Parse(pe.inputValue);
			else
				rareItemManager.isActive = int.Parse(pe.inputValue) == 0? false: true;
		}
		pe.triggered = true;
	}

	/// <summary>
	/// inputValue is an index into tutorialManager.tutorials, and the event is flagged only when a
	/// tutorial manager exists.
	/// </summary>
	void DeactivateTutorial(GameEvent pe)
	{
		if(tutorialManager != null)
		{
			var tutorialIndex = int.Parse(pe.inputValue);
			tutorialManager.MarkAsCompleted(tutorialManager.tutorials[tutorialIndex], true);
			pe.triggered = true;
			if(Debug.isDebugBuild)
				Debug.Log("Progress: Deactivate tutorial at index: " + pe.inputValue);
		}
	}

	/// <summary>
	/// A value that fails to parse leaves the current minimum distance unchanged, yet the event is
	/// still flagged.
	/// </summary>
	void SetPowerUpMinDistance(GameEvent pe)
	{
		if(powerUpManager == null)
			return;
		
		var minDistance = 0;
		if(int.TryParse (pe.inputValue, out minDistance))
		{
			powerUpManager.minDistanceApart = minDistance;
		}
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set PowerUp Min Distance to: " + pe.inputValue);
	}
	
	void SetModuleOffsetFrequency(GameEvent pe)
	{
		if(levelBuilder == null)
			return;

		var moduleOffsetFrequency = 0f;
		if(float.TryParse (pe.inputValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out moduleOffsetFrequency))
		{
			levelBuilder.offsetModuleFrequency = moduleOffsetFrequency;
		}
		
		pe.triggered = true;
		if(Debug.isDebugBuild)
			Debug.Log("Progress: Set Offset Module Frequency to: " + pe.inputValue);
	}
	
	/// <summary>
	/// With a delay, count Invoke calls are queued by method name, each after the same delay, and
	/// OnDisable cancels them; with no delay the modules are loaded at once through LevelBuilder.
	/// </summary>
	void LoadModule(int count, float delay = 0)
	{
		if(delay > 0)
		{
			for(int i = 0; i < count; i++)
				Invoke("LoadingModules", delay);
		}else{
			LoadModules(count);
		}
	}

	void LoadModules(int count = 1)
	{
		levelBuilder.LoadModules(count);
	}
	
	/// <summary>
	/// Parses with the invariant culture, so "1.5" is one and a half on any device and "1,000" is
	/// read as 1000; failure returns 0.
	/// </summary>
	float StringToFloat(string str)
	{
		float val = 0;
		if(float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
			return val;
		else
			return 0;
	}
	
	/// <summary>
	/// Uses the current culture and returns 0 on failure, so "", "abc" and "1.5" all give 0.
	/// </summary>
	int StringToInt(string str)
	{
		int val = 0;
		if(int.TryParse(str, out val))
			return val;
		else
			return 0;
	}
	
	/// <summary>
	/// Splits each event's inputValue on commas, dropping empty entries, and loads each name as a
	/// Transform from the folder for its event type: Modules/ for module events, Obstacles/ for
	/// obstacles, and Items/ for pickups, power-ups and props. Example: an AddObstacle value "A,,B"
	/// loads Obstacles/A and Obstacles/B into a two-slot array. For other event types the array is
	/// sized but its slots stay null, since their handlers read inputValue directly.
	/// </summary>
	void LoadResources()
	{
		for(int i = 0; i < gameEventTriggers.Count; i ++)
		{
			for(int j = 0; j < gameEventTriggers[i].gameEvents.Length; j++)
			{
				
				string[] prefabs = gameEventTriggers[i].gameEvents[j].inputValue.Split(new char[] {','},  StringSplitOptions.RemoveEmptyEntries);
				if(prefabs.Length > 0)
					gameEventTriggers[i].gameEvents[j].inputTransform = new Transform[prefabs.Length];
				
				if(gameEventTriggers[i].gameEvents[j].type == GameEventType.AddModule ||
				   gameEventTriggers[i].gameEvents[j].type == GameEventType.AddObstacleModule)
				{
					for(int k = 0; k < prefabs.Length; k++)
						gameEventTriggers[i].gameEvents[j].inputTransform[k] = Resources.Load<Transform>("Modules/" + prefabs[k]);
				}else if(gameEventTriggers[i].gameEvents[j].type == GameEventType.AddObstacle)
				{
					for(int k = 0; k < prefabs.Length; k++)
						gameEventTriggers[i].gameEvents[j].inputTransform[k] = Resources.Load<Transform>("Obstacles/" + prefabs[k]);
				}else if(gameEventTriggers[i].gameEvents[j].type == GameEventType.AddPickupItem ||
				         gameEventTriggers[i].gameEvents[j].type == GameEventType.AddPowerUp ||
				         gameEventTriggers[i].gameEvents[j].type == GameEventType.AddProp)
				{
					for(int k = 0; k < prefabs.Length; k++)
						gameEventTriggers[i].gameEvents[j].inputTransform[k] = Resources.Load<Transform>("Items/" + prefabs[k]);
				}
			}
		}
	}

	/// <summary>
	/// Uses float.Parse with the invariant culture, so a value that is not a number throws and
	/// stops Awake before the pools and the coroutine are set up.
	/// </summary>
	void ParseTriggerValues()
	{
		for(int i = 0; i < gameEventTriggers.Count; i++)
		{
			gameEventTriggers[i].triggerValue = float.Parse(gameEventTriggers[i].value, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// ModuleIndex values count from zero: a value of 3 fires once modulesLoaded reaches 4, and the
	/// int cast truncates, so 2.7 becomes (int)3.7 = 3. MarkTriggerEventTriggered runs for every
	/// trigger on each call, including those of other types.
	/// </summary>
	void NewModuleLoaded(LevelModule levelModule)
	{
		for(int i = 0; i < gameEventTriggers.Count; i++)
		{
			if(!gameEventTriggers[i].triggered)
			{
				if(gameEventTriggers[i].trigger == GameTriggerType.ModuleIndex)
				{
					if(levelBuilder.modulesLoaded >= (int)(gameEventTriggers[i].triggerValue + 1))
					{
						for(int j = 0; j < gameEventTriggers[i].gameEvents.Length; j++)
						{
							if(!gameEventTriggers[i].gameEvents[j].triggered)
								SendMessage(gameEventTriggers[i].gameEvents[j].type.ToString(), gameEventTriggers[i].gameEvents[j]);
						}
					}
				}
			}
			MarkTriggerEventTriggered(gameEventTriggers[i]);
		}
	}
	
	/// <summary>
	/// Unlike NewModuleLoaded there is no plus one here, so a value of 3 fires once the player has
	/// crossed 3 modules.
	/// </summary>
	void OnPlayerModuleCrossed()
	{
		for(int i = 0; i < gameEventTriggers.Count; i++)
		{
			if(!gameEventTriggers[i].triggered)
			{
				if(gameEventTriggers[i].trigger == GameTriggerType.PlayerModuleIndex)
				{
					if(playerMotor.modulesCrossed >= (int)(gameEventTriggers[i].triggerValue))
					{
						for(int j = 0; j < gameEventTriggers[i].gameEvents.Length; j++)
						{
							if(!gameEventTriggers[i].gameEvents[j].triggered)
								SendMessage(gameEventTriggers[i].gameEvents[j].type.ToString(), gameEventTriggers[i].gameEvents[j]);
						}
					}
				}
			}
			MarkTriggerEventTriggered(gameEventTriggers[i]);
		}
	}
	
	/// <summary>
	/// Sets the trigger's flag only when every event in it is flagged, and never clears it.
	/// </summary>
	public void MarkTriggerEventTriggered(GameEventTrigger theGameEventTrigger)
	{
		bool triggered = true;
		for(int i = 0; i < theGameEventTrigger.gameEvents.Length; i++)
		{
			if(!theGameEventTrigger.gameEvents[i].triggered)
			{
				triggered = false;
				break;
			}
		}
		if(triggered)
			theGameEventTrigger.triggered = triggered;
	}
}

/*
 * Declares the Inspector-editable data for scripted level events: what condition fires a trigger
 * and which events it then runs.
 */
using UnityEngine;
using System;

/// <summary>
/// Unity saves enum fields as their integer values, so inserting or reordering members here or in
/// GameEventType changes what existing saved triggers and events mean.
/// </summary>
public enum GameTriggerType {
	ModuleIndex,
	JumpDown,
	Slide,
	Freeze,
	Obstacle,
	TriggerZone,
	Distance,
	PlayerModuleIndex,
	Time
}
/// <summary>
/// GameManager runs an event by sending its name as a message; the names after LightSource are
/// GameManager handlers.
/// </summary>
public enum GameEventType {
	Time,
	Message,
	SetSpeed,
	StartSyncMove,
	NotificationCenter,
	DisableFallingStars,
	EnableFallingStars,
	PlaySfx,
	ModuleIndex,
	AmbientIntensity,
	FlashloLight,
	PointOfInterest,
	Instruction,
	LightSource,
	IncreaseObstacleToRoadRatio,
	IncreaseCharacterSpeed,
	IncreaseModuleObstacleCount,
	IncreaseLaneObstacleCount,
	IncreaseTotalModules,
	AddModule,
	AddObstacle,
	AddObstacleModule,
	AddPickupItem,
	AddProp,
	AddPowerUp,
	AddPropLayout,
	RemoveModule,
	RemoveObstacle,
	RemoveObstacleModule,
	RemovePickupItem,
	RemoveProp,
	RemovePowerUp,
	RemovePropLayout,
	SetObstacleToRoadRatio,
	SetCharacterSpeed,
	SetModuleObstacleCount,
	SetLaneObstacleCount,
	SetTotalModules,
	SetScatterStars,
	SetScatterDensity,
	SetCollectorAllowedRotation,
	SetFlyerAllowedRotation,
	SetParticleEmissionRate,
	ToggleCharacterState,
	SetModulesOnScreen,
	SetRareItemManagerActive,
	DeactivateTutorial,
	SetPowerUpMinDistance,
	SetModuleOffsetFrequency
}

[Serializable]
public class GameEvent {
	public GameEventType type;
	public string inputValue;
	[HideInInspector]
	public Transform[] inputTransform;
	[HideInInspector]
	public bool triggered;
}

[Serializable]
public class GameEventTrigger {
	public string value;
	public GameTriggerType trigger;
	public GameEvent[] gameEvents;
	
	[HideInInspector]
	public float triggerValue;
	[HideInInspector]
	public bool triggered;
}

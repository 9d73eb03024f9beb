/*
 * Moves a falling-stars particle system to a recently loaded level module each time LevelBuilder
 * reports a new module. It also switches emission on or off on request and stops it at level end.
 */
using UnityEngine;

public class FallingStarsHandler : MonoBehaviour {

	CharacterMotor playerMotor;
	public int moduleIndex = 1;
	public Vector3 offset = Vector3.zero;

	ParticleSystem ps;

	void Awake () {
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
		ps = particleSystem;
	}
	
	void OnEnable () {
		if (LevelBuilder.IsReady()) {
			ps.enableEmission = true;
			LevelBuilder.Instance.OnModuleLoaded += NewModuleLoaded;
		}
	}
	
	void OnDisable () {
		if (LevelBuilder.IsReady()) {
			LevelBuilder.Instance.OnModuleLoaded -= NewModuleLoaded;
		}
	}
	
	/// <summary>
	/// A module count above 5 steps back two, otherwise one: 7 modules target index 5 and 3 target
	/// index 2. The tween lasts baseSpeed/speed seconds, so 10/20 gives 0.5 s.
	/// </summary>
	void NewModuleLoaded(LevelModule levelModule) {
		moduleIndex = LevelBuilder.Instance.activeModules.Count;
		if (moduleIndex > 5) {
			moduleIndex -= 2;
		} else if (moduleIndex > 0) {
			moduleIndex--;
		}
		playerMotor = GameState.Instance.playerMotor;
		LeanTween.moveLocal(gameObject, LevelBuilder.Instance.activeModules[moduleIndex].position 
							+ LevelBuilder.Instance.activeModules[moduleIndex].TransformDirection(offset),
							playerMotor.baseSpeed/playerMotor.speed);
	}

	void OnLevelEnd() {
		ps.emissionRate = 0;
	}

	public void DisableFallingStars() {
		ps.enableEmission = false;
	}

	public void EnableFallingStars() {
		ps.enableEmission = true;
	}
}

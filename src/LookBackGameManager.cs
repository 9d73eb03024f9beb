/*
 * Runs the level's look-back sections, in which the camera turns, controls are mirrored and the
 * audio listener spins 180 degrees, driven by module counts from the level builder and the player
 * motor. Module-load events stop the item and obstacle managers and save, then zero, the level
 * builder's repeat-pattern settings just before a section. Module-crossed events move each section
 * from waiting to prepping, to started, to complete. A one-shot module-load handler later restores
 * the saved state. lastGameplayIndex and the saved values are shared by these handlers, and prep
 * numbers are only set once UpdatePrepTimes has run from the first-modules-loaded event.
 */
using UnityEngine;
using System.Collections;

public class LookBackGameManager : MonoBehaviour {

	public LookBackGameplay[] lookBackGameplays;
	public CameraController cameraController;
	public ObstacleManager obstacleManager;
	public PickupItemManager pickupManager;
	public PowerUpManager powerupManager;
	public RareItemManager rareItemManager;
	public LightningAnimator lightningAnimator;
	public FallingStarsHandler fallingStars;
	
	public int startBuffer = 1;
	public int endBuffer = 1;
	
	CharacterMotor playerMotor;
	LevelBuilder levelBuilder;
	/// <summary>
	/// Index of the most recently started section whose restore is still pending; -1 means nothing
	/// needs restoring.
	/// </summary>
	int lastGameplayIndex = -1;
	/// <summary>
	/// The module set's modulesOnScreen, captured when a section starts so a level-set change
	/// during the section can put it back.
	/// </summary>
	int activeGameplayModulesOnScreen;
	GameObject audioListner;
	/// <summary>
	/// Lightning setting saved before the first section disables it, and written back by
	/// RestoreManagerStates.
	/// </summary>
	bool lightningAnimatorStrikesObjects;
	/// <summary>
	/// Level builder's repeat-pattern values saved while a section zeroes them.
	/// </summary>
	int forceObstacleEveryNth;
	float offsetModuleFrequency;

	/// <summary>
	/// True when any unfinished section is prepping or started.
	/// </summary>
	public bool isActive {
		get {
			for( int i = 0; i < lookBackGameplays.Length; i++ ) {
				if( !lookBackGameplays[i].isComplete ) {
					if( lookBackGameplays[i].isPreping || lookBackGameplays[i].isStarted ) {
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True when any section is prepping; complete sections count too, though completion clears the
	/// flag.
	/// </summary>
	public bool isPreping {
		get {
			for( int i = 0; i < lookBackGameplays.Length; i++ ) {
				if( lookBackGameplays[i].isPreping ) {
					return true;
				}
			}
			return false;
		}
	}
	
	void Start() {
		levelBuilder = Singlet<LevelBuilder>.Instance;
		
		if( cameraController == null ) {
			cameraController = Camera.main.gameObject.GetComponentInParent<CameraController>();
		}
		if( obstacleManager == null ) {
			obstacleManager = GameObject.FindGameObjectWithTag( "ObstacleManager" ).GetComponent<ObstacleManager>();
		}
		if( pickupManager == null ) {
			pickupManager = GameObject.FindGameObjectWithTag( "PickupItemManager" ).GetComponent<PickupItemManager>();
		}
		if( powerupManager == null ) {
			powerupManager = GameObject.FindGameObjectWithTag( "PowerUpManager" ).GetComponent<PowerUpManager>();
		}
		if( lightningAnimator == null ) {
			lightningAnimator = levelBuilder.GetComponent<LightningAnimator>();
		}
		if( fallingStars == null ) {
			fallingStars = FindObjectOfType<FallingStarsHandler>();
		}
		
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		playerMotor.OnModuleCrossed += ModuleCrossedHandler;
		
		levelBuilder.OnModuleLoaded += ModuleLoadedHandler;
		levelBuilder.OnFirstModulesLoaded += FirstModulesLoadedHandler;

		audioListner = FindObjectOfType<AudioListener>().gameObject;

		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			// Zeroes the obstacle ratio over each section widened by the buffers, e.g. start 10,
			// end 20 and buffers of 1 cover modules 9 to 21.
			levelBuilder.SetObstacleRatio( 0.0f, lookBackGameplays[i].startModuleNumber - startBuffer, lookBackGameplays[i].endModuleNumber + endBuffer );
		}
	}
	
	void ModuleLoadedHandler( LevelModule newLevelModule ) {
	
		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			if( !lookBackGameplays[i].isComplete && !lookBackGameplays[i].isStarted ) {
			
				// check if end of prep/start of lookBack
				if( levelBuilder.modulesLoaded - 1 == lookBackGameplays[i].startModuleNumber - startBuffer ) {
					
					if( lastGameplayIndex != -1 ) {
						// restore the last lookback's managed objects
						RestoreManagerStates();

						// A new section is starting before the previous section's restore fired,
						// so the restore runs now and its pending handler is dropped; lightning is
						// then switched off again because the restore just turned it back on.
						levelBuilder.OnModuleLoaded -= RestoreManagerStates;
						if( lightningAnimator != null ) {
							lightningAnimator.strikeObjects = false;
						}
					}
				
					// check if we should disable managers I.E. obstacleManager, pickupManager etc...
					if( lookBackGameplays[i].disableObstacles ) {
						obstacleManager.StopPopulating();
					}
					if( lookBackGameplays[i].disablePickups ) {
						pickupManager.StopPopulating();
					}
					if( powerupManager != null ) {
						powerupManager.StopPopulating();
					}
					if( rareItemManager != null ) {
						rareItemManager.StopPopulating();
					}
					
					// disable repeatable obstacle and pickup patterns
					forceObstacleEveryNth = levelBuilder.forceObstacleEveryNth;
					// Zeroed here and put back by RestoreManagerStates from the saved copies.
					levelBuilder.forceObstacleEveryNth = 0;
					
					offsetModuleFrequency = levelBuilder.offsetModuleFrequency;
					levelBuilder.offsetModuleFrequency = 0.0f;
					
					// Only the first matching section is handled per module load.
					break;
				}
				
				// check if start of prep
				if( levelBuilder.modulesLoaded == lookBackGameplays[i].startModuleNumber - startBuffer ) {
					if( lightningAnimator != null ) {
						// Saves the setting only when no restore is pending, so the original value
						// is not replaced by the false set for an earlier section.
						if( lastGameplayIndex == -1 ) {
							lightningAnimatorStrikesObjects = lightningAnimator.strikeObjects;
						}
						lightningAnimator.strikeObjects = false;
					}
					
					break;
				}
			}
		}
	}
	
	void ModuleCrossedHandler() {
		// Crossings are ignored until at least two modules have loaded.
		if( levelBuilder.modulesLoaded < 2 ) {
			return;
		}
	
		int modulesCrossed = playerMotor.modulesCrossed;
		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			if( !lookBackGameplays[i].isComplete ) {
				if( !lookBackGameplays[i].isStarted ) {
					if( !lookBackGameplays[i].isPreping && modulesCrossed >= lookBackGameplays[i].prepModuleNumber ) {
						if( Debug.isDebugBuild ) {
							Debug.Log( "Prep Look-back gameplay index: " + i );
						}
						lookBackGameplays[i].isPreping = true;

						// Only raises the module count on screen, never lowers it.
						if( levelBuilder.modulesOnScreen < lookBackGameplays[i].modulesOnScreenAtPrep ) {
							levelBuilder.modulesOnScreen = lookBackGameplays[i].modulesOnScreenAtPrep;
						}
						// Removing before adding keeps the handler subscribed once however many
						// sections enter prep.
						levelBuilder.OnLevelSetChanged -= LevelSetChangedHandler;
						levelBuilder.OnLevelSetChanged += LevelSetChangedHandler;
					}
					else if( lookBackGameplays[i].isPreping && modulesCrossed >= lookBackGameplays[i].startModuleNumber ) {
						if( Debug.isDebugBuild ) {
							Debug.Log( "Start Look-back gameplay index: " + i );
						}
						lookBackGameplays[i].isStarted = true;
						lookBackGameplays[i].isPreping = false;
						Singlet<GameState>.Instance.gameplayType = GameplayType.LookBack;

						// Saved so LevelSetChangedHandler can reapply it while the section runs.
						activeGameplayModulesOnScreen = levelBuilder.currentModuleSet.modulesOnScreen;
						levelBuilder.modulesOnScreen = activeGameplayModulesOnScreen;
						
						cameraController.RunCam();
						
						Singlet<GameState>.Instance.mirrorControls = true;
						LeanTween.rotateLocal( audioListner, new Vector3( 0, 180, 0 ), 1 );
						
						// The restore handler is added once; a later section started while it is
						// pending reuses it with the updated index.
						if( lastGameplayIndex == -1 ) {
							// start restore handler
							levelBuilder.OnModuleLoaded += RestoreManagerStates;
						}
						lastGameplayIndex = i;
						
						if( fallingStars != null ) {
							fallingStars.DisableFallingStars();
						}
					}
				}
				else if( lookBackGameplays[i].endModuleNumber > 0 && modulesCrossed >= lookBackGameplays[i].endModuleNumber ) {
					if( Debug.isDebugBuild ) {
						Debug.Log( "Complete Look-back gameplay index: " + i );
					}
					lookBackGameplays[i].isComplete = true;
					lookBackGameplays[i].isStarted = false;
					lookBackGameplays[i].isPreping = false;
					Singlet<GameState>.Instance.gameplayType = GameplayType.Normal;
					
					StartCoroutine( LoadFrontModules() );
					
					cameraController.RunCam();
					
					Singlet<GameState>.Instance.mirrorControls = false;
					LeanTween.rotateLocal( audioListner, Vector3.zero, 1 );
				}
			}
		}
	}
	
	void RestoreManagerStates( LevelModule newLevelModule ) {
		// check if end of lookBack
		if( levelBuilder.modulesLoaded - 1 == lookBackGameplays[lastGameplayIndex].endModuleNumber + endBuffer ) {
			levelBuilder.OnModuleLoaded -= RestoreManagerStates;
			RestoreManagerStates();
		}	
	}
	
	void RestoreManagerStates() {
		levelBuilder.modulesOnScreen = levelBuilder.currentModuleSet.modulesOnScreen;
	
		// Managers are restarted only if the section stopped them; power-ups and rare items are
		// always stopped, so they are always restarted.
		if( lookBackGameplays[lastGameplayIndex].disablePickups ) {
			pickupManager.StartPopulating();
		}
		if( powerupManager != null ) {
			powerupManager.StartPopulating();
		}
		if( rareItemManager != null ) {
			rareItemManager.StartPopulating();
		}
		if( lookBackGameplays[lastGameplayIndex].disableObstacles ) {
			obstacleManager.StartPopulating();
		}
		if( lightningAnimator != null ) {
			lightningAnimator.strikeObjects = lightningAnimatorStrikesObjects;
		}
		
		// restore repeatable obstacle and pickup patterns
		levelBuilder.forceObstacleEveryNth = forceObstacleEveryNth;
		levelBuilder.offsetModuleFrequency = offsetModuleFrequency;
				
		// Clears the pending marker, so the next section's prep saves a fresh lightning value.
		lastGameplayIndex = -1;
	}

	/// <summary>
	/// After a section ends, advances the level by one module every 0.05 s until loading is done or
	/// the player's module index falls to desiredIndex. If another section is active, the count on
	/// screen switches to its prep value and the loop stops at its modulesInTheBack, leaving that
	/// many modules behind the player.
	/// </summary>
	IEnumerator LoadFrontModules() {
		
		if( Debug.isDebugBuild ) {
			Debug.Log( "Load Front Modules" );
		}

		int count = 0;

		int desiredIndex = 0;
		// check active gameplay front modulesOnScreen and desiredIndex prep
		LookBackGameplay activeGameplay = GetFirstActiveGameplay();
		if( activeGameplay != null ) {
			if( Debug.isDebugBuild ) {
				Debug.Log( "THERE IS ACTIVE GAMEPLAY 1" );
			}
			// set the Prep set on screen amount
			levelBuilder.modulesOnScreen = activeGameplay.modulesOnScreenAtPrep;
			desiredIndex = activeGameplay.modulesInTheBack;
		}

		while( !levelBuilder.doneLoading && (playerMotor.currentModuleIndex > desiredIndex) ) {
			levelBuilder.MoveToNextModule( 0.0f );
			count++;
			yield return Yielders.Get( 0.05f );
			if( activeGameplay == null ) {
				// check if there is an active gameplay, if so slow down
				activeGameplay = GetFirstActiveGameplay();
				if( activeGameplay != null ) {
					if( Debug.isDebugBuild ) {
						Debug.Log( "THERE IS ACTIVE GAMEPLAY 2" );
					}
					// set the Prep set on screen amount
					levelBuilder.modulesOnScreen = activeGameplay.modulesOnScreenAtPrep;
					desiredIndex = activeGameplay.modulesInTheBack;
				}
			}
		}
		
		if( fallingStars != null ) {
			fallingStars.EnableFallingStars();
		}
		
		if( Debug.isDebugBuild ) {
			Debug.Log( count + " modules added to the front" );
		}

		// Once every section is complete, both handlers are unsubscribed and no further look-back
		// work happens.
		if( IsAllDone() ) {
			levelBuilder.OnLevelSetChanged -= LevelSetChangedHandler;
			playerMotor.OnModuleCrossed -= ModuleCrossedHandler;
		}
	}
	
	LookBackGameplay GetFirstActiveGameplay() {
		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			if( !lookBackGameplays[i].isComplete ) {
				if( lookBackGameplays[i].isPreping || lookBackGameplays[i].isStarted ) {
					return lookBackGameplays[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Scans from the end, so with several active sections the highest index wins.
	/// </summary>
	LookBackGameplay GetLastActiveGameplay() {
		for( int i = lookBackGameplays.Length-1; i >= 0; i-- ) {
			if( !lookBackGameplays[i].isComplete ) {
				if( lookBackGameplays[i].isPreping || lookBackGameplays[i].isStarted ) {
					return lookBackGameplays[i];
				}
			}
		}
		return null;
	}
	
	
	int GetFirstActiveGameplayIndex() {
		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			if( !lookBackGameplays[i].isComplete ) {
				if( lookBackGameplays[i].isPreping || lookBackGameplays[i].isStarted ) {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Recomputes prep numbers for the new module count, then reapplies the on-screen count for the
	/// latest active section: the captured value while started, the prep value while prepping.
	/// </summary>
	void LevelSetChangedHandler( int levelSetIndex ) {
		UpdatePrepTimes( levelBuilder.modulesOnScreen );
		
		LookBackGameplay activeGameplay = GetLastActiveGameplay();
		if( activeGameplay != null ) {
			if( activeGameplay.isStarted ) {
				levelBuilder.modulesOnScreen = activeGameplayModulesOnScreen;
			} else if( activeGameplay.isPreping ) {
				levelBuilder.modulesOnScreen = activeGameplay.modulesOnScreenAtPrep;
			}
		}
	}

	void FirstModulesLoadedHandler() {
		levelBuilder.OnFirstModulesLoaded -= FirstModulesLoadedHandler;

		UpdatePrepTimes( levelBuilder.modulesOnScreen );
	}
	
	/// <summary>
	/// For each ready section, e.g. moduleCount 5, start 10 and startBuffer 1 give modulesInTheBack
	/// 3, modulesOnScreenAtPrep 8 and prepModuleNumber 6. When prep does not land before start,
	/// e.g. moduleCount 1 with startBuffer 1, the section is marked complete and skipped.
	/// </summary>
	void UpdatePrepTimes( int moduleCount ) {
		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			if( lookBackGameplays[i].isReady ) {
				lookBackGameplays[i].modulesInTheBack = moduleCount-2;
				lookBackGameplays[i].modulesOnScreenAtPrep = moduleCount + lookBackGameplays[i].modulesInTheBack;
				lookBackGameplays[i].prepModuleNumber = lookBackGameplays[i].startModuleNumber - lookBackGameplays[i].modulesInTheBack - startBuffer;
				if( lookBackGameplays[i].startModuleNumber - lookBackGameplays[i].prepModuleNumber < 1 ) {
					if( Debug.isDebugBuild ) {
						Debug.LogWarning( "Not enough modules for looking back. Set the Start Module Number to " + (lookBackGameplays[i].startModuleNumber + (1-lookBackGameplays[i].prepModuleNumber)) + "." );
					}
					lookBackGameplays[i].isComplete = true;
				}
			}
		}
	}
		
	bool IsAllDone() {
		for( int i = 0; i < lookBackGameplays.Length; i++ ) {
			if( !lookBackGameplays[i].isComplete ) {
				return false;
			}
		}
		
		return true;
	}
	
	
	/// <summary>
	/// One-shot module-load handler: it removes itself on its first call and restarts obstacles
	/// only when no section is active.
	/// </summary>
	void ResetMaxObstacles( LevelModule module ) {
		levelBuilder.OnModuleLoaded -= ResetMaxObstacles;
		
		if( !isActive ) {
			obstacleManager.StartPopulating();
		}
	}
}

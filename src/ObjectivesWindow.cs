/*
 * Builds the objective list for the active level from the SQLite LevelObjectives table, cloning
 * the template row once per objective and reading the label from a column chosen by the saved
 * language. An end window tests each unfinished objective's conditions against the game state,
 * adds a bonus to the scores and saves them, then after 0.5 s starts a chain of coroutines: mark
 * the objectives complete in the database, reveal them, count up the stars and show the bonus. A
 * pause window instead loads the conditions into each row's objective meter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using DarkTonic.MasterAudio;

public class ObjectivesWindow : MonoBehaviour {
	
	public RectTransform objectiveItem;
	public bool endWindow;
	public bool pauseWindow;
	public GameObject starsCollected;
	public GameObject bonus;
	public Text bonusText;
	public PlayStatDisplay score;
	public FBRank rank;
	public Animator levelCompleteAnimator;
	public Transform reviveObject;
	Vector2 startPosition;
	protected RectTransform rectTrans;
	int currentValue;

	List<UIObjectiveItem> objectives = new List<UIObjectiveItem>();
	List<int> justCompletedIDs = new List<int>();
	List<int> justCompletedIndexes = new List<int>();
	
	GameState gameState;
	
	void Awake() {
		gameState = Singlet<GameState>.Instance;
	}
	
	void OnDisable() {
		// Cancels a PlayLevelComplete still pending from Start if the window is disabled first.
		CancelInvoke();

	}

	void Start() {
		if( gameState.activeLevelID > -1 ) {
			// rows to add
			int rowCount = 0;
			int objectiveID = 0;
			bool complete = false;
			
			string langName = PreviewLabs.PlayerPrefs.GetString( "systemLanguage", "en" );
			// English uses the base column, and other languages get a suffix, e.g. "pt-BR" becomes
			// "_pt_BR" and the column "Objective_pt_BR"; characters outside letters, digits and
			// underscores are removed.
			if( langName == "en" ) {
				langName = string.Empty;
			} else {
				langName = "_" + Regex.Replace( langName.Replace( '-', '_' ), "[^A-Za-z0-9_]", string.Empty );
			}
		
			// get this LevelID objectives
			SQLite sql = gameState.OpenDB();
			SqliteDataReader spawnObjectiveReader = sql.ExecuteQuery( "SELECT ObjectiveID, Objective" + langName + ", ObjectiveComplete FROM LevelObjectives WHERE LevelID = " + gameState.activeLevelID );
			
			while( spawnObjectiveReader.Read() ) {
				objectiveID = spawnObjectiveReader.GetInt16( 0 );
				complete = spawnObjectiveReader.GetBoolean( 2 );
				
				RectTransform newObjectiveItem = (RectTransform)Instantiate( objectiveItem );
				newObjectiveItem.SetParent( objectiveItem.parent, false );
				
				UIObjectiveItem newObjectiveItemScr = newObjectiveItem.GetComponent<UIObjectiveItem>();
				objectives.Add( newObjectiveItemScr );
				
				if( Debug.isDebugBuild ) {
					Debug.Log( transform.name + " - objectiveID: " + objectiveID + ", complete: " + complete );
				}
				newObjectiveItemScr.SetCompleteState( complete );
				if( !complete ) {
					
					if( endWindow ) {
						// Every condition row must pass; one failure clears the flag, and an
						// objective with no condition rows counts as passed.
						bool checkPassed = true;
						
						// check if the objective is now complete
						SqliteDataReader conditionReader = sql.ExecuteQuery( "SELECT CompareFactor, CompareOperand, CompareValue FROM LevelObjectiveConditions WHERE ObjectiveID = " + objectiveID );			
						while( conditionReader.Read() ) {
							if( !gameState.IsObjectiveNowComplete( conditionReader.GetString( 0 ), conditionReader.GetString( 1 ), conditionReader.GetInt16( 2 ) ) ) {
								checkPassed = false;
							}
						}			
						conditionReader.Close();
						conditionReader = null;
						
						if( checkPassed ) {
							justCompletedIDs.Add( objectiveID );
							// rowCount matches the index in objectives, since one row is added per
							// reader row; ObjectivesComplete uses it.
							justCompletedIndexes.Add( rowCount );
							
							gameState.playStats.objectivesCompleted++;
						}
						
					} else if( pauseWindow ) {
						
						UIObjectiveMeter objectiveMeterScr = newObjectiveItem.GetComponent<UIObjectiveMeter>();
						if( objectiveMeterScr != null ) {
							objectiveMeterScr.enabled = true;
							
							SqliteDataReader conditionReader = sql.ExecuteQuery( "SELECT CompareFactor, CompareOperand, CompareValue FROM LevelObjectiveConditions WHERE ObjectiveID = " + objectiveID );			
							while( conditionReader.Read() ) {
								ObjectiveMeterStat objective = new ObjectiveMeterStat();
								
								objective.statName = conditionReader.GetString( 0 );
								objective.operand = conditionReader.GetString( 1 );
								objective.theVal = conditionReader.GetInt32( 2 );
								
								objectiveMeterScr.objectives.Add( objective );
							}
							conditionReader.Close();
							conditionReader = null;
							
							objectiveMeterScr.Init();
						}
					}
					
				}
				
				newObjectiveItemScr.label.text = spawnObjectiveReader.GetString( 1 );
				
				rowCount++;
			}
			
			spawnObjectiveReader.Close();
			spawnObjectiveReader = null;
			sql.CloseSqlConnection();
			sql = null;
			
			objectiveItem.gameObject.SetActive( false );
			
			if( endWindow ) {
				if( Debug.isDebugBuild ) {
					Debug.Log( gameState.playStats.objectivesCompleted + " Objectives Complete" );
				}

				if( starsCollected != null ) {
					starsCollected.SetActive( false );
				}
				if( bonus != null ) {
					bonus.SetActive( false );
				}
				
				int objectivesCount = justCompletedIDs.Count;
				// One completed objective gives 2000 and two give 5000; other counts leave
				// bonusScore unchanged. A flyer completion adds 3000, e.g. two objectives and a
				// flyer give 8000.
				if( objectivesCount == 1 ) {
					gameState.playStats.bonusScore = 2000;
				} else if( objectivesCount == 2 ) {
					gameState.playStats.bonusScore = 5000;
				}
				if( gameState.playStats.levelCompleteWithFlyer > 0 ) {
					gameState.playStats.bonusScore += 3000;
				}
				
				// Score before the bonus, used as the starting value of the count-up in PlayBonus.
				currentValue = gameState.gameStats.score;
				
				ScoreDisplay scoreScript = score.GetComponent<ScoreDisplay>();
				// The display is refreshed and disabled so it keeps the pre-bonus score until
				// PlayBonus animates it.
				scoreScript.Refresh();
				scoreScript.enabled = false;
				
				gameState.gameStats.score += gameState.playStats.bonusScore;
				gameState.playStats.score += gameState.playStats.bonusScore;
				
				gameState.SavePlayerPrefs();
				
				Invoke( "PlayLevelComplete", 0.5f );
			}
			
		}
		
	}
	
	void PlayLevelComplete() {
		if( levelCompleteAnimator != null ) {
			if( Debug.isDebugBuild ) {
				Debug.Log("triggering levelComplete anim");
			}
			levelCompleteAnimator.SetBool( "justCompleted", true );
			
			MasterAudio.PlaySoundAndForget( "objectiveComplete" );
		}
		StartCoroutine( ObjectivesComplete() );
	}
	
	IEnumerator ObjectivesComplete() {
		yield return Yielders.Get( 0.5f );
		
		if( justCompletedIDs.Count > 0 ) {
			
			SQLite sql = gameState.OpenDB();
			
			// The completed IDs are joined into the IN list, e.g. IDs 4 and 7 give "IN (4,7)".
			string sqlQuery = "UPDATE LevelObjectives SET ObjectiveComplete = 1 WHERE ObjectiveID IN (";
			for( int i = 0; i < justCompletedIDs.Count; i++ ) {
				if( i > 0 ) {
					sqlQuery += ",";
				}
				sqlQuery += justCompletedIDs[i].ToString();
			}
			sqlQuery += ")";
			
			sql.ExecuteNonQuery( sqlQuery );
			sql.CloseSqlConnection();
			sql = null;
			
			// Each objective is revealed 0.5 s after the previous one.
			for( int i = 0; i < justCompletedIndexes.Count; i++ ) {
				yield return Yielders.Get( 0.5f );
				objectives[ justCompletedIndexes[i] ].JustCompleted();
				MasterAudio.PlaySoundAndForget( "objectiveComplete" );
			}
		}
		
		
		if( Debug.isDebugBuild ) {
			Debug.Log( "should be activating starsCollected" );
		}
		if( starsCollected != null ) {
			yield return Yielders.Get( 0.5f );
			starsCollected.SetActive( true );
			MasterAudio.PlaySoundAndForget( "hitStarBell" );
			
			yield return Yielders.Get( 0.5f );
			
			StartCoroutine( CountStars() );
		}
	}
	
	IEnumerator CountStars() {
		int i = 0;
		Transform starCount = starsCollected.transform.GetChild(0);
		Text tm = starCount.GetComponent<Text>();
		
		MasterAudio.PlaySoundAndForget( "scorePop" );
		while( i < gameState.playStats.stars ) {
			// Each frame adds stars times deltaTime, rounded up and then clamped, so the count
			// takes about a second, e.g. 120 stars at 0.016 s add 2 per frame; with zero stars the
			// loop never runs.
			i += Mathf.CeilToInt( gameState.playStats.stars * Time.deltaTime );
			if( i > gameState.playStats.stars ) {
				i = gameState.playStats.stars;
			}
			tm.text = i.ToString();
			yield return null;
		}
		MasterAudio.StopAllOfSound( "scorePop" );

		StartCoroutine( PlayBonus() );
	}
	
	IEnumerator PlayBonus() {
		// Shown only when there is a positive bonus and a bonus object; the score then counts up
		// from the saved pre-bonus value to the new total before the rank is fetched.
		if( gameState.playStats.bonusScore > 0 && bonus != null ) {
			if( bonusText != null ) {
				bonusText.text = "+" + gameState.playStats.bonusScore;
			}
			yield return Yielders.Get( 0.5f );
			bonus.SetActive( true );
			
			MasterAudio.PlaySoundAndForget( "bonusPoints" );
			
			yield return Yielders.Get( 1.0f );
			
			PlayStatDisplay statDisplay = score.GetComponent<PlayStatDisplay>();
			if( statDisplay != null ) {
				statDisplay.SetValue( 1.0f, currentValue, gameState.gameStats.score );
			}
			
			rank.GetRank();
			
		}
		
	}
}

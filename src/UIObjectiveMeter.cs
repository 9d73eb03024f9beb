/*
 * Drives one star meter for a set of stat comparisons. Init resolves each stat name to a field or
 * property of the play stats by reflection. UpdateMeter then picks the mode, and PollMeter checks
 * the stats every frame until the objective is met or, in inverse mode, lost. Progress is written
 * to the cloned star material's _Threshold, and completion or failure swaps which star objects are
 * active. OnEnable and OnDisable resume and stop polling once Init has run.
 */
using System;
using LitJson;
using PreviewLabs;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIObjectiveMeter : MonoBehaviour {

	public GameObject emptyStar;
	public GameObject fullStar;
	
	public GameObject completeStar;
	public GameObject failedStar;
	public Text label;
	public List<ObjectiveMeterStat> objectives = new List<ObjectiveMeterStat>();
	
	public Material material;
	public bool checkInverse = false;
	
	public bool completed = false;
	
	private CharacterMotor playerMotor;
	private float normalizedVal = 0f;
	private bool inited = false;
	
	private GameState gameState;
	
	void Awake()
	{
		gameState = Singlet<GameState>.Instance;
		Image source = fullStar.GetComponent<Image> ();
		// The material is cloned so that changes to this meter's threshold affect only its own
		// star.
		material = Instantiate (source.material);
		source.material = material;
	}
	
	void OnEnable () 
	{
		// Init starts the polling coroutine; after a disable this redraws and resumes polling.
		if (inited) 
		{
			Refresh ();
			StartCoroutine (PollMeter ());
		}
	}
	
	void OnDisable()
	{
		if (inited) 
		{
			StopAllCoroutines ();
		}
	}

	public void Init()
	{
		if (completed) {
			ObjectiveComplete();
			return;
		}
		fullStar.SetActive (true);
		emptyStar.SetActive (true);
		completeStar.SetActive (false);
		failedStar.SetActive (false);
		
		int i = objectives.Count;
		if (Debug.isDebugBuild) {
			Debug.Log ("Inited objectives count: " + i);
		}
		while (i > 0)
		{
			i--;
			objectives[i].memberInfo = gameState.playStats.GetType().GetField(objectives[i].statName);
			if (objectives[i].memberInfo == null) {
				// A name that matches neither a field nor a property leaves memberInfo null, which
				// GetStatValue reads as 0.
				objectives[i].memberInfo = gameState.playStats.GetType().GetProperty(objectives[i].statName);
				objectives[i].isProperty = true;
			}
		}
		inited = true;
		StartCoroutine (UpdateMeter ());
	}
	
	public void Clear()
	{
		objectives.Clear ();
		inited = false;
	}
	IEnumerator UpdateMeter()
	{		
		// If every comparison already holds at start, the meter shows complete and instead watches
		// for any comparison to stop holding.
		checkInverse = true;
	    for (int i=0; i < objectives.Count; i++)
		{
    		if (! gameState.CompareValues(objectives[i].operand, GetStatValue (objectives[i]), objectives[i].theVal)) {
				checkInverse = false;
				break;
			}
		}

		if (checkInverse) {
			ObjectiveComplete();
		} else {
			material.SetFloat ("_Threshold", 1f);
		}
		
		yield return StartCoroutine (PollMeter ());
	}
	
	private IEnumerator PollMeter()
	{
		while(inited)
		{
			if(IsObjectiveComplete()){
				if(!checkInverse){
					ObjectiveComplete();
					yield break;
				}
			}
			else if(checkInverse){
				ObjectiveFailed();
				yield break;
			}
			yield return null;
		}
	}

	public bool IsObjectiveComplete()
	{
		bool objectiveCompleted = true;
		int totalStatValue = 0;
		int totalCompareValue = 0;
	    for (int i=0; i < objectives.Count; i++)
		{
			int theVal = GetStatValue(objectives[i]);
			objectives[i].isComplete = gameState.CompareValues(objectives[i].operand, theVal, objectives[i].theVal); 
			if(! objectives[i].isComplete){
				if(checkInverse){
					// In inverse mode the first unmet comparison ends the check without updating
					// progress.
					return false;
				} else {
					objectiveCompleted = false;
				}
			}
			// Each stat adds at most its target. For example, targets 10 and 5 with values 4 and 7
			// sum to 9 of 15, giving 0.6 and a threshold of 0.4.
			totalStatValue += Mathf.Clamp(theVal, 0, objectives[i].theVal);
			totalCompareValue += objectives[i].theVal;
		}
		if (! objectiveCompleted && totalCompareValue != 0) {

			float normVal = (float)totalStatValue / (float)totalCompareValue;
			// normalizedVal is stored before Refresh is called. When Refresh calls back into this
			// method, it sees no change, so the two calls stop after one round.
			if(normVal != normalizedVal) {
				normalizedVal = normVal;
				Refresh();
			}
		}
        return objectiveCompleted;
	}
		
	private void Refresh()
	{
		if(IsObjectiveComplete()){
			if(! checkInverse){
				ObjectiveComplete();
			}
		}
		else if(checkInverse){
			ObjectiveFailed();
		} else {
			material.SetFloat ("_Threshold", 1f - normalizedVal);
		}
	}

	private void ObjectiveComplete()
	{
		// Complete means compared on equal stats have matched
		if (label != null) {
			label.color = new Color(1, .8f, .4f, 1);
		}
		completeStar.SetActive (true);
		fullStar.SetActive (false);
		emptyStar.SetActive (false);
		failedStar.SetActive (false);
		Image transferStar = completeStar.GetComponent<Image>();
		transferStar.enabled = true;
	}
	private void ObjectiveFailed()
	{
		if (label != null) {
			label.color = Color.white;
		}
		failedStar.SetActive (true);
		emptyStar.SetActive (true);
		completeStar.SetActive (false);
		fullStar.SetActive (false);
		Image transferStar = emptyStar.GetComponent<Image>();
		transferStar.enabled = true;
	}
	private int GetStatValue(ObjectiveMeterStat stat)
	{
		if (stat.memberInfo == null) {
			return 0;
		}
		// The stat is fetched as an object and converted to an int.
		return (stat.isProperty) ? Convert.ToInt32(gameState.playStats.GetStat<object>(stat.memberInfo as PropertyInfo)) : Convert.ToInt32(gameState.playStats.GetStat<object>(stat.memberInfo as FieldInfo));
	}
}

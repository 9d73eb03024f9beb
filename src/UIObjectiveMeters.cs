/*
 * Builds one objective meter for each objective of the active level from the
 * ObjectiveCompareFactors table, stacks the meters vertically, and lays a transparent button over
 * the stack that pauses the game. It also counts how many meters are complete, with or without
 * those already completed before play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using PreviewLabs;

public class UIObjectiveMeters : MonoBehaviour {
	
	public Transform objectiveMeter;
	public GameUIManager uiManager;
	
	private List<Transform> meters = new List<Transform> ();
	
	void OnEnable()
	{
		for (int i = 0; i < meters.Count; i++) {
			meters[i].GetComponent<UIObjectiveMeter>().Init();
		}
	}
		
	// Use this for initialization
	void Start () {
		if (uiManager == null) {
			uiManager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<GameUIManager>();
		}
		int level = 0;
		int curLevel = 0;
		Transform meterInst = null;
		UIObjectiveMeter curMeter = null;
		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT ObjectiveID, ObjectiveComplete, CompareFactor, CompareOperand, CompareValue FROM ObjectiveCompareFactors WHERE LevelID = " + Singlet<GameState>.Instance.activeLevelID + " ORDER BY ObjectiveID");
		while (reader.Read ()) {
			// Rows are ordered by ObjectiveID, so a new value starts a new meter. Because curLevel
			// starts at 0, rows with ID 0 find no meter and are skipped.
			level = reader.GetInt32 (0);
			if (curLevel != level) {
				curLevel = level;
				meterInst = (Transform)Instantiate(objectiveMeter);
				meterInst.SetParent(transform, false);
				meters.Add(meterInst);
				curMeter = meterInst.GetComponent<UIObjectiveMeter>();
				// A completed flag on the first row of an objective marks the meter completed and
				// drops that row's stat; later rows of the same objective still add stats.
				if(reader.GetBoolean(1)){
					curMeter.completed = true;
					continue;
				}
			}
			if(curMeter != null){
				ObjectiveMeterStat stat = new ObjectiveMeterStat();
				stat.statName = reader.GetString(2);
				stat.operand = reader.GetString(3);
				stat.theVal = reader.GetInt32(4);
				curMeter.objectives.Add(stat);
				curMeter.Init();
			}
		}
		reader.Close ();
		reader = null;
		db.CloseSqlConnection ();
		db = null;
		// Position meters
		for (int i = 0; i < meters.Count; i++) {
			Vector3 pos = meters[i].localPosition;
			// Each meter moves down 65 units per index plus 20, so the third meter sits 150 units
			// below its own starting position.
			meters[i].localPosition = new Vector3(pos.x, pos.y - (i * 65) - 20f);
			meters[i].GetComponent<UIObjectiveMeter>().Init();
		}
		if (meters.Count > 0) {
			GameObject meterClick = new GameObject("objectivesButton");
			meterClick.transform.SetParent(transform, false);
			RectTransform xform = meterClick.AddComponent<RectTransform>();
			Image img = meterClick.AddComponent<Image>();
			Button btn = meterClick.AddComponent<Button>();
			xform.pivot = new Vector2(.5f, 1);
			xform.anchorMin = xform.anchorMax = new Vector2(0, 1);
			xform.anchoredPosition = meters[0].GetComponent<RectTransform>().anchoredPosition + new Vector2(0, -61);
			xform.sizeDelta = new Vector2(60, meters.Count * 65);
			// The clear Image gives the button a hit area 60 wide and 65 tall per meter without
			// drawing anything.
			img.color = Color.clear;
			btn.onClick.AddListener(OnButtonClick);
		}
	}
	void OnButtonClick()
	{
		uiManager.PauseGameButton ();
	}
	
	public int GetCompletedObjectivesCount()
	{
		int count = 0;
		for (int i = 0; i < meters.Count; i++) {
			UIObjectiveMeter curMeter = meters[i].GetComponent<UIObjectiveMeter>();
			if(curMeter.completed || curMeter.IsObjectiveComplete()){
				count++;
			}
		}
		return count;
	}
	
	public int GetNewlyCompletedObjectivesCount()
	{
		int count = 0;
		for (int i = 0; i < meters.Count; i++) {
			UIObjectiveMeter curMeter = meters[i].GetComponent<UIObjectiveMeter>();
			// Meters already completed when loaded are left out, so only those finished during
			// play are counted.
			if(! curMeter.completed && curMeter.IsObjectiveComplete()){
				count++;
			}
		}
		return count;
	}
}

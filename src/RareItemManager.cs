/*
 * Places rare items on newly loaded track sections. NewModuleLoaded ignores early and closing
 * sections before passing on to the base manager. PopulateNewModule then goes through the queued
 * sections and rolls each rare item against its spacing, odds and cap. A passing item goes on an
 * active point in its lanes, and its distance and count are recorded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RareItemManager : WorldItemManager
{
	public bool isActive = true;
	public List<RareItem> rareItems = new List<RareItem>();

	private void Start() {
		delayLoading = 0.1f;
	}
	
	public override void NewModuleLoaded(LevelModule levelModule) {
		if(!isActive) return;
		int numActiveModules = Singlet<LevelBuilder>.Instance.activeModules.Count;
		// Sections are skipped when fewer than two are active, or when totalModules is set and the
		// active count reaches totalModules - 1; e.g. a total of 10 stops at 9 active.
		if(numActiveModules < 2 || (Singlet<LevelBuilder>.Instance.totalModules > 0 
		                            && numActiveModules >= Singlet<LevelBuilder>.Instance.totalModules - 1)) {
			return;
		}
		base.NewModuleLoaded(levelModule);
	}

	public override void PopulateNewModule() {
		float trackLength = Singlet<LevelBuilder>.Instance.trackLength;
		for (int i = 0; i < moduleQueue.Count; i++) {
			LevelModule levelModule = moduleQueue[i];
			Transform parent = levelModule.transform;
			
			AdvanceItems();
			
			PlaceMilestone(levelModule);
			
			if(!populate || itemBank.Count == 0) continue;
			// Sections flagged as obstacles get no rare item.
			if(levelModule.obstacle) continue;

			Point point;
			PointSet pointSet;
			LevelSet levelSet = GetLevelSet(levelModule);
			for (int j = 0; j < rareItems.Count; j++) {	
				// An item needs trackLength at least minimumDistanceAppart past its last
				// placement. It also needs Random.Range(0, odds) to return 0, and since the
				// maximum is excluded, odds 50 gives 1 in 50. A positive maximumAppearances must
				// not yet be reached; zero or less means no cap.
				if(rareItems[j].lastLoadedDistance + rareItems[j].minimumDistanceAppart <= trackLength 
				   && Random.Range(0, rareItems[j].oddsOfAppearing) == 0
				   && !(rareItems[j].maximumAppearances > 0 && rareItems[j].appearances >= rareItems[j].maximumAppearances)) {
					if(!IsItemAllowedOnLevelSet(rareItems[j].item.GetComponent<WorldItem>(), levelSet))
						continue;

					Lane[] lanes;//get a list of lanes to search for possible placement
					if(rareItems[j].spawnOnPreferedLaneOnly) {
						lanes = new Lane[]{rareItems[j].preferedLane};
					}
					else {
						lanes = GetLanes(rareItems[j].preferedLane);
					}
					
					bool found = false;//stops searching once applicable lane is found
					foreach (Lane lane in lanes)
					{
						pointSet = levelModule.Points(lane);
						if(pointSet == null) continue;
						
						// Walks nextPoint from a random start, so points before that start are
						// never tried.
						for (point = pointSet.GetPoint(Random.Range(0, pointSet.Count)); point != null; point = point.nextPoint) {
							if(point.pointActive) {
								Transform t = point.transform;
								
								Add(parent, rareItems[j].item, t.position, t.rotation, true);
								rareItems[j].appearances++;
								rareItems[j].lastLoadedDistance = trackLength;	
								
								point.pointActive = false;
								found = true;
								break;
							}
						}
						if(found) break;
					}
				}
			}//for j
		}//for i
		// Every queued section is treated as handled.
		moduleQueue.Clear();
	}
	
	protected override void FirstModuleUnloaded() {
		RemoveByParent(Singlet<LevelBuilder>.Instance.GetLastInactiveModule());
	}
}

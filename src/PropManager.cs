using UnityEngine;

public class PropManager : WorldItemManager {
	
	public int maxItemsPerLane = 1;
	public int maxItemsOnModule = 1;
	
	public int everyNthModuleMin = 1;
	public int everyNthModuleMax = 1;
	private int everyNthModule = 1;
	private int moduleSinceLastItem = 1;


	public override void Awake() {
		base.Awake();
		
		for(int i =0; i<itemBank.Count; i++)
			CreateObjectPool(itemBank[i], Singlet<LevelBuilder>.Instance.modulesOnScreen, true);
		// Zero spacing would stall the module counter, so the minimum is forced up to 1.
		if (everyNthModuleMin == 0)
			everyNthModuleMin = 1;
		if (everyNthModuleMax < everyNthModuleMin)
			everyNthModuleMax = everyNthModuleMin;

		everyNthModule = Random.Range(everyNthModuleMin, everyNthModuleMax+1);
	}
	
	/// <summary>
	/// overrided so we can pass in parents if needed
	/// </summary>
	/// <param name="parentModule">Parent module.</param>
	/// <param name="item">Item.</param>
	/// <param name="position">Position.</param>
	/// <param name="rotation">Rotation.</param>
	public override Transform Add(Transform parentModule, Transform item, Vector3 position, Quaternion rotation, bool createInstance=true) {
		//find the module from our queue since this doesn't come with our incoming position paramater
		if ( parentModule == null ) {
			// With no parent given, the newest queued module is used; this needs a non-empty
			// queue.
			parentModule = moduleQueue[moduleQueue.Count-1].transform;
		}
		
		return base.Add(parentModule, item, position, rotation, createInstance);
	}//Add

	// Use this for initialization
	void Start () {
		delayLoading = 0.166f;	
	}

	public override void PopulateNewModule() {

		for (int i=0; i<moduleQueue.Count; i++) {
			LevelModule currentModule = moduleQueue[i];
			Transform trans = currentModule.transform;

			PlaceMilestone(currentModule);
			
			var itemBankCount = itemBank.Count;
			//make sure we're populating this manager
			if (!populate || itemBankCount == 0 )
			    continue;
			
			// Counts modules until everyNthModule is reached; e.g. 3 places on every third module.
			// Skipped modules still leave the rest of the queue to be checked.
			if ( moduleSinceLastItem < everyNthModule ) {
				moduleSinceLastItem++;
				continue;
			}
			
			// The loaded count minus the modules still queued after this one gives this module's
			// own number.
			if ( ShouldSkipModule(Singlet<LevelBuilder>.Instance.modulesLoaded - (moduleQueue.Count-i)) ) {
				continue;
			}
			
			//maybe this level won't have this item type
			if (maxItemsOnModule == 0 || maxItemsPerLane == 0 || itemBankCount == 0)
				break;

			// A lane can never hold more than the whole module allows.
			maxItemsPerLane = Mathf.Min(maxItemsPerLane, maxItemsOnModule);

			LevelSet levelSet = GetLevelSet(currentModule);
			bool isObsacleModule = currentModule.obstacle;

			int itemsAdded = 0;
			int itemsAddedOnLane = 0;
			
			int pointCount = 0;
			int pointIndex = 0;
			Point pt;

			Lane[] allLanes;
			if (leftLaneFirst) {
				allLanes = GetLanes(Lane.Left);
			}else{
				allLanes = GetLanes();
			}
			foreach(Lane theLane in allLanes) {
				if (itemsAdded >= maxItemsOnModule)
					break;
			
				PointSet ps = currentModule.Points(theLane, PathType.Generic);
				if (ps == null)
					continue;
				pointCount = ps.Count;

			    itemsAddedOnLane = 0;
                pointIndex = 0;
                // Each pick starts at or after the last index, so points move forward; the last
                // point is never a start.
                while (itemsAddedOnLane < maxItemsPerLane && pointIndex < pointCount -1) {
                    pointIndex = Random.Range(pointIndex, pointCount);
					
                    pt = ps.GetPoint(pointIndex);
					if (pt != null && pt.pointActive) {
						int rnd = Random.Range(0, itemBankCount);

						PropItem propItem = itemBank[rnd].GetComponent<PropItem>();
						if ( (isObsacleModule && propItem.roadModulesOnly) || !IsItemAllowedOnLevelSet(propItem, levelSet) ) {
							// Cycles once through the bank for a prop allowed on this module and
							// level set.
							for(int k=0; k<itemBankCount; k++) {
								if (rnd >= (itemBankCount-1)) rnd = 0;
								else rnd++;

								propItem = itemBank[rnd].GetComponent<PropItem>();
								if ( (!isObsacleModule || !propItem.roadModulesOnly) && IsItemAllowedOnLevelSet(propItem, levelSet) ) {
									break;
								}
							}

							// If the final candidate is road-only, the lane is dropped; a
							// level-set miss still gets placed.
							if (propItem.roadModulesOnly) {
								break;
							}
						}

						Transform instItem = Add(trans, rnd, pt.transform.position + itemOffset, pt.transform.rotation);

						itemsAddedOnLane++;
						itemsAdded++;
						// A placement restarts the count and rolls a new gap for the next module.
						moduleSinceLastItem = 1;
						everyNthModule = Random.Range(everyNthModuleMin, everyNthModuleMax+1);

						instItem.GetComponent<WorldItem>().Init(theLane, rnd);
					}
				}//while
			}
		}

		moduleQueue.Clear();
	}//PopulateNewModule()

}

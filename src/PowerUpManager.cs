/*
 * Spawns power-ups onto the queue of newly loaded level modules, placing each module's milestone
 * through the base class first. For each module it scans every lane's generic points for a run of
 * free points. It spawns a random pooled item at the centre of the first run it finds and marks
 * that point and its neighbours as occupied. lastItemDistance stores the play distance of the last
 * spawn and holds back further spawns until minDistanceApart more has been covered. The queue is
 * cleared at the end of each pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpManager : WorldItemManager {

	/// <summary>
	/// Number of free points required on each side of a power-up; the search checks 2 *
	/// obstacleBuffer + 1 points.
	/// </summary>
	public int obstacleBuffer = 2;

	public int minDistanceApart = 100;
	public int lastItemDistance;
	public Transform lastItemAdded;

	public bool skipObstacleModules = true;

	/// <summary>
	/// Pools two of each bank item, plus one of each milestone item not flagged isInstance.
	/// </summary>
	public override void Awake () {
		base.Awake();
		
		for(int i =0; i<itemBank.Count; i++)
			CreateObjectPool(itemBank[i], 2, true);			

		for(int i =0; i<milestones.Length; i++) {
			if (!milestones[i].isInstance) {
				CreateObjectPool(milestones[i].item, 1, true);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		delayLoading = 0.066f;
	}

	Lane[] lanes;
	Lane currentLane;
	public override void PopulateNewModule() {

		for (int i=0; i<moduleQueue.Count; i++) {
			LevelModule currentModule = moduleQueue[i];
			Transform trans = currentModule.transform;

			PlaceMilestone(currentModule);

			//make sure we're populating this manager
			if (!populate ||
			    itemBank.Count == 0 )
			    continue;
			
			// Example: last item at 400, distance 450, minDistanceApart 100 gives 400 > 350, so
			// the pass stops. Because a spawn sets lastItemDistance to the current distance, a
			// positive minDistanceApart stops the rest of the queue here once an item is placed,
			// including their milestones.
			if ( lastItemDistance > Singlet<GameState>.Instance.playStats.distance - minDistanceApart )
				break;
			
			
			// In finite levels, nothing spawns once loading has reached the last two modules.
			if ( !Singlet<LevelBuilder>.Instance.IsEndless ) {
				if ( Singlet<LevelBuilder>.Instance.totalModules-2 <= Singlet<LevelBuilder>.Instance.modulesLoaded )
					break;
			}
			
			int rnd = Random.Range(0, itemBank.Count);
			if (skipObstacleModules && currentModule.obstacle)
				continue;
			
			//search for a valid slot to spawn the object
			Point pt;

			bool foundPoint = false;
			//get all the points
			PointSet ps;

			// Example: obstacleBuffer 2 gives 5, so points j to j+4 must all be active, and each
			// must have a next point.
			int pathCheckBuffer = (obstacleBuffer*2)+1;
			int pathIndex = 0;

			lanes = GetLanes();
			foreach (Lane theLane in lanes) {
				ps = currentModule.Points(theLane, PathType.Generic);

				if (ps == null)
					continue;

				for (int j=0; j<ps.Count; ++j ) {
					pt = ps.GetPoint(j);
					if (pt == null)
						continue;

					pathIndex = 0;
					while (pathIndex < pathCheckBuffer) {
						//if this is point gets blocked off, go to the next lane
						if (!pt.pointActive)
							break;
						if (pt.nextPoint != null)
							pt = pt.nextPoint;
						else
							break;
						pathIndex++;
					}//while

					//valid item add spot found
					if (pathIndex == pathCheckBuffer) {
						// The item goes at the centre of the free run: with obstacleBuffer 2, that
						// is index j+2.
						pt = ps.GetPoint(j+obstacleBuffer);
						lastItemAdded = Add(trans, 
										    rnd, 
										    pt.transform.position + itemOffset, 
										    trans.forward);
						lastItemDistance = (int) Singlet<GameState>.Instance.playStats.distance;

						// Blocking the spot and both its neighbours makes later free-run searches
						// here, and in AddMilestone, skip this area.
						pt.pointActive = false;
						pt.currentItem = lastItemAdded;
						
						if ( pt.previousPoint != null )
							pt.previousPoint.pointActive = false;
						if ( pt.nextPoint != null )
							pt.nextPoint.pointActive = false;
						
						foundPoint = true;
						break;
					}
					else {
						//skip foward to the beginning of the next item spot
						j += (pathIndex+1);
					}
				}//for..ps.count

				if (foundPoint)
					break;
			}//foreach Lane
		}//for..

		moduleQueue.Clear();
	}//PopulateNewModule()
    
	/// <summary>
	/// Takes a pooled instance and turns it to face along rotation, which is a direction. It then
	/// activates the instance, appends it and its parent to loadedItems and itemParents together,
	/// and counts it.
	/// </summary>
	Transform Add( Transform parentModule, int index, Vector3 position, Vector3 rotation ) {
		Transform instItem = instancer.CreateInstance(itemBank[index], position, Quaternion.identity);
		instItem.LookAt(position + rotation);
		instItem.gameObject.SetActive(true);
		instItem.GetComponent<WorldItem>().parentModule = parentModule;

		//add it to the list of loaded items, the parent and then increment the count		
		loadedItems.Add(instItem);
		itemParents.Add(parentModule);
		itemsGenerated++;
		return instItem;
	}//Add()

	/// <summary>
	/// Unless forced, it first walks forward along nextPoint from the requested point to find an
	/// active one. If that fails, it walks backward along previousPoint from the requested spot,
	/// and returns without placing anything if neither walk finds one. Forced placement uses the
	/// exact point and first removes an obstacle occupying it.
	/// </summary>
	public override void AddMilestone(LevelModule module, Lane theLane, int thePointIndex, Transform item, bool forcePlacement=false, bool createInstance=true) {
		PointSet ps = module.Points(theLane, PathType.Generic);
		Transform itemSpot = ps.GetPointTransform(thePointIndex);
		Point itemPt = ps.GetPoint(thePointIndex);

		if (!forcePlacement) {
			while (itemPt != null) {
				if (itemPt.pointActive)
					break;
			
				itemPt = itemPt.nextPoint;
			}

			// The forward walk ran off the end, so the backward walk restarts from the requested
			// spot.
			if (itemPt == null) {
				itemPt = itemSpot.GetComponent<Point>();
			}

			while (itemPt != null) {
				if (itemPt.pointActive)
					break;
				
				itemPt = itemPt.previousPoint;
			}

			if (itemPt == null) {
				return;
			}
		}
		else {
			//remove obstacles if forcing item
			if (!itemPt.pointActive && itemPt.currentItem != null) {
				ItemType itemType = itemPt.currentItem.GetComponent<WorldItem>().itemType;
				if (itemType == ItemType.Obstacle) {
					GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>().Remove(itemPt.currentItem);
				}
			}
		}

		Transform parentModule = module.transform;
		// The item is positioned at the free point found, which may differ from the requested
		// spot.
		lastItemAdded = Add(parentModule, 
		                    item, 
		                    itemPt.transform.position + itemOffset, 
		                    parentModule.rotation, 
						    createInstance);
		// Init receives the requested index, which may differ from the point actually used.
		lastItemAdded.GetComponent<WorldItem>().Init(theLane, thePointIndex);
		lastItemDistance = (int) Singlet<GameState>.Instance.playStats.distance;
		
		// Unlike the random spawn, the neighbours also get currentItem, so all three blocked
		// points report this milestone.
		itemPt.currentItem = lastItemAdded;
		itemPt.pointActive = false;

		if ( itemPt.previousPoint != null ) {
			itemPt.previousPoint.pointActive = false;
			itemPt.previousPoint.currentItem = lastItemAdded;
		}
		if ( itemPt.nextPoint != null ) {			
			itemPt.nextPoint.pointActive = false;
			itemPt.nextPoint.currentItem = lastItemAdded;
		}
		
	}//AddMilestone()

}

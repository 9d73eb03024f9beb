	/*
	 * Spawns obstacles onto level modules as they stream in, using per-lane point chains. Awake
	 * builds per-lane bookkeeping and object pools. PopulateNewModule then works through
	 * moduleQueue in order. For each module it first carries over any obstacle that overran the
	 * previous module's end (a "leak") onto the first points, then places a milestone, then picks
	 * random active points per lane and calls AddObstacle. AddObstacle reserves a rectangle of
	 * points (length plus start and end buffers, width across lanes) through
	 * GetPointsToDeactivate, marks those points occupied and records them on the Obstacle.
	 * Remove(int) gives them back. Tall obstacles mark lanes as blocked, which limits how many
	 * tall obstacles one module can receive.
	 */
	using UnityEngine;
	using System;
	using Eons;
	using System.Collections.Generic;
	
	public class ObstacleManager : WorldItemManager {
		public System.Action<Obstacle> OnObstacleRemove;
		public System.Action<Obstacle> OnObstacleAdd;
	
		public int maxPerModule = 1;
		public int maxPerLane = 1;
		public int maxLanesBlocked = 2;
		public int startPointBuffer = 1;
		public int endPointBuffer = 1;
		public Transform lastLoadedObstacle;
		public LayerMask obstacleLayer = (LayerMask)2048;
		public bool allowSubPieces;
		
		PointSet pointSet;
		int pointCount;
		Point[] points;
	
		/// <summary>
		/// leakPoints holds how many points of the next module the overrunning obstacle on each
		/// lane still needs. leakObstacles holds that obstacle.
		/// </summary>
		Dictionary<Lane, int> leakPoints = new Dictionary<Lane, int>();
		Dictionary<Lane, Transform> leakObstacles = new Dictionary<Lane, Transform>();
		
		/// <summary>
		/// These per-module counters are reset at the start of each module in PopulateNewModule.
		/// </summary>
		Dictionary<Lane, int> obstaclesOnLane = new Dictionary<Lane, int>();
		Dictionary<Lane, int> pointIndexes = new Dictionary<Lane, int>();
		Dictionary<Lane, bool> blockedLanes = new Dictionary<Lane, bool>();
		/// <summary>
		/// Sum of the heights of tall obstacles counted this module. At 3 or more, AddObstacle
		/// rejects further tall obstacles.
		/// </summary>
		float blockedLaneValue = 0;
		
		Lane[] lanes;
		int obstaclesOnModule = 0;
		LevelModule lastLoadedLevelModule;
		
		public PickupItemManager pickupItemManager;

		/// <summary>
		/// Highest integer value in the Lane enum. BlockLane stops at this value.
		/// </summary>
		int maxLaneValue;

		bool started = false;
		
		public int lanesBlocked {
			get {
				// Counts only the lanes whose entry is true.
				int count = 0;
				foreach(KeyValuePair<Lane, bool> kvp in blockedLanes) {
					if(kvp.Value) {
						count++;
					}
				}
				return count;
			}
		}
		
		public override void Awake() {
			base.Awake();
			
			// The leak and point-index tables get a key for every Lane value. obstaclesOnLane and
			// blockedLanes only get keys for the lanes returned by GetLanes.
			foreach(Lane lane in Enum.GetValues(typeof(Lane))) {
				// Create Lists for all lanes
				leakPoints.Add(lane, 0);
				leakObstacles.Add(lane, null);
				pointIndexes.Add(lane, 0);
			}
			
			//Create Object Pools
			int maxOnScreen = LevelBuilder.Instance.modulesOnScreen * (maxPerLane < 1 ? 1 : maxPerLane) * (maxPerModule < 1 ? 1 : maxPerModule);
			// The pool size is modulesOnScreen times maxPerLane times maxPerModule, with values
			// below 1 counted as 1. Example: 5 modules, 1 per lane and 2 per module give 10 copies
			// of each bank item.
			for(int i = 0; i < itemBank.Count; i++) {
				CreateObjectPool(itemBank[i], maxOnScreen, true, true);
			}
			for(int i = 0; i < milestones.Length; i++) {
				// Milestones not flagged isInstance get a single pooled copy.
				if(!milestones[i].isInstance) {
					CreateObjectPool(milestones[i].item, 1, true, true);
				}
			}
			
			lanes = GetLanes(Lane.Left);
			
			foreach(Lane lane in lanes) {
				obstaclesOnLane.Add(lane, 0);
				blockedLanes.Add(lane, false);
			}
			
			// Setup Pickup Item Manager
			if(pickupItemManager == null) {
				GameObject go = GameObject.FindGameObjectWithTag("PickupItemManager");
				if(go != null) {
					pickupItemManager = go.GetComponent<PickupItemManager>();
				}
			}
			
			maxLaneValue = Mathf.Max((int[])Enum.GetValues(typeof(Lane)));
			
			// NotificationCenter calls OnRespawn by name when that notification is posted.
			NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
		}
		
		void Start() {
			delayLoading = 0.033f;
		}

		public override Transform[] CreateObjectPool(Transform obj, int count, bool skipIfPooled, bool delayDeactivate) {
			Transform[] objs = base.CreateObjectPool(obj, count, skipIfPooled, delayDeactivate);
			if(objs != null) {
				// Sounds on freshly pooled copies are stopped as soon as the copies are created.
				for(int i = 0; i < objs.Length; i++) {
					Obstacle obs = objs[i].GetComponent<Obstacle>();
					if(obs != null) {
						obs.DisableSounds();
					}
				}
			}
			return objs;
		}
		
		public override void NewModuleLoaded(LevelModule levelModule) {
			// The first module-loaded notification only sets the flag, so that module is not
			// handed to the base class.
			if(!started) {
				started = true;
				return;
			}
			
			base.NewModuleLoaded(levelModule);
		}
	
		public override void PopulateNewModule() {
			Point p;
			// Modules are handled in queue order, and the queue is cleared once all of them are
			// done.
			for(int moduleIndex = 0; moduleIndex < moduleQueue.Count; moduleIndex++) {
				lastLoadedLevelModule = moduleQueue[moduleIndex];
	
				// Counters are reset before AdvanceItems and the leak handling. The AdvanceItem
				// calls in those steps can already mark lanes as blocked for this module.
				obstaclesOnModule = 0;
				blockedLaneValue = 0;
				foreach(Lane lane in lanes) {
					obstaclesOnLane[lane] = 0;
					blockedLanes[lane] = false;
				}
				
				AdvanceItems();
				
				if(leftLaneFirst) {
					lanes = GetLanes(Lane.Left);
				} else {
					lanes = GetLanes();
				}
				
				// Remove leaked obstacle if applying module offsets
				if(lastLoadedLevelModule.appliedOffset != Vector3.zero){
					// In a module with an applied offset, a carried-over obstacle is removed
					// instead of being extended, and every lane's leak is zeroed.
					for(int laneIndex = 0; laneIndex < lanes.Length; laneIndex++) {
						if(leakObstacles[lanes[laneIndex]] != null){
							if(Debug.isDebugBuild) Debug.Log("Removing leaked obstacle " + leakObstacles[lanes[laneIndex]].name + " because of module offset.");
							Remove(leakObstacles[lanes[laneIndex]]);
						}
						leakObstacles[lanes[laneIndex]] = null;
						leakPoints[lanes[laneIndex]] = 0;
					}
				}
				
				for(int laneIndex = 0; laneIndex < lanes.Length; laneIndex++) {
					pointIndexes[lanes[laneIndex]] = 0;
					
					// Start obstacle placement after first 4 points if applying module offsets 
					if(lastLoadedLevelModule.appliedOffset != Vector3.zero) {
						// In offset modules, placement starts at point 4 instead of point 0.
						pointIndexes[lanes[laneIndex]] = 4;
					}
	
					// A leak is honoured only if the first offsetCount points of the new lane are
					// all present and active. Otherwise the leaked obstacle is removed. Example: a
					// leak of 2 on a 10-point lane claims points 0 and 1, leakPoints drops to 0,
					// and placement then starts at point 3.
					if(leakPoints[lanes[laneIndex]] > 0) {
						if(Debug.isDebugBuild) Debug.Log("**** Attending to Leaked Points on: " + lastLoadedLevelModule.name + " lane: " + lanes[laneIndex] + " for obstacle: " + leakObstacles[lanes[laneIndex]].name + " ****");
						pointSet = lastLoadedLevelModule.Points(lanes[laneIndex]);
						if(pointSet != null) {
							points = pointSet.GetPoints();
							pointCount = pointSet.Count;
							p = points[0];
							// The leak is clamped to the lane length. Whatever is not claimed
							// stays in leakPoints, so the same obstacle carries on into the
							// following module.
							int offsetCount = Mathf.Min(leakPoints[lanes[laneIndex]], pointCount);
							bool removeLeakedObstacle = false;
							int pCounter = 0;
							for(pCounter = 0; pCounter != offsetCount; pCounter++) {
								if(p == null || !p.pointActive) {
									removeLeakedObstacle = true;
									break;
								}
								p = p.nextPoint;
							}
							if(removeLeakedObstacle) { 
								if(Debug.isDebugBuild) Debug.Log("REMOVING OBSTACLE - CHECK FAILED: " + leakObstacles[lanes[laneIndex]].name);
								Remove(leakObstacles[lanes[laneIndex]]);
								leakObstacles[lanes[laneIndex]] = null;
								leakPoints[lanes[laneIndex]] = 0;
							} else  {	
								p = points[0];
								Obstacle obs = leakObstacles[lanes[laneIndex]].GetComponent<Obstacle>();
								for(pCounter = 0; pCounter != offsetCount; pCounter++) {
									if(p != null) {
										p.pointActive = false;
										p.currentItem = leakObstacles[lanes[laneIndex]];
										obs.AddOccupiedPoint(p);
										
										p = p.nextPoint;
									} else {
										break;
									}
								}
								
								leakPoints[lanes[laneIndex]] -= pCounter;
								// The +1 leaves one free point after the claimed ones.
								pointIndexes[lanes[laneIndex]] = pCounter + 1;
								
								if(leakObstacles[lanes[laneIndex]] != null) {
									// Advancing the leaked obstacle also re-blocks its lanes if it
									// is tall.
									AdvanceItem(leakObstacles[lanes[laneIndex]].GetComponent<WorldItem>());
								}
							}
						}
					}
				}
				
				// The milestone is placed after the leaks are claimed, so AddMilestone can evict a
				// leaked obstacle that is in its way.
				PlaceMilestone(lastLoadedLevelModule);
				
				// Check if points were dumped due to module pieces offset
				for(int laneIndex = 0; laneIndex < lanes.Length; laneIndex++) {
					// An obstacle whose leak is fully consumed is forgotten, so a later removal in
					// this loop cannot affect it.
					if(leakPoints[lanes[laneIndex]] <= 0) {
						leakObstacles[lanes[laneIndex]] = null;
					}
				}
				
				
				if(!populate || itemBank.Count == 0) {
					continue;
				}
				
				// The module number is modulesLoaded minus the queue entries from this one onward.
				// Example: 12 loaded, 3 queued and index 0 give 9.
				if(ShouldSkipModule(LevelBuilder.Instance.modulesLoaded - (moduleQueue.Count - moduleIndex))) {
					continue;
				}
				
				for(int laneIndex = 0; laneIndex < lanes.Length; laneIndex++) {
					// The per-module cap applies, and modules with an applied offset are also
					// capped at 2 obstacles.
					if(obstaclesOnModule >= maxPerModule || (lastLoadedLevelModule.appliedOffset != Vector3.zero && obstaclesOnModule >= 2)) {
						break;
					}
					
					pointSet = lastLoadedLevelModule.Points(lanes[laneIndex]);
					if(pointSet != null) {
						points = pointSet.GetPoints();
						pointCount = pointSet.Count;
						// Lowering pointCount keeps the last point clear when the next module is
						// flagged as having an obstacle.
						if(IsNextModuleObstacle(moduleIndex)) {
							// Stay away from the end of the module if the next module has an obstacle on any lane
							pointCount--;
						}
			
						// Place obstacles on lane
						while(obstaclesOnLane[lanes[laneIndex]] < maxPerLane && pointIndexes[lanes[laneIndex]] < pointCount - 1) {
							// The integer Random.Range excludes pointCount, so the new index lies
							// between the current index and pointCount-1. The index only moves
							// forward, so each pass advances along the lane.
							pointIndexes[lanes[laneIndex]] = UnityEngine.Random.Range(pointIndexes[lanes[laneIndex]], pointCount);
							if(pointIndexes[lanes[laneIndex]] >= pointCount) {
								break;
							}
							
							p = pointSet.GetPoint(pointIndexes[lanes[laneIndex]]);
							// Walks forward to the next active point, keeping the stored index in
							// step. If the chain ends on an inactive point, the pass is retried
							// from the further index.
							while(!p.pointActive && p.nextTransform != null) {
								p = p.nextPoint;
								pointIndexes[lanes[laneIndex]]++;
							}
							if(!p.pointActive) {
								continue;
							}
							
							Transform go = GetObstacleFromBank(p);
							if(go == null) {
								continue;
							}
							
							// AddObstacle returns the index just past the reserved span on
							// success, or the unchanged index on failure.
							pointIndexes[lanes[laneIndex]] = AddObstacle(lastLoadedLevelModule, lanes[laneIndex], pointIndexes[lanes[laneIndex]], go);
						}
						points = null;
					}
				}
			}
			
			moduleQueue.Clear();
		}
	
		public override void AddMilestone(LevelModule module, Lane lane, int pointIndex, Transform theItem, bool forcePlacement = false, bool createInstance = true) {
			// Clear out leaked points
			pointSet = module.Points(lane);
			pointCount = pointSet.Count;
			// minPoint is the first point the milestone's start buffer would use. Example:
			// startPointBuffer 1 and pointIndex 2 give 1, and if leakPoints is 3 the leaked
			// obstacle is removed.
			int minPoint = pointIndex - startPointBuffer;
			if(minPoint >= 0 && minPoint < leakPoints[lane]){
				if(Debug.isDebugBuild) Debug.Log("Leaked Obstacle " + leakObstacles[lane].name + " Removed to make room for milestone " + theItem.name);
				Remove(leakObstacles[lane]);
				leakPoints[lane] = 0;
				leakObstacles[lane] = null;
			}
			
			
			if(Debug.isDebugBuild) Debug.Log("Adding milestone at: " + module.name + " " + lane + " point: " + pointIndex + " item: " + theItem.name);
			AddObstacle(module, lane, pointIndex,theItem,forcePlacement, createInstance);
		}
	
		int AddObstacle(LevelModule parentModule, Lane lane, int pointIndex, Transform obstacleTransform, bool forcePlacement = false, bool createInstance = true) {
			// Return an index of where the next segment should start placing obstacles
			Obstacle obstacle = obstacleTransform.GetComponent<Obstacle>();
			if(obstacle == null) {
				if(Debug.isDebugBuild) Debug.LogError("No Obstacle Component found on " + obstacleTransform.name);
				return pointIndex;
			}
			
			// Unless placement is forced, a tall obstacle is refused once the summed height
			// reaches 3 or maxLanesBlocked lanes are already blocked.
			if(!forcePlacement && obstacle.dimensions.y >= 2) {
				if(blockedLaneValue >= 3 || lanesBlocked >= maxLanesBlocked) {
					if(Debug.isDebugBuild) Debug.Log("Two lanes already blocked by large obstacles. Skiping: " + obstacleTransform.name);
					return pointIndex;
				}
			}
	
			// Sizes are rounded up to whole points. Dimensions (1.2, 2, 2.5) give 2 points across
			// and 3 along the lane.
			int obstacleSizeZ = Mathf.CeilToInt(obstacle.dimensions.z);
			int obstacleSizeX = Mathf.CeilToInt(obstacle.dimensions.x);
			
			Transform worldItemParent = parentModule.transform;
			
			// pointCount and pointSet are the fields the caller set for this lane. Example: index
			// 8, length 3, end buffer 1 on a 10-point lane gives 12 > 10. If the next module is
			// the same, 2 points leak and the length here drops to 1. Otherwise nothing is placed.
			if(!forcePlacement && pointIndex + obstacleSizeZ + endPointBuffer > pointCount) {
				if(IsNextModuleSame(worldItemParent)) {
					leakPoints[lane] = (pointIndex + obstacleSizeZ) + endPointBuffer - pointCount;
				} else {
					leakPoints[lane] = 0;
					return pointIndex;
				}
				
				obstacleSizeZ -= leakPoints[lane];
			} else {
				leakPoints[lane] = 0;
			}
		
			//Make sure item is not being placed on Current or previous Module
			bool canPlace = true;
			Point checkPoint = pointSet.GetPoint(pointIndex);
			// The checked span gains both buffers and starts up to startPointBuffer points
			// earlier, or fewer points earlier at the start of the chain. Example: length 1 with
			// buffers of 1 checks 3 points starting at index 7.
			obstacleSizeZ += startPointBuffer + endPointBuffer;
			for(int i = 0; i < startPointBuffer; i++) {
				if(checkPoint.previousPoint == null) {
					break;
				}
				checkPoint = checkPoint.previousPoint;
			}
			
			// A null result means some point in the rectangle is missing or already occupied.
			Point[] pointsToDeactivate = GetPointsToDeactivate(checkPoint, obstacleSizeX, obstacleSizeZ);
			
			// Check if can place and if allow flip X
			if(pointsToDeactivate == null || pointsToDeactivate.Length == 0) {
				// Obstacles that allow flipping retry with the rectangle extending through left
				// neighbours instead of right ones.
				if(obstacle.allowFlipX) {
					pointsToDeactivate = GetPointsToDeactivate(checkPoint, obstacleSizeX, obstacleSizeZ, true);
					if(pointsToDeactivate == null || pointsToDeactivate.Length == 0) {
						canPlace = false;
					} else {
						canPlace = true;
					}
				} else {
					canPlace = false;
				}
			} else {
				canPlace = true;
			}
			
			// Forced placement goes ahead even when no points could be reserved, in which case
			// pointsToDeactivate is null.
			if(canPlace || forcePlacement) {
				lastLoadedObstacle = Add(parentModule, obstacle.transform, lane, pointIndex, createInstance);
				Obstacle obs = lastLoadedObstacle.GetComponent<Obstacle>();
				if(pointsToDeactivate != null) {
					for(int i = 0; i < pointsToDeactivate.Length; i++) {
						if(pointsToDeactivate[i] != null) {
							pointsToDeactivate[i].pointActive = false;
							pointsToDeactivate[i].currentItem = lastLoadedObstacle;
							
							obs.AddOccupiedPoint(pointsToDeactivate[i]);
						}
					}
				}
				
				// The obstacle is remembered only if it overruns, so the next module can claim its
				// remaining points.
				if(leakPoints[lane] > 0){
					leakObstacles[lane] = lastLoadedObstacle;
				}
				
				if(obstacle.dimensions.y >= 2) {
					if(!blockedLanes.ContainsKey(obstacle.lane)){
						blockedLaneValue += obstacle.dimensions.y;
					}
					
					// Marks obstacleSizeX lanes as blocked, starting at this lane.
					BlockLane(lane, obstacleSizeX);
				}
				
				obstaclesOnLane[lane]++;
				obstaclesOnModule++;
			} else {
				// A failed placement also drops any leak recorded for this lane.
				leakPoints[lane] = 0;
				leakObstacles[lane] = null;
			}
			
			pointsToDeactivate = null;
			
			if(canPlace) {
				// The returned index skips the whole span including buffers. Example: index 3,
				// length 2 and buffers of 1 return 7.
				return pointIndex + obstacleSizeZ;
			}
			return pointIndex;
		}
	
		Point[] GetPointsToDeactivate(Point startPoint, int obstacleSizeX, int obstacleSizeZ, bool reverseX = false) {
			Point pt = startPoint;
			Point nextPoint;
			
			// Stored column by column: entry i*obstacleSizeZ+j is the j-th point along the lane in
			// the i-th neighbouring lane. With 2 lanes and 3 points, the second lane fills slots 3
			// to 5.
			Point[] pointsToDeactivate = new Point[(obstacleSizeZ * obstacleSizeX)];
			
			for(int i = 0; i < obstacleSizeX; i++) {
				if(pt == null) {
					return null;
				}
				
				nextPoint = pt;
				
				for(int j = 0; j < obstacleSizeZ; j++) {
					if(nextPoint == null || !nextPoint.pointActive) {
						// Any missing or inactive point rejects the whole rectangle, and nothing
						// is marked in that case.
						return null;
					}
					
					pointsToDeactivate[i * obstacleSizeZ + j] = nextPoint;
					nextPoint = nextPoint.nextPoint;
				}
				
				if(reverseX) {
					pt = pt.leftPoint; // will return null when reaching end of spline
				} else {
					pt = pt.rightPoint; // will return null when reaching end of spline
				}
			}
			
			return pointsToDeactivate;
		}
	
		public Transform Add(LevelModule parentModule, Transform item, Lane lane, Transform point, bool createInstance = true) {
			// Converts the point transform to its index in the lane and delegates to the index
			// overload.
			return Add(parentModule, item, lane, parentModule.Points(lane).GetIndexOf(point), createInstance);
		}
		
		public Transform Add(LevelModule parentModule, Transform item, Lane theLane, int thePointIndex, bool createInstance = true) {
			PointSet pSet = parentModule.Points(theLane);
			Transform point = pSet.GetPointTransform(thePointIndex);
			Point pt = pSet.GetPoint(thePointIndex);
			
			Transform worldItem = Add(parentModule.transform, item, point.position, parentModule.transform.rotation, createInstance);
			// The anchor point is marked occupied by the new item before Init passes the lane and
			// index to the item.
			pt.pointActive = false;
			pt.currentItem = worldItem;
			WorldItem itm = worldItem.GetComponent<WorldItem>();
			itm.Init(theLane, thePointIndex);
			
			return worldItem;
		}

		/// <summary>
		/// Places the item on a free point of the lane: a random point, or the next free one after
		/// it. Returns null when the lane has no free point.
		/// </summary>
		public Transform Add(LevelModule parentModule, Transform item, Lane theLane) {
			PointSet pSet = parentModule.Points(theLane);
			int count = pSet != null ? pSet.Count : 0;
			// Scans every point once, wrapping from a random start. Example: count 5 and start 3
			// check 3, 4, 0, 1, 2. With no point set, count is 0, the loop does not run, and null
			// is returned.
			int start = UnityEngine.Random.Range(0, count);
			for(int i = 0; i < count; i++) {
				if(pSet.GetPoint((start + i) % count).pointActive) {
					return Add(parentModule, item, theLane, (start + i) % count);
				}
			}
			return null;
		}

		Transform GetObstacleFromBank(Point pt) {
			int itemBankCount = itemBank.Count;
			if(itemBankCount == 0) {return null;}
			// Plan: randomly select a starting index, then increment in case obj was already spawned.
			int index = 0;
			int startIndex = 0;
			bool found = false;
			Transform transformToCheck = null;
	
			// A point whose mask is None accepts no item.
			if(pt.itemMask == ItemMask.None) {
				return null;
			}
	
			if(pt.itemMask == ItemMask.Include) {
				if(pt.itemList.Length == 0) {
					return null;
				}
	
				if(itemBankCount > 1) {
					// Only filter if the level set is defined in the items Level Component
					int attempts = Mathf.Min(itemBankCount, 10);
					LevelSet currentLevelSet = GetLevelSet(lastLoadedLevelModule);
	
					for(int i = 0; i < attempts; i++) {
						startIndex = UnityEngine.Random.Range(0, itemBankCount);
	
						if(IsItemAllowedOnLevelSet(itemBank[startIndex].GetComponent<Obstacle>(), currentLevelSet)) {
							break;
						}
					}
				}
	
				string itemName = itemBank[startIndex].name;
	
				// Scans forward from the start, wrapping around, for the first bank item whose
				// name is in the point's list. At most bank-size items are checked, and the result
				// is null if none match.
				while(!found && index < itemBankCount) {
					for(int i = 0; i < pt.itemList.Length; i++) {
						if(pt.itemList[i] == itemName) {
							transformToCheck = itemBank[startIndex];
							found = true;
							break;
						}
					}
					if(!found) {
						startIndex++;
						if(startIndex >= itemBankCount) {
							startIndex = 0;
						}
						itemName = itemBank[startIndex].name;
					}
					index++;
				}
			} else if(pt.itemMask == ItemMask.Exclude) {
				// From a random start, takes the first bank item whose name is not in the point's
				// exclusion list, wrapping around and checking at most bank-size items.
				startIndex = UnityEngine.Random.Range(0, itemBankCount);
	
				while(!found && index < itemBankCount) {
					transformToCheck = itemBank[startIndex];
					found = true;
					foreach(string excludedObj in pt.itemList) {
						if(transformToCheck.name == excludedObj) {
							found = false;
						}
					}
					if(!found) {
						// item on this index is excluded, try the next one
						startIndex++;
						if(startIndex >= itemBankCount) {
							startIndex = 0;
						}
					} else {
						break;
					}
					index++;
				}
			} else {
				transformToCheck = itemBank[UnityEngine.Random.Range(0, itemBankCount)];
			}
	
			if(!found) {
				return null;
			}
	
			return transformToCheck;
		}
		void MarkObstaclesForRemoval(int startIndex, int count) {
			int obstaclesEnd = startIndex + count - 1;
			// Each item is removed later, once it has left the camera's view, and not immediately.
			for(int i = startIndex; i <= obstaclesEnd; i++) {
				loadedItems[i].GetComponent<Obstacle>().Deactivate();
			}
		}
	
		// Advances the item when it goes off screen
		public override void AdvanceItem(WorldItem worldItem) {
			base.AdvanceItem(worldItem);
			// An obstacle advanced into the current module re-blocks its lanes, so the
			// tall-obstacle limits still count it.
			if(worldItem is Obstacle) {
				Obstacle obstacle = (Obstacle)worldItem;
				if(obstacle.dimensions.y >= 2) {
					if(!blockedLanes.ContainsKey(obstacle.lane)){
						blockedLaneValue += obstacle.dimensions.y;
					}
					
					BlockLane(obstacle.lane, Mathf.CeilToInt(obstacle.dimensions.x));
				}
			}
		}
		
		public void RemoveBroken() {
			// Iterating from the end means removing by index does not shift items not yet visited.
			for(int i = loadedItems.Count - 1; i >= 0; i--) {
				Obstacle obs = loadedItems[i].GetComponentInChildren<Obstacle>();
				BreakableObstacle br = obs.breakableObstacle;
				if(br != null && br.broken) {
					Remove(i);
				}
			}
		}
	
		// Remove from list of loaded objects, sets parentModule to null, and deactivates GO.
		public override void Remove(int index){
			// An index past the end is ignored.
			if(index >= loadedItems.Count) return;
			Obstacle obs = loadedItems[index].GetComponent<Obstacle>();
			obs.parentModule = null; // clear the parent module in case it hasnt been removed already
			// Releases every recorded point so later placement can reuse it.
			Point[] points = obs.GetOccupiedPoints();
			for(int i = 0; i < points.Length; i++) {
				points[i].pointActive = true;
				points[i].currentItem = null;
			}
			
			obs.ClearOccupiedPoints();
			obs.DisableSounds();
			
			// The removal callback runs after the base class has removed the item.
			base.Remove(index);
			
			if(OnObstacleRemove != null) {
				OnObstacleRemove(obs);
			}
		}
		
		public void Remove( Vector3 worldPos, float radius) {
			// Only colliders on obstacleLayer are hit. Each one removes its root transform, so one
			// obstacle with several colliders is asked to be removed more than once.
			Collider[] cols = Physics.OverlapSphere(worldPos, radius, obstacleLayer);
			for(int i = 0; i < cols.Length; i++) {
				Remove(cols[i].transform.root);
			}
		}
	
		public override void RemoveRange(int startIndex, int count) {
			// Remove last to first so removing changes the index of the item at the end of list.
			for(int i = startIndex + count - 1; i >= startIndex; i--) {
				Remove(i);
			}
		}
		public void RemoveAll() {
			for(int i = loadedItems.Count - 1; i >= 0; i--) {
				Remove(i);
			}
		}
	
		public void BlockLane(Lane lane, int numberOfLanes) {
			int tempLane = (int)lane;
			// Marks consecutive lane values starting at the given lane and stops past the highest
			// enum value. Example: lane 1, 2 lanes and a maximum of 2 mark lanes 1 and 2.
			// Assigning through the indexer adds keys that are missing.
			for(int i = tempLane; i < tempLane + numberOfLanes; i++) {
				if(i > maxLaneValue) {
					return;
				}
				blockedLanes[(Lane)i] = true;
			}
		}
		
		public void OnRespawn() {
			// In LookBack play, obstacles on the player's previous and current modules are
			// removed. In LookForward play, only broken obstacles are removed.
			if(GameState.Instance.gameplayType == GameplayType.LookBack) {
				RemoveConsecutiveByParent(LevelBuilder.Instance.GetActiveModule(playerMotor.currentModuleIndex - 1));
				RemoveConsecutiveByParent(LevelBuilder.Instance.GetActiveModule(playerMotor.currentModuleIndex));
			} else if(GameState.Instance.gameplayType == GameplayType.LookForward) {
				RemoveBroken();
			}
		}
	
		public bool IsNextModuleSame(int moduleQueueIndex = 0) {
			// Modules are compared by name with the next queue entry. For the last queued module,
			// LevelBuilder decides.
			if(moduleQueue.Count > moduleQueueIndex + 1) {
				if(moduleQueue[moduleQueueIndex].name == moduleQueue[moduleQueueIndex + 1].name) {
					return true;
				}
			} else {
				if(LevelBuilder.Instance.IsNextModuleSame()) {
					return true;
				}
			}
			return false;
		}
		public bool IsNextModuleSame(Transform currentModule) {
			// A module that is not in the queue counts as not the same.
			for(int i = 0; i < moduleQueue.Count; i++) {
				if(moduleQueue[i].transform == currentModule) {
					return IsNextModuleSame(i);
				}
			}
			return false;
		}
		public bool IsNextModuleSame(LevelModule currentModule) {
			for(int i = 0; i < moduleQueue.Count; i++) {
				if(moduleQueue[i] == currentModule) {
					return IsNextModuleSame(i);
				}
			}
			return false;
		}
		public bool IsNextModuleObstacle(int moduleQueueIndex = 0) {
			// Uses the next queued module's obstacle flag, or asks LevelBuilder when this is the
			// last queued module.
			if(moduleQueue.Count > moduleQueueIndex + 1) {
				return moduleQueue[moduleQueueIndex+1].obstacle;
			} else {
				return LevelBuilder.Instance.IsNextModuleObstacle();
			}
		}
	}

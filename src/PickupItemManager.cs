/*
 * Spawns and tracks pickup items: pools are built in Awake, then PopulateNewModule walks each
 * queued module's lane point chains, laying items in rows, switching lanes at blocked points and
 * placing items on obstacles. Every item goes through Add, which records it with its parent so
 * items can be removed by parent when a module unloads or an obstacle is removed. The static
 * streak fields are shared with PickupItem, which bumps them per pickup, while the CheckStreak
 * coroutine pays out and resets them once pickups stop.
 */
using UnityEngine;
using System.Collections;

public class PickupItemManager : WorldItemManager
{
    /// <summary>
    /// Static so PickupItem can update them without a manager reference; CheckStreak reads and
    /// resets them.
    /// </summary>
    public static int streakMinimum = 10;
    public static float streakTimer = 0.5f;
    public static int streak = 0;
    public static float lastPickupTime = 0f;
    public static float maxAudioPitch = 2.0f;
    public static float audioPitchIncrement = 0.025f;
    public static float audioPitch = 1f;

    public Lane currentLane;
    public int maxPerModule = 20;
    public int maxItemsInARow = 10;
    public int gapSize = 1;
    public bool scatterItems = false;
    public int scatterDensity = 10;
    public bool allowItemsOnObstacles = true;
    public Lane nextLane = Lane.Right;

	public System.Action OnPopulate = null;
	
    /// <summary>
    /// Working state shared by PopulateNewModule and SwitchLanes; itemsInRow and the current point
    /// persist between modules, so a row can carry over into the next module.
    /// </summary>
    private int itemsInRow;
    private PointSet pointSet;
    private int pointIndex;
    private int endAt;
    private Transform tr;
    private Point pt;
    private Transform obstacleTrans;
    private Obstacle obstacle;
    private LevelModule lastLoadedLevelModule;
    private Transform lastLoadedModule;
    private int laneSwitchTries;
    private int laneCount;
    private int itemsPerModule;
    private GameState gameState;

    public override void Awake()
    {
        base.Awake();

        gameState = Singlet<GameState>.Instance;

        // Create pools for items
        if (itemBank.Count > 0)
        {
            // Integer division across the bank: 5 modules on screen with maxPerModule 20 gives 5 ×
            // (19 + 1) / 2 = 50 per item for a bank of two.
            int poolSize = (Singlet<LevelBuilder>.Instance.modulesOnScreen * (Mathf.Min(maxPerModule, 19) + 1)) / itemBank.Count;

            for (int i = 0; i < itemBank.Count; i++)
            {
                CreateObjectPool(itemBank[i], poolSize);
            }
        }

        // Create pools for certain milestone items that are not instance items
        for (int i = 0; i < milestones.Length; i++)
        {
            if (!milestones[i].isInstance)
            {
                CreateObjectPool(milestones[i].item, 1, true);
            }
        }

        // Runs after the pools are sized, so pool size uses the unreduced maxPerModule.
        SetMaxPerModule();

        if (allowItemsOnObstacles)
        {
            // Lets items placed on an obstacle be removed along with it.
            GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>().OnObstacleRemove += RemoveFromObstacle;
        }

        if (Debug.isDebugBuild) Debug.Log("AWAKE IS PickupItemManager");

        StartCoroutine(CheckStreak());

        // Registers for the ResetStarStreak notification, handled by the method of that name
        // below.
        NotificationCenter.DefaultCenter.AddObserver(this, "ResetStarStreak");
    }
	
	private void Start() {
		delayLoading = 0.133f;	
	}

    private IEnumerator CheckStreak()
    {
        if (Debug.isDebugBuild) Debug.Log("PickupItemManager.CheckStreak Starts now");

        while (true)
        {
            // Checked every frame: once streakTimer seconds pass without a pickup the streak ends,
            // so a last pickup at 30.0 with the 0.5 default ends it at 30.5.
            if ((PickupItemManager.lastPickupTime + PickupItemManager.streakTimer) <= gameState.GetGameElapsedTime())
            {
                // Only streaks of at least streakMinimum pay out: a "+N" message mid-screen, N
                // added to the score and possibly a new highest streak.
                if (PickupItemManager.streak >= PickupItemManager.streakMinimum)
                {
                    GameMessage displayPoints = new GameMessage();

                    displayPoints.text = "+" + PickupItemManager.streak;
                    displayPoints.creationAt = GameMessageAnchor.Screen;
                    displayPoints.anchorPoint = GameMessageAnchor.Screen;
                    displayPoints.screenPosition = ScreenPosition.Middle;
                    displayPoints.creationAtPoint = Vector3.zero;
                    displayPoints.duration = 1f;

                    displayPoints.textColor = new Color(.38f, .95f, 1f);
                    displayPoints.textCharacterSize = .04f;
                    displayPoints.moveOffset = new Vector3(-.5f, 1, 0);

                    Singlet<GameMessageManager>.Instance.DisplayMessage(displayPoints);

                    gameState.AddScore(streak);

                    if (gameState.playStats.highestStreak < streak)
                    {
                        gameState.playStats.highestStreak = (ushort)streak;
                    }
                }

                // The reset repeats every frame while no pickups come in, which holds pitch at 1
                // between streaks.
                PickupItemManager.streak = 0;
                PickupItemManager.audioPitch = 1f;
            }

            yield return null;
        }
    }

    public override Transform[] Add(Transform parentModule, Transform item, Vector3 position, Quaternion rotation, int count = 1, bool createInstance = true)
    {
        Transform[] newObjects;

        // With createInstance the instancer makes count copies; otherwise the given item itself is
        // positioned and count is ignored.
        if (createInstance)
        {
            newObjects = this.instancer.CreateInstance(item, position, rotation, count);
        }
        else
        {
            newObjects = new Transform[1];
            newObjects[0] = item;
            newObjects[0].position = position;
            newObjects[0].rotation = rotation;
        }

        for (int i = 0; i < newObjects.Length; i++)
        {
            // Cache reference to item in case it gets wiped by callee after this function returns
            GameObject go = newObjects[i].gameObject;
            WorldItem worldItem = null;

            // GetComponentInChildren only finds components on active objects, so an inactive
            // object is searched on its root alone.
            if (go.activeSelf)
            {
                worldItem = newObjects[i].GetComponentInChildren<WorldItem>();
            }
            else
            {
                worldItem = newObjects[i].GetComponent<WorldItem>();
            }

            if (worldItem != null)
            {
                // Each item is moved to layer 10, tied to its parent module and shifted by its own
                // offset in local space.
                worldItem.gameObject.layer = 10;
                worldItem.parentModule = parentModule;
                newObjects[i].localPosition += worldItem.offset;
            }

            if (worldItem != null && worldItem.CanAdvanceParent())
            {
                advancingItems.Add(worldItem);
            }

            // loadedItems and itemParents grow together, so an item and its parent share an index.
            loadedItems.Add(newObjects[i]);
            itemParents.Add(parentModule);

            itemsGenerated++;
            // itemsPerModule is reset per module in PopulateNewModule and compared against
            // maxPerModule there.
            itemsPerModule++;
        }

        return newObjects;
    }

    // Called by the level manager when the player has arrived on a new module, and is going to need more modules loaded soon.
    public override void PopulateNewModule()
    {
        for (int i = 0; i < moduleQueue.Count; i++)
        {
            itemsPerModule = 0;
            lastLoadedLevelModule = moduleQueue[i];
            lastLoadedModule = lastLoadedLevelModule.transform;
            // AdvanceItems and PlaceMilestone run for every queued module, even when populate is
            // off.
            AdvanceItems();

            PlaceMilestone(lastLoadedLevelModule);

            int itemBankCount = itemBank.Count;
            int randomItem = 0;

            // Check for minimum requirements to generate items
            if (populate && maxPerModule > 0 && itemBankCount > 0)
            {
                // Allow items to be scattered randomly inside each lane
                if (scatterItems)
                {
                    Transform tr;
                    Point pt;
                    Lane[] lanes = GetLanes();
                    // Density sets the largest skip between points: density 10 gives spread 10,
                    // and because integer Random.Range excludes its upper bound each step moves 1
                    // to 10 points ahead.
                    int spread = 100 / scatterDensity;

                    // Access the point set for each lane
                    foreach (Lane l in lanes)
                    {
                        pointSet = lastLoadedLevelModule.Points(l, PathType.Generic);

                        if (pointSet == null)
                        {
                            continue;
                        }

                        // Get the number of points in the selected set
                        endAt = pointSet.Count - 1;
                        
                        for (int j = 0; j < endAt; j++)
                        {
                            tr = pointSet.GetPointTransform(j);
                            pt = pointSet.GetPoint(j);

                            if (pt.pointActive)
                            {
                                if (itemBankCount > 1)
                                {
                                    randomItem = Random.Range(0, itemBankCount);
                                }

                                Transform result = Add(lastLoadedModule, randomItem, tr.position + itemOffset, tr.rotation);

                                // A point records only the first item placed on it; later items
                                // leave the reference alone.
                                if (pt.currentItem == null)
                                {
                                    pt.currentItem = result;
                                }
                            }

                            j += Random.Range(0, spread);
                        }
                    }
                }

                // Place items linearly along a single lane at a time
                else
                {
                    // A row that filled up earlier continues on another lane when this module's
                    // obstacle flag is set; if no switch is possible the module gets no linear
                    // items.
                    if (itemsInRow >= maxItemsInARow && lastLoadedLevelModule.obstacle)
                    {
                        if (!SwitchLanes())
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Otherwise the row starts at the first point of the current lane, and a
                        // missing or empty lane skips the module.
                        pointSet = lastLoadedLevelModule.Points(currentLane, PathType.Generic);

                        if (pointSet == null)
                        {
                            continue;
                        }

                        endAt = pointSet.Count;

                        if (endAt <= 0)
                        {
                            continue;
                        }

                        tr = pointSet.GetPointTransform(0);
                        pt = pointSet.GetPoint(0);
                    }

                    obstacleTrans = null;
                    // The number of Lane values caps how many consecutive switches SwitchLanes
                    // allows.
                    laneCount = System.Enum.GetNames(typeof(Lane)).Length;

                    pointIndex = 0;
                    while (pointIndex <= endAt)
                    {
                        if (pt == null)
                        {
                            break;
                        }
						
						// Items placed on obstacles also count toward this module's maxPerModule.
						if (itemsPerModule >= maxPerModule) 
						{
							break;
						}

                        // Put a reward item here if there is no obstacle at this point
                        if (pt.pointActive)
                        {
                            bool doAdd = true;

                            // Detect transitions off the obstacle onto the ground to spawn other items
                            // If the current item is a point on an obstacle, and the next, and the left or right
                            // Or it is the last point before a transition out on a side lane
                            if ((pt.nextPoint != null && !pt.nextPoint.pointActive) && ((currentLane == Lane.Right && pt.leftPoint != null && !pt.leftPoint.pointActive) || (currentLane == Lane.Left && pt.rightPoint != null && !pt.rightPoint.pointActive)))
                            {
                                doAdd = false;
                            }

                            if (doAdd)
                            {
                                if (itemBankCount > 1)
                                {
                                    randomItem = Random.Range(0, itemBankCount);
                                }

                                Transform result = Add(lastLoadedModule, randomItem, tr.position + itemOffset, tr.rotation);

                                if (pt.currentItem == null)
                                {
                                    pt.currentItem = result;
                                }

                                itemsInRow++;
                            }

                            // Advance onto the next module
                            if (pt.nextPoint != null)
                            {
                                tr = pt.nextTransform;
                                pt = pt.nextPoint;
                                pointIndex++;
                            }
                            else
                            {
                                break;
                            }

                            // A step along a free point clears the switch count, which also
                            // re-allows items on the next obstacle.
                            laneSwitchTries = 0;
                        }
                        // Check for and place items on obstacles
                        else if (pt.currentItem != null && pt.currentItem != obstacleTrans)
                        {
                            obstacleTrans = pt.currentItem;
                            obstacle = obstacleTrans.GetComponent<Obstacle>();

                            // Items go on the obstacle only when it has item points, its
                            // sub-pieces are inactive and the row reached it without a lane
                            // switch.
                            if (obstacle != null && !obstacle.subPiecesActive && obstacle.itemPoints.Count > 0 && laneSwitchTries == 0)
                            {
                                if (obstacle.laneSpecificItemPoints)
                                {
                                    for (int j = 0; j < obstacle.itemPoints.Count; j++)
                                    {
                                        int placed = 0;

                                        // Only the first group whose name starts with the lane's
                                        // name, ignoring case, is used; each child of that group
                                        // gets an item.
                                        if (obstacle.itemPoints[j].name.StartsWith(currentLane.ToString(), System.StringComparison.OrdinalIgnoreCase))
                                        {
                                            foreach (Transform transform in obstacle.itemPoints[j])
                                            {
                                                placed++;

                                                // placed is counted before the test, so at most
                                                // maxPerModule items come from the group.
                                                if (placed > maxPerModule)
                                                {
                                                    break;
                                                }

                                                if (itemBankCount > 1)
                                                {
                                                    randomItem = Random.Range(0, itemBankCount);
                                                }

                                                // Parenting these items to the obstacle lets
                                                // RemoveFromObstacle clear them by parent.
                                                Add(obstacleTrans, randomItem, transform.position + itemOffset, transform.rotation);
                                            }

                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    int placed = 0;

                                    for (int j = 0; j < obstacle.itemPoints.Count; j++)
                                    {
                                        placed++;

                                        if (placed > maxPerModule)
                                        {
                                            break;
                                        }

                                        if (itemBankCount > 1)
                                        {
                                            randomItem = Random.Range(0, itemBankCount);
                                        }

                                        Add(obstacleTrans, randomItem, obstacle.itemPoints[j].position + itemOffset, obstacle.itemPoints[j].rotation);
                                    }
                                }

                                // Mark the obstacle as having items on it
                                itemsInRow += (int)obstacle.dimensions.z + 2;
                                pointIndex += (int)obstacle.dimensions.z + 2;
                                obstacle.hasItems = true;
                            }
                        }
                        else
                        {
                            // A blocked point with nothing new to use ends the row unless another
                            // lane is available.
                            if (!SwitchLanes())
                            {
                                break;
                            }
                        }

                        // On modules whose obstacle flag is clear, a full row moves straight to
                        // another lane.
                        if (itemsInRow >= maxItemsInARow && !lastLoadedLevelModule.obstacle && !SwitchLanes())
                        {
                            break;
                        }
                    }
                }
            }
        }
		
		moduleQueue.Clear();
		
		if (OnPopulate != null) {
			OnPopulate();
		}
    }

    // Add a milestone to the given index
    public override void AddMilestone(LevelModule module, Lane theLane, int thePointIndex, Transform item, bool forcePlacement = false, bool createInstance = true)
    {
        PointSet pointSet;
        Transform target;
        Transform result;
        Point pt;

        pointSet = module.Points(theLane, PathType.Generic);

        target = pointSet.GetPointTransform(thePointIndex);
        pt = pointSet.GetPoint(thePointIndex);

        // Remove an obstacle if we are told to forcePlacement
        if (!pt.pointActive && forcePlacement && pt.currentItem != null)
        {
            Obstacle obstacle = pt.currentItem.GetComponent<Obstacle>();

            if (obstacle != null)
            {
                GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>().Remove(pt.currentItem);
            }
        }

        result = Add(module.transform, item, target.position + itemOffset, target.rotation, createInstance);

        if (pt.currentItem == null)
        {
            pt.currentItem = result;
        }
    }

    // Switch to the next lane at a position gapSize indices ahead of the current one
    private bool SwitchLanes()
    {
        // Gives up after as many consecutive tries as there are Lane values.
        if (laneSwitchTries >= laneCount)
        {
            return false;
        }

        itemsInRow = 0;

        // Record the current lane, and then move to the next best decision
        Lane previousLane = currentLane;
        currentLane = nextLane;

        // The old lane becomes next if its value is 0, otherwise its negation does: moving from
        // lane v to lane 0 sets next to -v.
        if ((int)previousLane == 0)
        {
            nextLane = previousLane;
        }
        else
        {
            nextLane = (Lane)((int)previousLane * -1);
        }

        // Move onto a new lane
        pointSet = lastLoadedLevelModule.Points(currentLane, PathType.Generic);

        if (pointSet == null)
        {
            return false;
        }

        endAt = pointSet.Count;
        // The new row starts gapSize points further ahead, leaving a gap at the switch.
        pointIndex = pointIndex + gapSize;

        // If this is a lane switch from an obstacle point, account for the length of the obstacle
        if (laneSwitchTries > 0 && obstacle != null)
        {
            // On a repeated try the cached obstacle's depth, rounded up, is also skipped; depth
            // 2.3 adds 3.
            pointIndex += Mathf.CeilToInt(obstacle.dimensions.z);
        }

        if (pointIndex >= endAt)
        {
            return false;
        }

        tr = pointSet.GetPointTransform(pointIndex);
        pt = pointSet.GetPoint(pointIndex);

        laneSwitchTries++;

        return true;
    }

    protected override void FirstModuleUnloaded()
    {
        // Remove all items in that module
        Transform lastModule = Singlet<LevelBuilder>.Instance.GetLastInactiveModule();
        // Removes every item recorded with the unloaded module as its parent.
        RemoveConsecutiveByParent(lastModule);
    }

    public static void AddToStreak()
    {
        PickupItemManager.streak++;
        PickupItemManager.lastPickupTime = Singlet<GameState>.Instance.GetGameElapsedTime();

        // Pitch climbs by the increment per pickup until it reaches maxAudioPitch, about 40
        // pickups from 1.0 with the defaults, then alternates just below and at the cap.
        if (PickupItemManager.audioPitch < PickupItemManager.maxAudioPitch)
        {
            PickupItemManager.audioPitch += PickupItemManager.audioPitchIncrement;
        }
        else
        {
            PickupItemManager.audioPitch -= PickupItemManager.audioPitchIncrement;
        }
    }

    public Transform[] Release(Vector3 origin, int numberOfStars = 0, Vector3 radius = new Vector3(), Transform moveTo = null, Transform parent = null)
    {
        if (numberOfStars <= 0)
        {
            return null;
        }

        if (parent == null)
        {
            parent = Singlet<LevelBuilder>.Instance.GetLastLoadedModule();
        }

        Transform[] newObjects = new Transform[numberOfStars];
        // Item bank entry 0 is used for every released item, parented to the given or last loaded
        // module.
        newObjects = this.Add(parent, 0, origin, Quaternion.identity, numberOfStars, true);

        for (int i = 0; i < numberOfStars; i++)
        {
            // Randomly offset them in all directions from the original position
            Vector3 randomOrigin = new Vector3(Random.Range(-radius.x, radius.x), Random.Range(-radius.y, radius.y), Random.Range(-radius.z, radius.z));
            newObjects[i].localPosition += randomOrigin;

            // Move the object towards a target
            if (moveTo != null)
            {
                MoveToCharacter moveToChar = newObjects[i].GetComponentInChildren<MoveToCharacter>();

                if (moveToChar != null)
                {
                    // Homing items get the target and layer 0 in place of the layer 10 set by Add.
                    moveToChar.character = moveTo.transform;
                    moveToChar.enabled = true;
                    newObjects[i].gameObject.layer = 0;
                }
            }
        }

        return newObjects;
    }

    public void SetMaxPerModule()
    {
        int levelID = gameState.activeLevelID;

        // Stars are thinned only when the level has no star objective or it is done: maxPerModule
        // is divided by completions plus one, floored at 1, so 20 with 2 completions gives 6.
        if (!gameState.HasLevelObjective(levelID, "stars") || gameState.IsLevelObjectiveComplete(levelID, "stars"))
        {
            int completeCount = gameState.GetLevelCompletedCount(levelID) + 1;

            if (Debug.isDebugBuild) Debug.Log("levelID: " + levelID + " completeCount: " + completeCount);

            maxPerModule /= completeCount;

            if (maxPerModule < 1)
            {
                maxPerModule = 1;
            }
        }
    }

    public void RemoveFromObstacle(Obstacle theObstacle)
    {
        // Only obstacles flagged by PopulateNewModule have items; clearing the flag makes a second
        // call do nothing.
        if (theObstacle.hasItems)
        {
            RemoveConsecutiveByParent(theObstacle.transform);
            theObstacle.hasItems = false;
        }
    }

    public void ResetStarStreak()
    {
        // Only the pitch is reset; the streak count is left to CheckStreak.
        PickupItemManager.audioPitch = 1f;
    }
}

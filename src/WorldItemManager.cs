/*
 * Places items onto level modules as LevelBuilder loads them and hands them back to an Instancer
 * when they are removed. NewModuleLoaded queues each module. PopulateNewModule then runs, either
 * at once or after delayLoading, placing any milestone due and scattering itemBank[0] over each
 * lane's generic points. loadedItems and itemParents are parallel lists: entry i is an item and
 * the module it belongs to, and every add, remove or advance changes both at the same index. Items
 * that may advance are tracked in advancingItems and can be moved to the newest module.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ItemMilestone {
	public int moduleNumber;
	public Lane lane;
	public int pointIndex;
	public Transform item;
	public bool forcePlacement;
	public bool isInstance;
}

[System.Serializable]
public class WeightedItem {
	public Transform item;
	public int weight = 1;
}

public class WorldItemManager : MonoBehaviour {	
	public bool populate = true;
	public List<Transform> itemBank = new List<Transform> ();
	public ItemMilestone[] milestones;
	public bool leftLaneFirst;
	public float delayLoading = 0;
	public int itemsGenerated = 0;
	/// <summary>
	/// Set true by CreateObjectPool; with delayed deactivation it stays true until the first object
	/// is switched off a frame later.
	/// </summary>
	[HideInInspector] public bool pooling;
	
	public Instancer instancer;
	public Vector3 itemOffset;
	public CharacterMotor playerMotor;
	
	public List<Transform> loadedItems = new List<Transform>();
	public List<Transform> itemParents = new List<Transform>();
	public List<LevelModule> moduleQueue = new List<LevelModule>();
	/// <summary>
	/// Running total per prefab of objects requested through CreateObjectPool.
	/// </summary>
	public Dictionary<Transform, int> pooledObjects = new Dictionary<Transform, int>();
	public List<WorldItem> advancingItems = new List<WorldItem>();
	public List<int> skipModules = new List<int>();
	
	public virtual void Awake() {
		if (instancer == null) {
			instancer = new Instancer(null);
		}
		
		// Scene-object milestones stay hidden until placement reactivates them.
		for (int i = 0; i < milestones.Length; i++) {
			if (milestones[i].isInstance) {
				milestones[i].item.gameObject.SetActive(false);
			}
		}
		
		playerMotor = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMotor>();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "FirstModuleUnloaded");
	}
	
	protected virtual void OnEnable() {
		// Unsubscribing first keeps a re-enable from subscribing twice.
		if (Singlet<LevelBuilder>.IsReady()) {
			Singlet<LevelBuilder>.Instance.OnModuleLoaded -= NewModuleLoaded;
			Singlet<LevelBuilder>.Instance.OnModuleLoaded += NewModuleLoaded;
		}
	}
	
	protected virtual void OnDisable() {
		if (Singlet<LevelBuilder>.IsReady()) {
			Singlet<LevelBuilder>.Instance.OnModuleLoaded -= NewModuleLoaded;
		}
	}
	
	public virtual Transform[] CreateObjectPool(Transform obj, int count = 1, bool skipIfPooled = false, bool delayDeactivate = true) {
		// With skipIfPooled, only the shortfall is created: 3 pooled and 5 requested creates 2,
		// while 3 or more pooled returns null.
		if (pooledObjects.ContainsKey(obj)) {
			if (skipIfPooled) {
				int amountPooled = pooledObjects[obj];
				if (amountPooled < count) {
					count = count - amountPooled;
				}
				else {
					return null;
				}
			}
			
			pooledObjects[obj] += count;
		}
		else {
			pooledObjects.Add(obj, count);
		}
		
		pooling = true;
		
		Transform[] returnObjs;
		if (delayDeactivate) {
			returnObjs = instancer.CreateObjectPool(obj, count, !delayDeactivate);
			if (returnObjs == null) { return null; }
			
			// The first object is switched off one frame later by the coroutine, and the rest are
			// switched off at once.
			StartCoroutine(Deactivate(returnObjs[0]));
			
			for (int i = 1; i < returnObjs.Length; i++) {
				returnObjs[i].gameObject.SetActive(false);
			}
		}
		else {
			returnObjs = instancer.CreateObjectPool(obj, count, !delayDeactivate);
			pooling = false;
		}
		
		return returnObjs;
	}
	
	IEnumerator Deactivate(Transform[] objs) {
		yield return null;
		
		for (int i = 0; i < objs.Length; i++) {
			objs[i].gameObject.SetActive(false);
		}
		
		pooling = false;
	}
	
	/// <summary>
	/// Waits one frame, then deactivates the object and clears pooling.
	/// </summary>
	IEnumerator Deactivate(Transform obj) {
		yield return null;
		
		obj.gameObject.SetActive(false);
		
		pooling = false;
	}
	
	public virtual void Add(Transform parentModule, List<Transform> levelPoints, int index, Vector3 offset, int minCount, int maxCount, int startAt = 0) {
		Add(parentModule, levelPoints.ToArray (), index, offset, minCount, maxCount, startAt);
	}
	
	public virtual void Add(Transform parentModule, Transform[] levelPoints, int index, Vector3 offset, int minCount, int maxCount, int startAt = 0) {
		// Unity's integer Random.Range excludes its maximum, so the start lies in [startAt,
		// Length) and the +1 makes maxCount inclusive. With 10 points, a start of 7 and a roll of
		// 5, count clamps to 3 and points 7 to 9 get items.
		startAt = UnityEngine.Random.Range(startAt, levelPoints.Length);
		int count = UnityEngine.Random.Range(minCount, maxCount + 1);
		if (startAt + count > levelPoints.Length) {
			count = levelPoints.Length - startAt;
		}
		
		for (int i = startAt; i < startAt + count; i++) {
			Add(parentModule, index, levelPoints[i].position + offset, Quaternion.identity);
		}
	}
	
	public virtual Transform Add(Transform parentModule, int index, Vector3 position, Quaternion rotation) {
		return Add(parentModule, itemBank[index], position, rotation, 1)[0];
	}
	
	public virtual Transform[] Add(Transform parentModule, int index, Vector3 position, Quaternion rotation, int count, bool createInstance = true) {
		return Add(parentModule, itemBank[index], position, rotation, count, createInstance);
	}
	
	public virtual Transform Add(Transform parentModule, Transform item, Vector3 position, Quaternion rotation, bool createInstance = true) {
		return Add(parentModule, item, position, rotation, 1, createInstance)[0];
	}
	
	public virtual Transform[] Add(Transform parentModule, Transform item, Vector3 position, Quaternion rotation, int count, bool createInstance = true) {
		Transform[] objs;
		
		// Without an instance, the given object itself is moved, so one object is handled whatever
		// count is.
		if (createInstance) {
			objs = instancer.CreateInstance(item, position, rotation, count);
		}
		else {
			objs = new Transform[1];
			objs[0] = item;
			objs[0].position = position;
			objs[0].rotation = rotation;
		}
		
		for (int i = 0; i < objs.Length; i++) {
			GameObject go = objs[i].gameObject;
			
			bool goIsActive = go.activeSelf;
			// The active state was read before this switch, so an object that was inactive is
			// still searched with GetComponent below.
			if (!createInstance && !goIsActive) { go.SetActive(true); }
			
			WorldItem worldItem = null;
			// GetComponentInChildren skips inactive objects by default, so inactive objects only
			// check their own root.
			if (goIsActive) {
				worldItem = objs[i].GetComponentInChildren<WorldItem>();
			}
			else {
				worldItem = objs[i].GetComponent<WorldItem>();
			}
			
			if (worldItem != null) {
				worldItem.parentModule = parentModule;
				// The item's own offset is added on top of the placed position.
				objs[i].localPosition += worldItem.offset;
			}
			
			loadedItems.Add(objs[i]);
			itemParents.Add(parentModule);
			
			// Only items that can still advance are tracked for AdvanceItems.
			if (worldItem != null && worldItem.CanAdvanceParent()) {
				advancingItems.Add(worldItem);
			}

			itemsGenerated++;
		}
		
		return objs;
	}
	
	protected virtual Transform GetItemByName(string name) {
		for (int i = 0; i < itemBank.Count; i++) {
			if (itemBank[i].name == name) {
				return itemBank[i];
			}
		}
		return null;
	}
	
	public virtual void Remove(int startIndex, int endIndex) {
		// Walks from the end back, so removing an entry does not shift indices still to visit.
		for (int i = endIndex; i >= startIndex; i--) {
			Remove(i);
		}
	}

	/// <summary>
	/// Hands each item in the block to the instancer, then drops the whole block from both lists.
	/// </summary>
	public virtual void RemoveRange(int startIndex, int count)
	{
		for (int i = startIndex; i <= startIndex + count - 1; i++)
		{
			RemoveFromAdvance(loadedItems[i]);
			instancer.Add(loadedItems[i]);
		}
		loadedItems.RemoveRange(startIndex, count);
		itemParents.RemoveRange(startIndex, count);
	}
	
	/// <summary>
	/// Drops the item from advancing tracking and returns it to the instancer before removing the
	/// index from both parallel lists.
	/// </summary>
	public virtual void Remove(int index) {
		RemoveFromAdvance(loadedItems[index]);
		instancer.Add(loadedItems[index]);
		loadedItems.RemoveAt(index);
		itemParents.RemoveAt(index);
	}
	
	public virtual void Remove(Transform[] objs) {	
		for (int i = 0; i < objs.Length; i++) {
			Remove(objs[i]);
		}
	}
	
	public virtual void Remove(List<Transform> objs) {
		for (int i = 0; i < objs.Count; i++) {
			Remove(objs[i]);
		}
	}
	
	public virtual void Remove(Transform obj) {
		int index = loadedItems.IndexOf(obj);
		if (index != -1) {
			Remove(index);
		}
	}
	
	public virtual void RemoveByParent(Transform parent) {
		// Walks backward for the same reason as Remove(start, end).
		for (int i = itemParents.Count - 1; i >= 0; i--) {
			if (itemParents[i] == parent) {
				Remove(i);
			}
		}
	}

	/// <summary>
	/// Removes the single entry at that list index if it exists; no parent is compared.
	/// </summary>
	public virtual void RemoveByParent(int parentIndex) {
		if (itemParents.Count > parentIndex) {
			Remove(parentIndex);
		}
	}

	/// <summary>
	/// Removes only the first unbroken run of entries for parent: with parents A, A, B, A, it
	/// removes the first two and keeps the last A.
	/// </summary>
	public virtual void RemoveConsecutiveByParent(Transform parent) {
		int parentIndex = -1;
		int count = 0;

		for (int i = 0; i < itemParents.Count; i++) {
			if (parentIndex != -1) {
				if (itemParents[i] == parent) {
					count++;
				}
				else {
					break;
				}
			} else if (itemParents[i] == parent) {
				parentIndex = i;
				count++;
			}
		}

		if (count != 0) {
			RemoveRange(parentIndex, count);
		}
	}

	public virtual void NewModuleLoaded(LevelModule module) {
		moduleQueue.Add(module);
		// Places items at once when there is no delay or while LevelBuilder is still filling the
		// first screen. Otherwise, the delayed call handles everything queued by then.
		if (delayLoading == 0f || Singlet<LevelBuilder>.Instance.modulesLoaded < Singlet<LevelBuilder>.Instance.modulesOnScreen) {
			PopulateNewModule();
		}
		else {
			Invoke("PopulateNewModule", delayLoading);
		}		
	}
	
	public virtual void PopulateNewModule() {
		for (int i = 0; i < moduleQueue.Count; i++) {
			LevelModule module = moduleQueue[i];
			// Milestones are placed before the skip and populate checks, so they still appear on
			// skipped modules.
			PlaceMilestone(module);
			
			// Derives each queued module's zero-based number: with modulesLoaded 10 and two
			// modules queued, entry 0 is 8 and entry 1 is 9.
			if (ShouldSkipModule(Singlet<LevelBuilder>.Instance.modulesLoaded - (moduleQueue.Count - i))) { continue; }
			
			if (!populate || itemBank.Count == 0) { continue; }
			
			Lane[] lanes = null;
			if (leftLaneFirst) {
				lanes = GetLanes(Lane.Left);
			}
			else {
				lanes = GetLanes();
			}		
			
			foreach (Lane lane in lanes) {
				PointSet ps = module.Points(lane, PathType.Generic);
				if (ps != null) {
					// Uses the first bank item, 4 to 20 per lane, starting at a random point.
					Add(moduleQueue[i].transform, ps.GetPointTransforms(), 0, itemOffset, 4, 20, 0);
				}
			}
		}
		moduleQueue.Clear();
	}
	
	/// <summary>
	/// Removes the first run of items whose module is the one LevelBuilder reports as last
	/// inactive.
	/// </summary>
	protected virtual void FirstModuleUnloaded() {
		RemoveConsecutiveByParent(Singlet<LevelBuilder>.Instance.GetLastInactiveModule());
	}

	/// <summary>
	/// Returns three lanes beginning with startingLane: Left gives Left, Center, Right; Right gives
	/// Right, Left, Center; Center gives Center, Left, Right.
	/// </summary>
	protected Lane[] GetLanes(Lane startingLane) {
		Lane[] lanes = new Lane[3];
		lanes[0] = startingLane;
		
		if (lanes[0] == Lane.Left) {
			lanes[1] = Lane.Center;
			lanes[2] = Lane.Right;
		}
		else if (lanes[0] == Lane.Right) {
			lanes[2] = Lane.Center;
			lanes[1] = Lane.Left;
		}
		else {
			lanes[2] = Lane.Right;
			lanes[1] = Lane.Left;
		}
		
		return lanes;
	}
	
	protected Lane[] GetLanes() {
		return GetLanes((Lane)playerMotor.currentLane);
	}

	protected void ActivateAllPoints(PathType typeOfPath) {
		LevelModule lastModule = Singlet<LevelBuilder>.Instance.GetLastLoadedModule().GetComponent<LevelModule>();
		ActivateAllPoints(lastModule, typeOfPath);
	}
	
	protected void ActivateAllPoints(LevelModule module, PathType typeOfPath) {
		module.ActivateAllPoints(typeOfPath);
	}
	
	protected virtual void PlaceMilestone(LevelModule module = null) {
		// Nothing is placed before any module has loaded.
		if (milestones.Length == 0 || Singlet<LevelBuilder>.Instance.modulesLoaded == 0) { return; }
		
		for (int i = 0; i < milestones.Length; i++) {
			if (milestones[i].item == null) {
				if (Debug.isDebugBuild) Debug.LogWarning("No milestone item is specified. It is null. Needs an object.");
				// A null item ends the whole method, so later milestones are not checked this
				// time.
				return;
			}
			
			// Compares against the newest module's zero-based number.
			if (Singlet<LevelBuilder>.Instance.modulesLoaded - 1 == milestones[i].moduleNumber) {
				PointSet ps = module.Points(milestones[i].lane, PathType.Generic);
				
				if (ps != null) {
					int pointIndex = milestones[i].pointIndex;
					// An out-of-range index, such as -1, picks a random point in the set instead.
					if (pointIndex < 0 || pointIndex >= ps.Count) {
						pointIndex = UnityEngine.Random.Range(0, ps.Count);
					}
					
					AddMilestone(module, milestones[i].lane, pointIndex, milestones[i].item, milestones[i].forcePlacement, !milestones[i].isInstance);
				}
			}
		}
	}
	
	public virtual void AddMilestone(LevelModule module, Lane lane, int pointIndex, Transform item, bool forcePlacement = false, bool createInstance = true) {
		PointSet ps = module.Points(lane, PathType.Generic);
			
		Transform pointT = ps.GetPointTransform(pointIndex);
		Point p = ps.GetPoint(pointIndex);

		// An inactive point is skipped unless placement is forced. The item needs a WorldItem on
		// its root for Init.
		if (p.pointActive || forcePlacement) {
			Transform loadedItem = Add(module.transform, item, pointT.position + itemOffset, pointT.rotation, createInstance);
			loadedItem.GetComponent<WorldItem>().Init(lane, pointIndex);
		}
	}
	
	public Instancer GetInstancer() {
		return instancer;
	}
	
	public virtual Transform[] GetLoadedItems(Transform parent) {
		List<Transform> transforms = new List<Transform>();
		for (int i = 0; i < itemParents.Count; i++) {
			if (itemParents[i] == parent) {
				transforms.Add(loadedItems[i]);
			}
		}
		return transforms.ToArray();
	}
	
	/// <summary>
	/// Collects only the first unbroken run for parent, matching RemoveConsecutiveByParent.
	/// </summary>
	public virtual Transform[] GetConsecutiveLoadedItems(Transform parent) {
		bool found = false;
		List<Transform> transforms = new List<Transform>();
		for (int i = 0; i < itemParents.Count; i++) {
			if (itemParents[i] == parent) {
				transforms.Add(loadedItems[i]);
				found = true;
			} else if (found) {
				break;
			}
		}
		return transforms.ToArray();
	}
	
	public virtual LevelSet GetLevelSet(LevelModule module) {
		if (module.moduleSetSwitch) {
			// A module that switches sets is judged by its previous set; set number 0 becomes
			// LevelSet value 1.
			return (LevelSet)(module.previousModuleSetNumber + 1);
		}
		
		return (LevelSet)(module.moduleSetNumber + 1);
	}
	
	public virtual bool IsItemAllowedOnModule(WorldItem item, LevelModule module) {
		LevelSet levelSet = GetLevelSet(module);
		
		return IsItemAllowedOnLevelSet(item, levelSet);
	}
	
	public virtual bool IsItemAllowedOnLevelSet(WorldItem item, LevelSet ls) {
		// Every bit of ls must also be in belongsTo: with bits 0101, 0100 is allowed but 0010 is
		// not.
		if ((item.belongsTo & ls) == ls) {
			return true;
		}
		
		return false;
	}

	public virtual bool ShouldSkipModule(int moduleNumber) {
		return skipModules.Contains(moduleNumber);
	}
	
	public virtual void StartPopulating() {
		populate = true;
	}
	
	public virtual void StopPopulating() {
		populate = false;
	}
	
	/// <summary>
	/// Reparents the item to the newest loaded module and moves its entry to the end of both lists,
	/// next to that module's items. parentModule changes even when the item is not listed.
	/// </summary>
	public virtual void AdvanceItem(WorldItem worldItem) {
		Transform itemTransform = worldItem.transform;

		worldItem.parentModule = Singlet<LevelBuilder>.Instance.GetLastLoadedModule();
		int index = loadedItems.IndexOf(itemTransform);
		
		if (index == -1) { return; }
		
		loadedItems.RemoveAt(index);
		itemParents.RemoveAt(index);
		
		loadedItems.Add(itemTransform);
		itemParents.Add(worldItem.parentModule);
	}
	
	/// <summary>
	/// Same as the WorldItem overload, but reads the WorldItem from this transform's own object.
	/// </summary>
	public virtual void AdvanceItem(Transform itemTransform) {
		WorldItem worldItem = itemTransform.GetComponent<WorldItem>();
		worldItem.parentModule = Singlet<LevelBuilder>.Instance.GetLastLoadedModule();
		int index = loadedItems.IndexOf(itemTransform);
		
		if (index == -1) { return; }
		
		loadedItems.RemoveAt(index);
		itemParents.RemoveAt(index);
		
		loadedItems.Add(itemTransform);
		itemParents.Add(worldItem.parentModule);
	}
	
	public virtual void AdvanceItems() {
		// Each call moves every eligible item once and counts the move, until its limit is
		// reached.
		for (int i = 0; i < advancingItems.Count; i++) {
			if (advancingItems[i].CanAdvanceParent()) {
				AdvanceItem(advancingItems[i]);
				advancingItems[i].AdvanceParent();
			}
		}
	}

	public virtual void RemoveFromAdvance(Transform itemTransform) {
		RemoveFromAdvance(itemTransform.GetComponentInChildren<WorldItem>());
	}

	public virtual void RemoveFromAdvance(WorldItem worldItem) {
		// Only an item that was actually tracked has its counter reset.
		if (advancingItems.Remove(worldItem)) {
			worldItem.ResetParentAdvanceCount();

			if (Debug.isDebugBuild) Debug.Log(worldItem.name + " REMOVED from Advancing");
		}
	}

	/// <summary>
	/// Removes by position in advancingItems, without resetting the item's counter.
	/// </summary>
	public virtual void RemoveFromAdvance(int index) {
		if (index < advancingItems.Count) {
			advancingItems.RemoveAt(index);
		}
	}
}

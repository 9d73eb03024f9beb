/*
 * Prepares a pooled track piece each time it is switched on. Awake finds the hook and the mesh and
 * builds one LanePointSet for each enabled lane. OnEnable then clears items from the points, may
 * flip a reversible module, may shift the module by allowedOffset, and randomly shows or hides the
 * hideable objects. Points gives other code a lane's PointSet, using the center set as the
 * default. Offset choices read LevelBuilder's activeModules, whose last entry is treated as the
 * module just before this one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelModule : MonoBehaviour {
	public Transform hook;
	public Transform hookLeft;
	public Transform hookRight;
	public bool obstacle;
	public bool corner;
	public bool reversable;
	public Transform pointGroup;									// Optional point group. If none, will assume that points are children of this transform.
	public Transform reversableObject;
	public int minTileGap;
	public Transform[] doNotTileAfter;
	public bool moduleSetSwitch;
	public int moduleSetNumber;
	public int previousModuleSetNumber;
	public int maxNumberOnScreen;
	public bool randomlyShowHideableObjects;
	public GameObject[] hideableObjects;
	public bool reversed;
	public GameObject offsetFacade;
	public int counter;

	private LanePointSet left;
	private LanePointSet center;
	private LanePointSet right;
	private LevelBuilder levelBuilder;

	[HideInInspector]public Transform transform;
	public Vector3 allowedOffset = Vector3.zero;
	private Vector3 _appliedOffset = Vector3.zero;
	public bool leftLane = true;
	public bool centerLane = true;
	public bool rightLane = true;
	private Lane[] laneValues = new Lane[3];

	// Create lane point sets at Awake
	private void Awake () {
		transform = gameObject.transform;
		// The hook is searched for first as a direct child named "hook", then at "hooks/hook".
		if (hook == null) {hook = transform.Find("hook"); }
		if (hook == null) { hook = transform.Find("hooks/hook"); }
		if (pointGroup == null) { pointGroup = transform; }
		
		// When a lane flag is off, its set stays null, and Points then falls through to the center
		// set, or to null.
		if (leftLane) { left = new LanePointSet(pointGroup, Lane.Left); }
		if (centerLane) { center = new LanePointSet(pointGroup, Lane.Center); }
		if (rightLane) { right = new LanePointSet(pointGroup, Lane.Right); }
		
		// ActivateAllPoints walks every value in the Lane enum. Lanes without their own set
		// resolve to the center set, so the center points may simply be cleared more than once.
		laneValues = (Lane[])System.Enum.GetValues(typeof(Lane));
		if(reversable && reversableObject == null) {
			reversableObject = transform.Find("Mesh");
			if(reversableObject == null) { reversableObject = transform.Find("mesh"); }
		}
		reversed = false;
	}

	// After module is enabled, reset points and points status
	private void OnEnable() {
		levelBuilder = LevelBuilder.Instance;

		// Remove any items still sitting on points
		ActivateAllPoints();

		if(reversable && reversableObject != null) {
			Vector3 tempHook = hook.localPosition;
			// There is a 50/50 chance to flip. Flipping negates the hook's local y, turns the mesh
			// 180° about y and moves it onto the hook. Unflipping negates y again, which restores
			// the first value. The reversed flag stops a repeat enable from negating twice.
			if(UnityEngine.Random.Range(0,2)==1) {
				if(!reversed) {					
					hook.localPosition = new Vector3(tempHook.x, -tempHook.y, tempHook.z);
					reversableObject.localRotation = Quaternion.Euler(new Vector3(0,180,0));
					reversableObject.localPosition = hook.localPosition;
					reversed = true;
				}
			}
			else {
				if(reversed) {
					hook.localPosition = new Vector3(tempHook.x, -tempHook.y, tempHook.z);
					reversableObject.localRotation = Quaternion.identity;
					reversableObject.localPosition = Vector3.zero;
					reversed = false;
				}
			}
		}

		// OFFSET LOGIC
		if(!obstacle && levelBuilder.offsetModuleFrequency!=0.0f && allowedOffset!=Vector3.zero && levelBuilder.modulesLoaded>2 && UnityEngine.Random.Range(0,Mathf.CeilToInt(1.0f/levelBuilder.offsetModuleFrequency))==0 && levelBuilder.activeModules.Count>0 && !levelBuilder.activeModules[levelBuilder.activeModules.Count-1].GetComponent<LevelModule>().obstacle) {
			// An offset is used only when all of these hold: the module is not an obstacle, the
			// frequency is nonzero, allowedOffset is nonzero, more than two modules are loaded,
			// the previous active module is not an obstacle, and a roll in [0, ceil(1/frequency))
			// lands on 0. For example, a frequency of 0.25 gives Range(0,4), so 1 in 4. A
			// direction roll of 0 out of 0–3 still leaves no offset.
			int offsetDirection = UnityEngine.Random.Range(0,4);
			appliedOffset = Vector3.zero;
			if(offsetDirection != 0) {
				int offsetSign = 1;
				if(UnityEngine.Random.Range(0,2)==1) {
					offsetSign = -1;
				}
				// Direction 1 gives a signed world-y shift. Direction 2 moves along the module's
				// own z and is never signed. Any other case, including 1 or 2 when that axis is
				// zero, combines a signed y with z and converts them through the module's
				// rotation.
				if(offsetDirection==1 && allowedOffset.y!=0.0f) {
					appliedOffset = new Vector3(0, allowedOffset.y*offsetSign, 0);
				}
				else if(offsetDirection==2 && allowedOffset.z!=0.0f) {
					appliedOffset = transform.TransformDirection(new Vector3(0, 0, allowedOffset.z));
				}
				else {
					appliedOffset = transform.TransformDirection(new Vector3(0, allowedOffset.y*offsetSign, allowedOffset.z));
				}
				
				transform.localPosition += appliedOffset;
				
				// The facade is switched on only for a purely upward offset with no z part.
				if(appliedOffset.y>0.0f) {
					if(appliedOffset.z==0.0f) {
						if(offsetFacade!=null) { offsetFacade.SetActive(true); }
					}
				}
			}
		}
		else {
			if(offsetFacade!=null) {offsetFacade.SetActive(false);}
			appliedOffset = Vector3.zero;
		}
	
		// Each hideable object gets its own independent coin flip.
		if(randomlyShowHideableObjects && hideableObjects.Length>0) {
			for(int i=0; i<hideableObjects.Length; i++) {
                if(UnityEngine.Random.Range(0,2)==1) {
                    hideableObjects[i].SetActive(true);
                }
                else {
                    hideableObjects[i].SetActive(false);
                }
			}
		}
		counter++;
	}

	/// <summary>
	/// Marks every point active and empty, so items placed during an earlier use of this pooled
	/// module are forgotten.
	/// </summary>
	public void ActivateAllPoints(PathType typeOfPath = PathType.Generic) {
		foreach(Lane whichLane in laneValues) {
			PointSet oneLaneSet = Points(whichLane, typeOfPath);
			if(oneLaneSet != null) {
				foreach(Point point in oneLaneSet.GetPoints()) {
					if(point != null) {
						point.pointActive = true;
						point.currentItem = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Left and Right return their own sets only when that lane is enabled and built. Every other
	/// request, including a disabled side, returns the center set if it exists, and null otherwise.
	/// </summary>
	public PointSet Points(Lane whichLane, PathType typeOfPath = PathType.Generic) {
		if (whichLane == Lane.Left && leftLane && left != null) { return left.Points(typeOfPath); }
		else if (whichLane == Lane.Right && rightLane && right != null) { return right.Points(typeOfPath); }
		else if (centerLane && center != null) { return center.Points(typeOfPath); }
		else { return null; }
	}
	
	// Bad career choice. From when levels could only be working on center.
	public PointSet Points(PathType typeOfPath = PathType.Generic) {
        // This overload only looks at the center lane, whatever lanes the module has.
        if (centerLane) { return center.Points(typeOfPath); }
		else { return null; }
	}

	// Returns true if something says this module can split.
	public bool BranchingExists() {
		// This is hard-coded to false, so no module reports a branch.
		return false;
	}

	/// <summary>
	/// Collects the direct children of the parent, in hierarchy order. Grandchildren are not
	/// included.
	/// </summary>
	private List<Transform> GetChildren(Transform parent) {
		List<Transform> list = new List<Transform>();
		foreach (Transform t in parent) {
			list.Add(t);
		}
		return list;
	}

	/// <summary>
	/// LightningStrike reads appliedOffset.y to skip strikes on raised modules.
	/// </summary>
	public Vector3 appliedOffset {
		get {return _appliedOffset;}
		set {_appliedOffset = value;}
    }
}

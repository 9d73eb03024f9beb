/*
 * Fills queued level modules with prop layouts. At each prop-path point it picks a layout
 * template, honouring the point's include or exclude name list, and places a pooled copy with
 * random offsets, turns and flips. It then fills each child slot of that copy with a prop whose
 * size matches the slot's scale. Prop sizes are read once in Awake from each bank item's
 * PropLayoutItem, indexed the same way as itemBank. Layouts come from their own Instancer, so they
 * are pooled apart from the props.
 */
using UnityEngine;

using System.Collections.Generic;

public class PropLayoutManager : WorldItemManager {

	public Transform[] layouts;
	public Instancer layoutInstancer;

	/// <summary>
	/// A layout slot's localScale x and y are formatted as "W{x}_H{y}" and parsed into this enum.
	/// For example, a scale of (2, 4) gives W2_H4, so slots must use one of the listed whole-number
	/// pairs.
	/// </summary>
	public enum PropLayoutItemSize { None, W1_H1,
										   W1_H2,
										   			W2_H1,
										   			W2_H2,

										   			W2_H4,
										   W4_H2,
										   W4_H4
	};

	/// <summary>
	/// propSizes[i] is the size of itemBank[i]; CachePropSizes keeps the two in step at Awake.
	/// </summary>
	private PropLayoutItemSize[] propSizes;

	public Vector3 layoutScale = new Vector3(1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Each axis of allowedOffset and allowedRotation is added per layout on a coin flip, either in
    /// full or not at all.
    /// </summary>
    public Vector3 allowedOffset = new Vector3(0f, 0f, 0f);
    public Vector3 allowedRotation = new Vector3(0f, 0f, 180f);
    /// <summary>
    /// Per axis x and y, a coin flip picks this value or layoutScale; the default of -1 mirrors the
    /// layout.
    /// </summary>
    public Vector3 allowedScale = new Vector3(-1f, -1f, 1f);

	public override void Awake() {
		base.Awake();

		layoutInstancer = new Instancer(transform);
		for(int i =0; i<layouts.Length; i++)
			layoutInstancer.CreateObjectPool(layouts[i], 1, true);		

		CachePropSizes();
		// Each prop gets a pool of five, except W4_H4 props, which get four; a size of None gets
		// no pool.
		for(int i =0; i<propSizes.Length; i++) {
			if (propSizes[i] == PropLayoutItemSize.W1_H1)
				CreateObjectPool(itemBank[i], 5);
			else if (propSizes[i] == PropLayoutItemSize.W1_H2 || propSizes[i] == PropLayoutItemSize.W2_H1 || propSizes[i] == PropLayoutItemSize.W2_H2)
				CreateObjectPool(itemBank[i], 5);
			else if (propSizes[i] == PropLayoutItemSize.W2_H4 || propSizes[i] == PropLayoutItemSize.W4_H2)
				CreateObjectPool(itemBank[i], 5);
			else if (propSizes[i] == PropLayoutItemSize.W4_H4)
				CreateObjectPool(itemBank[i], 4);			
		}
	}
	
	// Use this for initialization
	void Start () {
		delayLoading = 0.2f;	
	}

	public override void PopulateNewModule() {

		for (int i=0; i<moduleQueue.Count; i++) {
			LevelModule currentModule = moduleQueue[i];
			Transform parentModule = currentModule.transform;

			PlaceMilestone(currentModule);
			
			//make sure we're populating this manager
			if (!populate || itemBank.Count == 0 )
			    continue;

			int layoutCount = layouts.Length;
			if (layoutCount == 0)
				continue;

			Lane[] allLanes = GetLanes();

			foreach(Lane theLane in allLanes) {
				PointSet ps = currentModule.Points(theLane, PathType.Prop);
				if (ps == null)
					continue;

				Transform[] pts = ps.GetPointTransforms();
				for (int j=0;j<pts.Length; j++ ) {
                    Point pt = ps.GetPoint(j);

                    int layoutIndex = -1;
                    if (pt != null) {
                        if (pt.itemMask == ItemMask.None) {
                            layoutIndex = Random.Range(0, layoutCount);
                        } else if (pt.itemMask == ItemMask.Include) {
                            // Include picks one listed name at random; if no layout has that name,
                            // layoutIndex stays -1 and the point is skipped.
                            string layoutName = pt.itemList[Random.Range(0, pt.itemList.Length)];

                            for (int k = 0; k < layoutCount; k++) {
                                if (layouts[k].name == layoutName) {
                                    layoutIndex = k;
                                    break;
                                }
                            }
                        } else if (pt.itemMask == ItemMask.Exclude) {
                            // Exclude starts at a random layout and steps forward, wrapping, until
                            // it finds a name not in the list. k allows at most layoutCount tries,
                            // so if every layout is excluded the point is skipped. Example: with 3
                            // layouts and a start at 2, the order tried is 2, 0, 1.
                            int k = 0;
                            layoutIndex = Random.Range(0, layoutCount);

                            bool foundLayout = false;
                            while (!foundLayout && k < layoutCount) {
                                foundLayout = true;
                                for (int l = 0; l < pt.itemList.Length; l++) {
                                    if (layouts[layoutIndex].name == pt.itemList[l]) {
                                        foundLayout = false;
                                    }
                                }

                                if (!foundLayout) {
                                    layoutIndex++;
                                    if (layoutIndex >= layoutCount) {
                                        layoutIndex = 0;
                                    }

                                    k++;
                                } else {
                                    break;
                                }
                            }

                            if (!foundLayout) {
                                continue;
                            }
                        } else {
                            // Any other mask value leaves the point empty.
                            continue;
                        }
                    } else {
                        // A point object without a Point component may take any layout.
                        layoutIndex = Random.Range(0, layoutCount);
                    }
			        
			        if (layoutIndex == -1) {
			            continue;
			        }
			        
			        Transform instLayout = layoutInstancer.CreateInstance(layouts[layoutIndex], pts[j].position, pts[j].rotation);                    
                    // When allowedScale is non-zero, the flip step below replaces the x and y set
                    // here.
                    instLayout.localScale = layoutScale;

                    //add slight offsets if we have them

                    if (allowedOffset != Vector3.zero) {
                        // Random.Range(0, 2) on ints returns 0 or 1, so each axis gets either 0 or
                        // the full allowed amount.
                        instLayout.localPosition += new Vector3(Random.Range(0, 2) * allowedOffset.x,
                                                                Random.Range(0, 2) * allowedOffset.y,
                                                                Random.Range(0, 2) * allowedOffset.z);
                    }

                    if (allowedRotation != Vector3.zero) {
                        instLayout.localRotation = Quaternion.Euler(instLayout.localRotation.eulerAngles + new Vector3(Random.Range(0, 2) * allowedRotation.x,
                                                                                                                  Random.Range(0, 2) * allowedRotation.y,
                                                                                                                  Random.Range(0, 2) * allowedRotation.z));
                    }

                    if (allowedScale != Vector3.zero) {
                        // z always keeps layoutScale.z; only x and y can flip.
                        instLayout.localScale = new Vector3(Random.Range(0, 2) == 1 ? allowedScale.x : layoutScale.x,
                                                            Random.Range(0, 2) == 1 ? allowedScale.y : layoutScale.y,
                                                            layoutScale.z);
                    }
			        
			        PropLayoutItemSize sizeCache = PropLayoutItemSize.None;
			        List<int> propTypes = new List<int>();
			        Transform nextProp = null;
			        int rndProp = 0;
			        
			        // Iterating a Transform visits its direct children, which are the layout's
			        // prop slots.
			        foreach (Transform prop in instLayout) {
			            PropLayoutItemSize size = (PropLayoutItemSize) System.Enum.Parse(typeof(PropLayoutItemSize), "W" + prop.localScale.x + "_H" + prop.localScale.y);
			            if ( sizeCache != size || propTypes.Count == 0 ) {
			                // The candidate list is rebuilt when the size changes or runs out, so
			                // consecutive same-size slots take distinct props while any remain.
			                propTypes = GetPropIndexes(size);
			                sizeCache = size;
			            }
			            if ( propTypes.Count == 0 )
			                continue;
			                
			            rndProp = Random.Range(0, propTypes.Count);
                        nextProp = itemBank[propTypes[rndProp]];
			            // Removing the pick prevents repeats until the size runs out;
			            // a size with no props leaves its slot empty.
			            propTypes.RemoveAt(rndProp);
                        
			            if ( nextProp != null )
					        Add(parentModule, nextProp, prop.position, pts[j].rotation);
			                
			        }
			        
					layoutInstancer.Add(instLayout);					
			    }
            }//foreach lane
		}

		moduleQueue.Clear();
	}//PopulateNewModule()

    /// <summary>
    /// Must run after itemBank is filled; every bank item needs a PropLayoutItem component.
    /// </summary>
    void CachePropSizes() {
		propSizes = null;
		propSizes = new PropLayoutItemSize[itemBank.Count];
		for(int i =0; i<itemBank.Count; i++) {
			propSizes[i] = itemBank[i].GetComponent<PropLayoutItem>().size;
		}
	}
	
	/// <summary>
	/// The string overload matches bank items whose names end with the given text, while the enum
	/// overload below uses the cached sizes; both return a random match.
	/// </summary>
	Transform GetRandomProp(string propSize) {
		List<int> indexes = GetPropIndexes(propSize);
		
		Transform nextProp = itemBank[indexes[UnityEngine.Random.Range(0, indexes.Count)]];
		if ( nextProp != null )
			return nextProp;
			
		return null;
	}
	
	Transform GetRandomProp(PropLayoutItemSize propSize) {
		List<int> indexes = GetPropIndexes(propSize);
		
		Transform nextProp = itemBank[indexes[UnityEngine.Random.Range(0, indexes.Count)]];
		if (nextProp != null )
			return nextProp;
		return null;
	}
	
	/// <summary>
	/// Returns the bank indexes whose cached size matches; an empty list makes the caller leave the
	/// slot empty.
	/// </summary>
	List<int> GetPropIndexes(PropLayoutItemSize propSize) {
		List<int> indexes = new List<int>();
		
		for(int i =0; i<propSizes.Length; i++) {
			if (propSizes[i] == propSize)
				indexes.Add(i);
		}
		
		return indexes;
	}
	
	List<int> GetPropIndexes(string propSize) {
		List<int> indexes = new List<int>();
		
		for(int i =0; i<itemBank.Count; i++) {
			if (itemBank[i].name.EndsWith(propSize)) 
				indexes.Add(i);
		}
		
		return indexes;
	}	
}

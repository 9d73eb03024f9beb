/*
 * Builds and streams a track of prefab modules for a Unity scene, keeping a sliding window of
 * active modules that are chained end to end through hook transforms. A bit array, read from a
 * texture's alpha or filled at random, decides for each load count whether the next module should
 * be an obstacle. GetNextModule then applies tiling, gap and per-screen limits, and
 * QueueNextModule stores the choice in nextModule. Start pre-instantiates pools of deactivated
 * modules, and LoadModule reuses them by name prefix before instantiating. MoveToNextModule drives
 * the window during play: it loads at the back, handles a finite level's end module and unloads
 * from the front back into the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class LevelBuilder : Singlet<LevelBuilder> 
{
	// Editor use only
	public bool testMode = false;
	
	// Original playfield parameters
	public float ceilingHeight = 20f;
	/// <summary>
	/// Replaced by the module set's value whenever SetLevelSet accepts an index; it caps the active
	/// window in MoveToNextModule and sets how many modules LoadFirstModules and Reset load.
	/// </summary>
	public int modulesOnScreen = 8;
	/// <summary>
	/// Obstacles per road module as a ratio: 1 gives about half obstacles, 3 about three in four,
	/// 0.25 about one in five, and 0 none; see SetObstacleRatio.
	/// </summary>
	public float obstacleRatio = 1f;
	
	// Custom parameters
	public List<LevelModuleSet> moduleSets = new List<LevelModuleSet>();	
	
	public Transform startModule;
	public Transform endModule;
	public Texture2D levelImage;
	public int totalModules = 0;
	/// <summary>
	/// When above zero, each load whose next count is a multiple of this value asks for an obstacle
	/// whatever the bit array says; 0 turns this off.
	/// </summary>
	public int forceObstacleEveryNth = 0;
	
	/// <summary>
	/// Counts modules loaded through LoadModule, starting from startModuleIndex; it indexes the
	/// obstacle bit array and milestoneIDs, and a finite level compares it against totalModules.
	/// Modules that InsertModuleAtStart prepends are not counted unless the window was empty.
	/// </summary>
	public int modulesLoaded = 0;
	public bool allowObstacleTiling = false;
	public float offsetModuleFrequency = 0.0f;
	public int levelModuleSet = 0; 
	/// <summary>
	/// Point at the current module set's lists after SetLevelSet; GetNextModule and
	/// LoadModule(bool) pick from them at random.
	/// </summary>
	public List<Transform> roadModules;
	public List<Transform> obstacleModules;
    /// <summary>
    /// Ordered from front (index 0, unloaded first) to back (the last loaded, whose hooks place the
    /// next module).
    /// </summary>
    public List<Transform> activeModules = new List<Transform>();
	/// <summary>
	/// Pool of deactivated instances; LoadModule and InsertModuleAtStart take the first entry whose
	/// name starts with the wanted prefab's name, which matches because Unity names instances after
	/// their prefab with a "(Clone)" suffix.
	/// </summary>
	public List<Transform> inactiveModules = new List<Transform>();
	/// <summary>
	/// Loads requested by MoveToNextModule while loading is paused, replayed by UnPauseLoading.
	/// </summary>
	public int modulesToLoad = 0;
	public bool loadingPaused = false;
	public bool doneLoading = false;
    public float trackLength = 0.0f;
	public float deathPlane = -20f;
	/// <summary>
	/// Offsets the load counter so a level can begin partway into the bit array and the milestone
	/// table.
	/// </summary>
	public int startModuleIndex = 0;
	
	/// <summary>
	/// Parallel to milestones: a milestone is queued when modulesLoaded equals an entry here, and
	/// that entry's position picks the milestone transform.
	/// </summary>
	[HideInInspector] public List<int> milestoneIDs = new List<int>();
	[HideInInspector] public List<Transform> milestones = new List<Transform>();
	
	private Transform lastLoadedModule;
	private LevelModule lastLoadedLevelModule;
	private Transform nextModule;
	/// <summary>
	/// True while freshly pooled instances still wait a frame to be deactivated; LoadFirstModules
	/// waits for it to clear, and SetLevelSet skips its events while it is set.
	/// </summary>
	[HideInInspector] public bool pooling = false;
	/// <summary>
	/// Instances created so far per prefab, so repeated pool requests only top up the difference.
	/// </summary>
	public Dictionary<Transform, int> pooledModules = new Dictionary<Transform, int>();
	
	// To read the PNG map
	private BitArray bitArray;
	
	public Action OnFirstModulesLoaded;
	public Action<int> OnLevelSetChanged;
	public Action<LevelModule> OnModuleLoaded;
	public Action<int> OnModuleUnloaded;
	public Action<float> OnCeilingChange;
	
	/// <summary>
	/// Extra modules to load after a set switch enlarges the window;
	/// LoadAdditionalModulesOnSetLevel consumes it.
	/// </summary>
	int additionalModulesToLoad;
	
	
	/// <summary>
	/// The bit array must exist before loading starts, since IsNextModuleObstacle reads it for each
	/// queued module.
	/// </summary>
	void Awake () {
		trackLength = 0;
		
		if (levelImage != null) {
			BitmapToBitArray();
		} else {
            // For now make it a random map
		    RandomBitArray(1024+4);
		}
		
		// Applies the inspector's set index before pooling and loading read roadModules,
		// obstacleModules and modulesOnScreen.
		SetLevelSet(levelModuleSet);
		modulesLoaded = startModuleIndex;
	}

    /// <summary>
    /// Pool sizes per set: each road prefab gets modulesOnScreen+1 instances and each obstacle
    /// prefab ceil(obstacleRatio*modulesOnScreen+1), e.g. 9 and 9 for 8 on screen at ratio 1, or 9
    /// and 5 at ratio 0.5. Prefabs shared by several sets are only topped up to the largest
    /// request.
    /// </summary>
    void Start () {
        // this creates the object pools
		for (int i=0; i<moduleSets.Count; i++) {
			for (int j=0; j<moduleSets[i].roadModules.Count; j++) {
				CreateObjectPool(moduleSets[i].roadModules[j], moduleSets[i].modulesOnScreen+1);	
			}
			for (int j=0; j<moduleSets[i].obstacleModules.Count; j++) {
				CreateObjectPool(moduleSets[i].obstacleModules[j], (int)(Mathf.CeilToInt(obstacleRatio * moduleSets[i].modulesOnScreen + 1)));	
			}
		}
		for (int j=0; j<milestones.Count; j++) {
			CreateObjectPool(milestones[j], 1);	
		}
		// The end module is pooled only for finite levels.
		if (endModule!=null && (totalModules > 0)){
			CreateObjectPool(endModule, 1);
		}

        // Loading runs as a coroutine so it can wait out the one-frame delayed deactivation that
        // CreateObjectPool schedules.
        StartCoroutine(LoadFirstModules());
    }

    /// <summary>
    /// Waits frame by frame until pooling has finished and the game state reports the level loaded,
    /// then starts from startModule if one is set. modulesOnScreen is reread on each pass, so a set
    /// switch during this loop changes how many modules are loaded.
    /// </summary>
    public IEnumerator LoadFirstModules() {
        while (pooling || !GameState.Instance.levelLoaded) {
            yield return null;
        }
        if (startModule != null) {
            nextModule = startModule;
        } else {
            QueueNextModule();
        }
		
		int i = 0;
		while (i < modulesOnScreen) {
			LoadModule();
			i++;
		}
        if (OnFirstModulesLoaded != null) {
            OnFirstModulesLoaded.Invoke();
        }
    }

    void OnDisable() {
        CancelInvoke();
    }

    /// <summary>
    /// Indexes at or past the set count are ignored. When the level is already loaded and the new
    /// set shows more modules, the difference is queued: going from 8 to 10 on screen loads 2 more
    /// at the next OnModuleLoaded, which for a switch made inside LoadModule is that same load.
    /// </summary>
    public void SetLevelSet(int index) {
        if (index >= moduleSets.Count) {
            return;
        }
        
        levelModuleSet = index;
        roadModules = moduleSets[index].roadModules;
        obstacleModules = moduleSets[index].obstacleModules;
        int prevModulesOnScreen = modulesOnScreen;
        modulesOnScreen = moduleSets[index].modulesOnScreen;

        if (!pooling) {

            if (OnLevelSetChanged != null) {
                OnLevelSetChanged.Invoke(index);
            }

            // already loaded in or set level during load (from save etc)...
            if (GameState.Instance.levelLoaded) {
                int unloaded = modulesOnScreen - prevModulesOnScreen;
                if (unloaded > 0) {
                    additionalModulesToLoad = unloaded;
                    OnModuleLoaded += LoadAdditionalModulesOnSetLevel;
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribes before loading because LoadModules fires OnModuleLoaded again, which would
    /// otherwise re-enter this handler.
    /// </summary>
    void LoadAdditionalModulesOnSetLevel(LevelModule module = null) {
        OnModuleLoaded -= LoadAdditionalModulesOnSetLevel;
        LoadModules(additionalModulesToLoad);
        additionalModulesToLoad = 0;
    }

    /// <summary>
    /// Restores the current set's ceiling and tells listeners.
    /// </summary>
    public void ResetCeilingHeight() {
        ceilingHeight = currentModuleSet.ceilingHeight;
        if (OnCeilingChange != null) {
            OnCeilingChange.Invoke(ceilingHeight);
        }
    }

    /// <summary>
    /// One bit per pixel in row-major order starting at the bottom row, set where alpha is nonzero;
    /// GetPixel needs the texture to be readable.
    /// </summary>
    void BitmapToBitArray()
    {
	    int w = levelImage.width;
        int h = levelImage.height;
        bitArray = new BitArray(w * h);

	    for (int y = 0; y < h; y++)
	    {
		    for (int x = 0; x < w; x++)
		    {
                bitArray[(y * w) + x] = System.Convert.ToBoolean(levelImage.GetPixel(x, y).a);
			}
		}
	}

    /// <summary>
    /// A finite level gets exactly totalModules bits and an endless one maxBits; SetObstacleRatio
    /// then fills the full length.
    /// </summary>
    void RandomBitArray(int maxBits = 1028)
    {
        if (totalModules > 0) {
            bitArray = new BitArray(totalModules);
        } else {
            bitArray = new BitArray(maxBits);
        }
        SetObstacleRatio(obstacleRatio);
    }

    /// <summary>
    /// A missing or inverted range falls back to totalModules, or to the array length in an endless
    /// level, and nothing happens if startIndex lies past both.
    /// </summary>
    public void SetObstacleRatio(float ratio = 1, int startIndex = 0, int endIndex = 0)
    {
        if (endIndex <= 0 || (startIndex >= endIndex)) {
            if (totalModules > startIndex) {
                endIndex = totalModules;
            } else if (bitArray.Length > startIndex) {
                endIndex = bitArray.Length;
            } else {
                return;
            }
        }

        int tween = 0;
        obstacleRatio = ratio;

        // Integer Random.Range excludes its maximum, so rolls run 0 to tween-1 and a bit is clear
        // with chance 1/tween: ratio 3 gives tween 4, about three obstacles per road.
        if (obstacleRatio >= 1) {
            tween = (int)obstacleRatio + 1;
            for (int i=startIndex; i<endIndex; i++) {
                if ((int)UnityEngine.Random.Range(0, tween) == 0) {
				    bitArray[i] = false;
					} else {
				    bitArray[i] = true;
				    }
            }
        } else if (obstacleRatio == 0) {
            for (int i=startIndex; i<endIndex; i++) {
				bitArray[i] = false;
			}
        } else {
            // Below 1 the inverse is used: ratio 0.25 gives tween 5, and a bit is set only on a
            // roll of 1, so about one obstacle in five.
            tween = (int)(1/obstacleRatio)+1;
            for (int i=startIndex; i<endIndex; i++) {
                if ((int)UnityEngine.Random.Range(0, tween) == 1) {
					bitArray[i] = true;
				} else {
					bitArray[i] = false;
				}
			}
        }
    }


    // Since there is no roof or wall to the track, we need to rely on hooks
    // to properly align the next module when choosing roof or wall panels.
	public void AlignLastModule(string which="") 
    {
        // Needs at least two active modules; moves the newest onto the matching hook of the one
        // before it.
        int last = activeModules.Count;
        AlignTwoModules(last-2, last-1, which);
	}

    /// <summary>
    /// Matches hook names case-insensitively against "hook" plus the suffix, so "" or null selects
    /// "hook" and "Left" selects "hookleft"; only hooks set in the module's hook fields are
    /// searched, and if several match, the last one wins.
    /// </summary>
    public void AlignTwoModules(int firstIndex, int secondIndex, string which="")
    {
        if (which != null) {
            which = which.ToLower();
        }

        Transform [] hooks = GetAllHooks(activeModules[firstIndex]);
		foreach (Transform hook in hooks)
		{
            if (hook.name.ToLower() == "hook"+which)
            {
                activeModules[secondIndex].position = hook.position;
                activeModules[secondIndex].rotation = hook.rotation;
            }
        }
	}

	/// <summary>
	/// Returns the new instances, or null when count is not positive or the prefab already has that
	/// many. Example: 5 pooled and 9 requested creates 4 and records 9.
	/// </summary>
	public Transform [] CreateObjectPool(Transform obj, int count=1, bool delayDeactivate=true) {
		
		if (count <= 0) {
			return null;	
		}
		
		if (pooledModules.ContainsKey(obj)) {
			int qty = pooledModules[obj];
			if (qty < count) {
				count -= qty; //add only how many we need to fullfill the request
			} else {
				return null; //already satisfied
			}
			// update count
			pooledModules[obj] += count;
		} else {
			// add it
			pooledModules.Add(obj, count);
		}
		
		// Set before instantiating so LoadFirstModules keeps waiting; with delayed deactivation
		// the first instance stays active for a frame and the coroutine clears the flag, otherwise
		// it clears at once.
		pooling = true;
		Transform[] pool = new Transform[count];
		for (int i = 0; i < count; i++) {
			pool[i] = InstantiateModule(obj, new Vector3(0, 0, 10), Quaternion.identity); //put them behind the track before deactivating
			// Each instance joins the inactive pool immediately, including the one whose
			// deactivation is delayed.
			inactiveModules.Add(pool[i]);
		}
		
		if (delayDeactivate) {
			StartCoroutine(DeactivateModules(pool[0]));
			for (int i = 1; i < pool.Length; i++) {
				pool[i].gameObject.SetActive(false);
			}
		} else {
			for (int i = 0; i < count; i++) {
				pool[i].gameObject.SetActive(false);
			}
			pooling = false;
		}
		return pool;
	}
	
	/// <summary>
	/// Deactivates a whole batch one frame later and clears pooling.
	/// </summary>
	IEnumerator DeactivateModules(Transform [] objs) {
		// workaround for building terrain prototypes so user can use the OMA editor
		yield return null; 
		int i = 0;
		while (i < objs.Length) {
			objs[i].gameObject.SetActive(false);
			i++;
		}
		pooling = false;
	}
	
	/// <summary>
	/// Single-instance form used by CreateObjectPool.
	/// </summary>
	IEnumerator DeactivateModules(Transform objs) {
		// workaround for building terrain prototypes so user can use the OMA editor
		yield return null; 
		objs.gameObject.SetActive(false);
		pooling = false;
	}
	
	
	/// <summary>
	/// Recursively walks every descendant, reading the main and lightmap texture widths of each
	/// child's shared material; the root's own renderer is not visited.
	/// </summary>
	public void CacheTextures(Transform obj) {
		MeshRenderer meshRenderer = null;
		foreach (Transform child in obj) {
			meshRenderer = child.GetComponent<MeshRenderer>();
			if (meshRenderer != null) {
				Material mat = meshRenderer.sharedMaterial;
				if (mat != null) {
					if (mat.mainTexture != null) {
						int width = mat.mainTexture.width;
						// do something - this will cache the texture
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log(mat.mainTexture.name + " width: " + width);
                        }
                    }       
					
					if (mat.HasProperty("_LightMap") && mat.GetTexture("_LightMap")!=null) {
						int width = mat.GetTexture("_LightMap").width;
						// do something - this will cache the texture
                        if (Debug.isDebugBuild) 
                        {
                            Debug.Log(mat.GetTexture("_LightMap").name + " width: " + width);
                        }
                    }
				}
			}
			meshRenderer = null;
			CacheTextures(child);
		}
	}
	
	/// <summary>
	/// Clamps the request to what remains in a finite level: with totalModules 50 and 48 loaded, a
	/// request for 5 becomes 2. Stops early once doneLoading is set or the limit is reached.
	/// </summary>
	public void LoadModules(int count) {
		if (totalModules != 0) {
			if (modulesLoaded > totalModules) {
				return;
			}
			count = Mathf.Min(count, totalModules - modulesLoaded);
		}

		if (count <= 0) {
			return; 
		}
		
		for (int i=0; i<count; i++) {
			if (doneLoading) {
				break;	
			}
			if (modulesLoaded == totalModules) {
				nextModule = endModule;
			}
			LoadModule();
			if ((totalModules != 0) && (modulesLoaded >= totalModules)) {
				break;	
			}
		}
	}
	
	/// <summary>
	/// Overrides the queued module: for a road, up to 10 random road picks are tried to find one
	/// not flagged as an obstacle, and the last pick is kept if none is found.
	/// </summary>
	public void LoadModule(bool loadObstacle) {
		if (loadObstacle == false) {
			int i = 0;
			while (i < 10) {
				nextModule = this.roadModules[UnityEngine.Random.Range(0, this.roadModules.Count)];
				if (nextModule.GetComponent<LevelModule>().obstacle == false) {
					break;	
				}
				i++;
			}
		} else {
			nextModule = this.obstacleModules[UnityEngine.Random.Range(0, this.obstacleModules.Count)];
		}
		LoadModule();
	}

	/// <summary>
	/// Places nextModule at each hook of the newest active module, reusing a pooled instance with a
	/// matching name or instantiating one; with no active modules it goes at the origin. If the
	/// newest module has no hooks, the track ends and nothing is loaded.
	/// </summary>
	public void LoadModule() {
		bool createNewModule = true;

		int last = activeModules.Count;
        if (last > 0) {
            Transform[] hooks = GetAllHooks(activeModules[last-1]);
            if (hooks.Length == 0) {
                return;
            }
            foreach (Transform hook in hooks) {
                createNewModule = true;
                for (int i = 0; i < inactiveModules.Count; i++) {
                    if (inactiveModules[i].name.StartsWith(nextModule.name, StringComparison.Ordinal)) {
                        lastLoadedModule = inactiveModules[i];
                        // Hook world position and rotation are written as local values, which
                        // agree while pooled instances have no parent.
                        lastLoadedModule.localPosition = hook.position;
                        lastLoadedModule.localRotation = hook.rotation;
                        lastLoadedModule.gameObject.SetActive(true);
                        createNewModule = false;
                        inactiveModules.RemoveAt(i);
                        break;
                    }
                }

                if (createNewModule) {
                    lastLoadedModule = InstantiateModule(nextModule, hook.position, hook.rotation); 
                }
            }
        } else {
            lastLoadedModule = InstantiateModule(nextModule, Vector3.zero, Quaternion.identity);
        }

        // Order matters: record the module, count it, add its length, apply any set switch, then
        // queue the next one, so the next pick already uses the new set's lists and the new count.
        lastLoadedLevelModule = lastLoadedModule.GetComponent<LevelModule>();

        activeModules.Add(lastLoadedModule);
        modulesLoaded++;
        if (lastLoadedLevelModule.hook != null) {
            // Track length grows by the main hook's local z, the module's length along its own
            // axis.
            trackLength += lastLoadedLevelModule.hook.localPosition.z;
        }

        if (lastLoadedLevelModule.moduleSetSwitch && lastLoadedLevelModule.moduleSetNumber != levelModuleSet) {
            SetLevelSet(lastLoadedLevelModule.moduleSetNumber);
        }
	    QueueNextModule();

        if (OnModuleLoaded != null) {
            OnModuleLoaded.Invoke(lastLoadedLevelModule);
        }
    }
	
	public Transform InstantiateModule(Transform obj, Vector3 pos = default(Vector3), Quaternion rot = default(Quaternion)) {
		// Instantiate copies the prefab's active state, so an inactive prefab is switched on here.
		Transform mod = Instantiate(obj, pos, rot) as Transform;
		if (!mod.gameObject.activeSelf) {
			mod.gameObject.SetActive(true);
		}
		return mod;
	}

    /// <summary>
    /// A milestone due at the current count takes precedence over the random pick.
    /// </summary>
    private void QueueNextModule() {
        if (IsNextModuleMilestone()) {
		    nextModule = milestones[milestoneIDs.IndexOf(modulesLoaded)];
        } else {
            nextModule = GetNextModule();
        }
    }

    /// <summary>
    /// Compares by name prefix, so a "(Clone)" instance counts as its prefab; both lastLoadedModule
    /// and nextModule must be set.
    /// </summary>
    public bool IsNextModuleSame() {
        if (lastLoadedModule.name.StartsWith(nextModule.name, StringComparison.Ordinal)) {
            return true;
        }
        return false;
    }

	/// <summary>
	/// The obstacle request comes from the bit array or forceObstacleEveryNth: with N of 5 and 4
	/// loaded, (4+1)%5 is 0, so an obstacle is wanted. It is granted only after the first module,
	/// when obstacles exist and the last module is not a set switch, and back-to-back obstacles
	/// become road unless allowObstacleTiling.
	/// </summary>
	private Transform GetNextModule() {
		Transform module;
		int index = 0;
        int obsTotal = obstacleModules.Count;
		bool nextMustBeObstacle = IsNextModuleObstacle();
        if (forceObstacleEveryNth > 0) {
            if ((modulesLoaded+1) % forceObstacleEveryNth == 0) {
                nextMustBeObstacle = true;
            }
        }
        
        // prevent too many tiles of the same type above the player
		if (nextMustBeObstacle && (modulesLoaded > 0) && (obsTotal > 0) && !IsCurrentModuleModuleSetSwitch()) {
			if (allowObstacleTiling || IsCurrentModuleObstacle() == false) {
                index = UnityEngine.Random.Range(0, obsTotal);
				module = obstacleModules[index];
			} else {
                index = UnityEngine.Random.Range(0, roadModules.Count);
				module = roadModules[index];
			}
		} else {
            index = UnityEngine.Random.Range(0, roadModules.Count);
			module = roadModules[index];
		}
		LevelModule lvlMod = module.GetComponent<LevelModule>();

        // A module barred after the previous one is replaced by a random road module without
        // further checks.
        if (lastLoadedModule != null && !IsAllowedAfterModule(lvlMod, lastLoadedModule)) {
            return roadModules[UnityEngine.Random.Range(0, roadModules.Count)];
        }

        // Spacing rule: with only one obstacle type, a wanted obstacle falls back to road at once.
        // Otherwise the last minTileGap active modules are scanned, e.g. a gap of 2 with 6 active
        // checks indexes 5 and 4, and a name match swaps in a random road module.
        if (lvlMod.minTileGap > 0 || (lvlMod.maxNumberOnScreen > 0 && ModuleCount(module.name) >= lvlMod.maxNumberOnScreen)) {
			if (nextMustBeObstacle && (obsTotal == 1)) {
				return roadModules[UnityEngine.Random.Range(0, roadModules.Count)];
			}
            int index2 = activeModules.Count;
            if (index2 >= lvlMod.minTileGap) {
				for (int i = 1; i <= lvlMod.minTileGap; i++) {
					if (activeModules[index2-i].name.StartsWith(module.name, StringComparison.Ordinal)) {
						module = roadModules[UnityEngine.Random.Range(0, roadModules.Count)];						
						break;
					}
				}
			}
		}
		return module;
	}
	
	/// <summary>
	/// Counts active instances whose names start with the prefab name.
	/// </summary>
	public int ModuleCount(string moduleName) {
        int total = 0;
        for (int i = 0; i < activeModules.Count; i++) {
            if (activeModules[i].name.StartsWith(moduleName, StringComparison.Ordinal)) {
                total++;
            }
        }
		return total;
	}

	/// <summary>
	/// Counts past the array length wrap around: with 1028 bits, count 1030 reads bit 2.
	/// </summary>
	public bool IsNextModuleObstacle()
    {
		if (bitArray.Length <= modulesLoaded)
        {
			return bitArray[modulesLoaded % bitArray.Length];
		} else {
			return bitArray[modulesLoaded];
		}
	}

    public bool IsModuleObstacle(int index) {
        if (bitArray.Length <= index)
        {
            return bitArray[index % bitArray.Length];
        }
        else
        {
            return bitArray[index];
        }
    }
	
	/// <summary>
	/// False before anything is loaded.
	/// </summary>
	public bool IsCurrentModuleObstacle() {
        if (lastLoadedLevelModule != null) {
		    return lastLoadedLevelModule.obstacle;
        }
        return false;
    }

    public bool IsCurrentModuleModuleSetSwitch()
    {
        if (lastLoadedLevelModule != null) {
            return lastLoadedLevelModule.moduleSetSwitch;
        }
        return false;
    }
	
	/// <summary>
	/// Indexes past the end read as road.
	/// </summary>
	public bool IsActiveModuleObstacle(int index) {
        if (index >= activeModules.Count) {
            return false;	
        }
		return activeModules[index].GetComponent<LevelModule>().obstacle;
	}
	
	/// <summary>
	/// Returns -1 when every active module is an obstacle or none are active.
	/// </summary>
	public int GetFirstActiveRoadModule() {
		for (int i = 0; i < activeModules.Count; i++) {
			if (IsActiveModuleObstacle(i) == false) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Also false when the slot holds null, so an empty milestone entry leaves the random pick in
	/// place.
	/// </summary>
	public bool IsNextModuleMilestone() {
		if (milestoneIDs.Contains(modulesLoaded) && (milestones[milestoneIDs.IndexOf(modulesLoaded)] != null)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Prepends a module so that its first hook (the main hook if set) lands on the current front
	/// module's position and both face the same way: a hook at local z 10 puts the new module 10
	/// units behind along that forward. Prepended modules neither raise modulesLoaded nor fire
	/// OnModuleLoaded, unless the window is empty and this falls back to LoadModule.
	/// </summary>
	public void InsertModuleAtStart(Transform module) {
		Transform firstModule = null;
		bool createNewModule = true;

		int total = activeModules.Count;
        if (total > 0) {
            Vector3 pos = activeModules[0].position;
            Vector3 rot = activeModules[0].forward;
            for (int i = 0; i < inactiveModules.Count; i++) {
                if (inactiveModules[i].name.StartsWith(module.name, StringComparison.Ordinal)) {
                    firstModule = inactiveModules[i];
                    firstModule.gameObject.SetActive(true);
                    createNewModule = false;
                    inactiveModules.Remove(inactiveModules[i]);
                    break;
                }
            }
            if (createNewModule) {
                firstModule = InstantiateModule(module);
            }

            firstModule.forward = rot;

            Transform[] hooks = GetAllHooks(firstModule);
            // The inserted module needs at least one hook.
            Vector3 newPos = firstModule.TransformDirection(hooks[0].localPosition);
            firstModule.localPosition = pos - newPos;
            LevelModule lvl = firstModule.GetComponent<LevelModule>();
        } else {
            nextModule = module;
            LoadModule();
            return;
        }

        activeModules.Insert(0, firstModule);
    }

    /// <summary>
    /// Uses the first road prefab of the set that the current front module records as previous.
    /// </summary>
    public void InsertRoadModuleAtStart()
    {
        LevelModule lvlModule = activeModules[0].GetComponent<LevelModule>();
        InsertModuleAtStart(moduleSets[lvlModule.previousModuleSetNumber].roadModules[0]);
    }
	
	public void UnloadFirstModule() {
        UnloadModule(0);
	}

    public LevelModule Modules(int index)
    {
        if (index >= activeModules.Count)
        {
            return null;
        }
        return activeModules[index].GetComponent<LevelModule>();
    }

    /// <summary>
    /// Out-of-range indexes are ignored; deactivated modules return to the pool for reuse, and
    /// removals at the front post a notification separate from the others.
    /// </summary>
    public void UnloadModule(int moduleNumber) {
        if (moduleNumber >= activeModules.Count) {
            return;
        }
        activeModules[moduleNumber].gameObject.SetActive(false);
        inactiveModules.Add(activeModules[moduleNumber]);
        activeModules.RemoveAt(moduleNumber);

        if (moduleNumber == 0)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "FirstModuleUnloaded");
        }
        else
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "ModuleUnloaded");
        }

        if (OnModuleUnloaded != null)
        {
            OnModuleUnloaded.Invoke(moduleNumber);
        }
    }

    public bool IsModuleLast(int index) {
		if (activeModules.Count-1 == index) {
			return true;
		}
		return false;
	}

	
	/// <summary>
	/// While paused, loads are only counted and the front still unloads. Otherwise a finite level
	/// keeps loading until totalModules, then loads the end module once and sets doneLoading, after
	/// which an obstacle at the front is swapped for a road module. With 8 on screen and 8 active,
	/// one module is loaded and the front unloaded, keeping 8.
	/// </summary>
	public void MoveToNextModule(float unloadWaitTime = 0) {
		if (loadingPaused == true) {
			modulesToLoad++;
			UnloadFirstModule();
		} else {
			if ((totalModules == 0) || (modulesLoaded < totalModules)) {
				if (activeModules.Count <= modulesOnScreen) {
					LoadModule();
				}
			} else if (doneLoading == false) {
				if ((endModule != null) && (nextModule != endModule)) {
					nextModule = endModule;
					LoadModule();
				}
				doneLoading = true;
			} else if (IsActiveModuleObstacle(0)) {
				//Insert a road section to clean up the final obstacle...
				UnloadFirstModule();
				InsertModuleAtStart(moduleSets[levelModuleSet].roadModules[0]);
			}
			if ((doneLoading == true) || (activeModules.Count > modulesOnScreen)) {
				if (unloadWaitTime > 0) {
					// CancelInvoke in OnDisable drops this delayed unload if the object is
					// disabled first.
					Invoke("UnloadFirstModule", unloadWaitTime);
				} else {
					UnloadFirstModule();
				}
			}
		}
	}
	
	public void PauseLoading() {
		loadingPaused = true;
	}
	
	/// <summary>
	/// Replays the deferred loads; a corner module pauses loading again, and the rest stay in
	/// modulesToLoad for the next call.
	/// </summary>
	public void UnPauseLoading() {
		loadingPaused = false;
		for (int i = modulesToLoad, j = 0; j < i; j++) {
			if (loadingPaused == true) {
				break;
			}
			LoadModule();
			if (lastLoadedLevelModule.corner) {
				PauseLoading();
			}
			modulesToLoad--;
		}
	}

    public Transform GetLastActiveModule() {
        int totalCount = activeModules.Count;
        if (totalCount > 0) {
            return GetActiveModule(totalCount-1);
        }
        return null;
    }

    public Transform GetLastInactiveModule() {
        int totalCount = inactiveModules.Count;
        if (totalCount > 0) {
            return GetInactiveModule(totalCount - 1);
        }
        return null;
    }

    public Transform GetInactiveModule(int index) {
        if (index >= inactiveModules.Count) {
            return null;
        }
        return inactiveModules[index];
    }

    public Transform GetActiveModule(int index) {
        if (index >= activeModules.Count) {
            return null;
        }
        return activeModules[index];
    }

    public LevelModule GetActiveLevelModule(int index) {
        Transform module = GetActiveModule(index);
        if (module != null) {
            return module.GetComponent<LevelModule>();
        }
        return null;
    }

	public Transform GetLastLoadedModule() {
		return lastLoadedModule;
    }

    public int GetActiveModuleIndex(Transform module) {
        for (int i=0; i<activeModules.Count; i++) {
            if (activeModules[i] == module) {
                return i;
            }
        }
        return -1;
    }
	

	/// <summary>
	/// Unloads from back to front so indexes stay valid during removal, then loads a fresh window
	/// from the queued module; modulesLoaded and trackLength keep counting.
	/// </summary>
	public void Reset()    
	{
		for (int i = activeModules.Count-1; i >= 0; i--) {
			UnloadModule(i);
		}
		for (int i = 0; i < this.modulesOnScreen; i++) {
			LoadModule();
		}
    }

    public int Count
    {
        get { return activeModules.Count; }
    }

    public LevelModuleSet currentModuleSet {
        get { return moduleSets[levelModuleSet]; }
    }

    /// <summary>
    /// Collects the main, left and right hooks in that order and skips unset ones, so the array has
    /// 0 to 3 entries.
    /// </summary>
    Transform[] GetAllHooks(Transform module) 
    {
		int totalHooks = 0;
        Transform hook = module.GetComponent<LevelModule>().hook;
		if (hook != null) {
			totalHooks++;
		}
        Transform hookLeft = module.GetComponent<LevelModule>().hookLeft;
		if (hookLeft != null) {
			totalHooks++;
		}
        Transform hookRight = module.GetComponent<LevelModule>().hookRight;
		if (hookRight != null) {
			totalHooks++;
		}
		
		Transform[] hooks = new Transform[totalHooks];
        totalHooks = 0;
		if (hook != null) {
			hooks[totalHooks] = hook;
			totalHooks++;
		}
		if (hookLeft != null) {
			hooks[totalHooks] = hookLeft;
			totalHooks++;
		}
		if (hookRight != null) {
			hooks[totalHooks] = hookRight;
			totalHooks++;
		}
		
		return hooks;
	}

    /// <summary>
    /// Any non-positive totalModules means endless.
    /// </summary>
    public bool IsEndless
    {
        get
        {
            if (totalModules <= 0) 
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A null list allows everything; otherwise the previous instance is rejected when its name
    /// starts with any listed prefab's name.
    /// </summary>
    public bool IsAllowedAfterModule(LevelModule module, Transform previousModule)
    {
        if (module.doNotTileAfter == null) {
            // allways allowed
            return true;
        }

        for(int i=0; i<module.doNotTileAfter.Length; i++) {
            if (previousModule.name.StartsWith(module.doNotTileAfter[i].name, StringComparison.Ordinal))
            {
                // no no no pal
                return false;
            }
        }

        return true;
    }
}

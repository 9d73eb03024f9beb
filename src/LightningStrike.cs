/*
 * Responds to OnLightning by striking its module when the player is the right time away.
 * StrikeAtDistance checks the conditions, and Strike hides and shows objects, shakes the camera,
 * and plays thunder and then debris 1.9 s later. Reset undoes this. It runs on enable, and after a
 * strike on OnRespawn or OnMinigameEnd, which are observed only while a strike is in effect.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class LightningStrike : MonoBehaviour {
    public GameObject[] objsToHide;
    public GameObject[] objsToShow;
    public Point[] pointsToCheck;
    public Point[] pointsToCheckWhenReversed;
    public bool createNewInstaces;
    public float delay;

    public float triggerTimeMin=1f;
    public float triggerTimeMax=2f;
    protected Transform transform;
    public LevelModule levelModule;

    private CharacterMotor playerMotor;
    private bool triggered;
    private CameraShake camShake;

    private LevelBuilder levelBuilder;

    private void Start() {
        transform = gameObject.transform;
        levelBuilder = LevelBuilder.Instance;
        playerMotor = GameState.Instance.playerMotor;
        GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
        if(cam != null){
            camShake = cam.GetComponent<CameraShake>();
        }
        if(levelModule==null) {
            levelModule = GetComponent<LevelModule>();
        }
        
        NotificationCenter.DefaultCenter.AddObserver(this, "OnLightning");
    }

    private void OnEnable() {
        Reset();
    }

    private void OnDisable() {
        CancelInvoke();
    }

    private void OnLightning() {
        // Nothing happens once this module has struck or the level has ended. A positive delay
        // postpones the check.
        if(!triggered && !GameState.Instance.levelEnded)
            if(delay>0) {
                Invoke("StrikeAtDistance", delay);
            }
            else {
                StrikeAtDistance();
            }
    }

    public void StrikeAtDistance() {
        float dstTime = playerMotor.GetDistanceTime(transform, false);
        // A strike needs the player's time to reach this object to be within [min, max]. With the
        // defaults of 1–2 s, values of 0.5 or 3 return.
        if(dstTime>triggerTimeMax || dstTime<triggerTimeMin) { return; }

        // depending on direction, limit final trigger to points on previous module
        int active = levelBuilder.GetActiveModuleIndex(levelModule.transform);
		// A reversed module needs every pointsToCheckWhenReversed point to be empty. It then
		// checks the module at index+1, but only when it is neither the first nor the last entry.
		// That neighbor must not be an obstacle or raised.
		if(levelModule.reversed) {
            for(int i=0; i<pointsToCheckWhenReversed.Length; i++) {
			    if(!pointsToCheckWhenReversed[i].pointActive) { return; }
		    }
            active++;

            if(active>0 && active<levelBuilder.activeModules.Count-1) {
                LevelModule previousModule = levelBuilder.GetActiveLevelModule(active);
                if(previousModule.obstacle || previousModule.appliedOffset.y>0.0f) { return; }
            }
        }
        else {
            // A non-reversed module must not be raised itself. The module at index-1, when that
            // index is above 0, must not be a reversed module with its own LightningStrike. Every
            // point in pointsToCheck must also be empty.
            if(levelModule.appliedOffset.y>0.0f ) { return; }
            active--;
            if(active>0) {
                LevelModule previousModule = levelBuilder.GetActiveLevelModule(active);
                if (previousModule.reversed && previousModule.GetComponent<LightningStrike>() != null) { return; }
            }

            for(int i=0; i<pointsToCheck.Length; i++) {
                if(!pointsToCheck[i].pointActive) { return; }
            }
        }

        Strike();
    }

    public void Strike() {
        for(int i=0; i<objsToHide.Length; i++) {
            objsToHide[i].SetActive(false);
        }
        for(int i=0; i<objsToShow.Length; i++) {
            if(createNewInstaces) {
                // When instancing is on, each prefab entry is replaced by a new instance under the
                // mesh, or under this object, keeping its local transform, with its rotation
                // cleared.
                objsToShow[i] = (GameObject)Instantiate(objsToShow[i]);
                Transform tr = objsToShow[i].transform;
                if(levelModule.reversableObject != null) {
                    tr.SetParent(levelModule.reversableObject, false);
                }
                else {
                    tr.SetParent(transform, false);
                }
                tr.localRotation=Quaternion.identity;
            }
            else {
                objsToShow[i].SetActive(true);
            }
        }

        if(camShake!=null) { camShake.Shake(.3f, 0.001f); }
        Invoke("ChimneyDown", 1.9f);

        float randPitch = Random.Range(0.9f, 1.1f);
        MasterAudio.PlaySound3DAndForget("thunder", transform, false, 1f, randPitch);

        triggered = true;

        // Instancing happens only once. After that, Reset and later strikes toggle the same
        // instances.
        createNewInstaces = false;
        // These observers exist only while a strike is in effect, and Reset removes them.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnMinigameEnd");
    }

    private void ChimneyDown() {
        if(camShake!=null) { camShake.Shake(1.5f, 0.05f); }
        float randPitch = Random.Range(0.9f, 1.0f);
        MasterAudio.PlaySound3DAndForget("debris", transform, false, 1f, randPitch);
    }

    private void OnRespawn() {
        if(triggered) {
            Reset();
        }
    }

    private void OnMinigameEnd() {
        if(triggered) {
            Reset();
        }
    }

    private void Reset() {
        for(int i=0; i<objsToHide.Length; i++) {
            objsToHide[i].SetActive(true);
        }
        // The objects to show are hidden here only when they are scene objects or instances that
        // have already been made, not prefabs.
        if(!createNewInstaces) {
            for(int i=0; i<objsToShow.Length; i++) {
                objsToShow[i].SetActive(false);
            }
        }
        if(triggered) {
            NotificationCenter.DefaultCenter.RemoveObserver(this, "OnRespawn");
            NotificationCenter.DefaultCenter.RemoveObserver(this, "OnMinigameEnd");
        }
        triggered = false;
    }
}

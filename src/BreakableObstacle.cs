/*
 * Tracks health for an obstacle that weapons or other callers damage, and swaps its visuals when
 * it breaks. TakeDamage subtracts weapon damage, or zeroes health when no weapon is given, and at
 * zero calls BreakObject, schedules the score popup and updates play stats. BreakObject moves the
 * object to layer 16, shows or spawns replacement objects, hides others, plays the break sound and
 * raises OnBreak. OnEnable restores health, layer and the hidden objects' recorded states so the
 * object can be enabled and broken again, while OnDisable deactivates shown pieces that are not
 * prefabs still waiting to be instantiated.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class BreakableObstacle : MonoBehaviour
{
    public CameraShake cameraShake;
    /// <summary>
    /// Seconds AllowPlayerThrough keeps the object on layer 16 before restoring its original layer.
    /// </summary>
    protected float inactiveTime = 1.5f;	
	public float shakeStrength = 1;
    public float shakeDecay = 0.25f;
    public int weaponTargetWeight = 1;
    public int scorePoints = 50;
    public int startHealth = 1;
    public int health = 1;
    public bool instanceObjsToShow = true;
    public int creditAmount = 1;
    public GameObject targetObject;
    public bool golden;
	public bool broken = false;
	public bool damaged = false;
    public GameObject[] objsToShow;
    public GameObject[] objsToHide;
    public string masterBreakSound;
    public Renderer mainMesh;
	/// <summary>
	/// Bit mask of weapon kinds that can lower health; a weapon whose type bits are not all set
	/// here deals no damage.
	/// </summary>
	[EnumFlag]
	public WeaponType weaponTypes;
    public string playStatCredit;

	protected float timer;
	protected float animatorSpeed;
    /// <summary>
    /// Field of playStats named by playStatCredit, looked up once in Awake; TakeDamage reads and
    /// writes it as a ushort.
    /// </summary>
    protected FieldInfo fieldInfo;
    /// <summary>
    /// Active state of each objsToHide entry as found in Awake, reapplied by OnEnable.
    /// </summary>
    protected bool[] hideInitStates;
	protected int originalLayer;	
	protected CharacterMotor player;
    protected Transform transform;
    public Action OnBreak;


	protected virtual void Awake()
	{
		transform = gameObject.transform;
		originalLayer = gameObject.layer;
		player = Singlet<GameState>.Instance.playerMotor;
		
		if(cameraShake == null && Camera.main != null)
			cameraShake = Camera.main.GetComponent<CameraShake>();

        // turn off initial stuff
        if (!instanceObjsToShow)
        {
            // When replacements are not instantiated, objsToShow holds scene objects that start
            // hidden and are reused on every break.
            for (int i = 0; i < objsToShow.Length; i++)
                objsToShow[i].SetActive(false);
        }

        // record hide objects initial states
        hideInitStates = new bool[objsToHide.Length];
        for (int i = 0; i < objsToHide.Length; i++)
            hideInitStates[i] = objsToHide[i].activeSelf;

        // set stat reference
        if (!string.IsNullOrEmpty(playStatCredit))
            fieldInfo = Singlet<GameState>.Instance.playStats.GetType().GetField(playStatCredit);
    }

    public void BreakObject()
    {
        gameObject.layer = 16; // ExplodedObstacle layer

        if (objsToShow.Length > 0)
        {
            // The first break with instancing on replaces each prefab entry with a spawned copy at
            // this pose, then clears the flag so later breaks reposition and reactivate those
            // copies instead of spawning more.
            if (instanceObjsToShow)
            {
                for (int i = 0; i < objsToShow.Length; i++)
                    objsToShow[i] = (GameObject)Instantiate(objsToShow[i], transform.position, transform.rotation);

                instanceObjsToShow = false;
            }
            else
            {
                for (int i = 0; i < objsToShow.Length; i++)
                {
                    var obj = objsToShow[i].transform;

                    obj.position = transform.position;
                    obj.rotation = transform.rotation;

                    objsToShow[i].SetActive(true);
                }
            }
        }

        if (objsToHide.Length > 0)
        {
            for (int i = 0; i < objsToHide.Length; i++)
                objsToHide[i].SetActive(false);
        }

        if (!string.IsNullOrEmpty(masterBreakSound))
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget(masterBreakSound, transform);

        broken = true;

        if (OnBreak != null)
            OnBreak();
    }

	public virtual void TakeDamage(WeaponTrigger wt = null)
	{
        // camera shake
        if (cameraShake != null)
			cameraShake.Shake(shakeStrength, shakeDecay);

        if (wt != null)
        {
            // # of hits
            if ((weaponTypes & wt.weaponType) == wt.weaponType)
                health -= wt.damageAmount;
        }
        else
            health = 0;
		
		// broken is not checked here, so every hit that leaves health at zero or below runs this
		// branch again.
		if(health <= 0)
		{
			BreakObject();		
			
			if(scorePoints > 0)
				Invoke("GrantScorePoints", 0.3f);
			
			if(!string.IsNullOrEmpty(playStatCredit))
			{
				// The stat field must hold a ushort for this unboxing cast to succeed; the sum is
				// cast back to ushort, so totals past 65535 wrap around.
				ushort fieldInt = (ushort)fieldInfo.GetValue(Singlet<GameState>.Instance.playStats);
				fieldInfo.SetValue(Singlet<GameState>.Instance.playStats, (ushort)(fieldInt + creditAmount));
			}

            // Kills by Flyer weapons also count as synced takedowns, and golden obstacles count
            // toward goldenEnemies.
            if (wt != null && wt.weaponType == WeaponType.Flyer)
				++Singlet<GameState>.Instance.playStats.syncedTakeDowns;
				
			if(golden)
				++Singlet<GameState>.Instance.playStats.goldenEnemies;
		}
        else
			damaged = true;
	}
		
	// IEnumerator func to to keep track of the amount of time the player can move through this target. Default back to the default layer once the counter is up	
	protected virtual IEnumerator AllowPlayerThrough() 
	{
        gameObject.layer = 16; // ExplodedObstacle layer
        
        // The timer adds scaled frame time, so a reduced timeScale such as FramePause's lengthens
        // the pass-through window in real time; timer is reset only after the loop ends.
        while (timer < inactiveTime)
        {
            timer += Time.deltaTime;
            yield return null;
		}
		
		gameObject.layer = originalLayer;
		timer = 0;
	}

    /// <summary>
    /// Needs Awake to have filled originalLayer and hideInitStates; damaged is not reset here.
    /// </summary>
    protected virtual void OnEnable()
    {
		broken = false;
        gameObject.layer = originalLayer;
		health = startHealth;

        for (int i = 0; i < objsToHide.Length; i++)
            objsToHide[i].SetActive(hideInitStates[i]);
    }

    protected virtual void OnDisable()
    {
		// Only non-instanced pieces are hidden, which after the first instancing break includes
		// the spawned copies; the null check skips entries whose objects were destroyed.
		if(!instanceObjsToShow)
		{
        	for (int i = 0; i < objsToShow.Length; i++)
			{
				if(objsToShow[i] != null)
					objsToShow[i].SetActive(false);
			}
		}
    }

    // ***** Slows the time scale to pause on a frame. FrameUnPause sets it back to default time so objects run at normal speed ********			
	protected virtual void FramePause(float time = 0.1f)
	{
		Time.timeScale = .1f;
		// modify the physics updates so game running at 10% speed doesn't lose any physics data
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}
		
	protected virtual void FrameUnPause()
	{
        Time.timeScale = 1;
        // 0.02 is the base fixed step, so scale 1 gives a 0.02-second physics step and scale 0.1
        // gives 0.002.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}

    protected virtual void GrantScorePoints()
    {
        // Builds a screen-anchored popup such as "+50" for the default scorePoints, then adds the
        // same amount to the game score.
        GameMessage gm = new GameMessage();
        gm.text = "+" + scorePoints;
        gm.creationAt = GameMessageAnchor.Screen;
        gm.anchorPoint = GameMessageAnchor.Screen;
        gm.screenPosition = ScreenPosition.Middle;
        gm.creationAtPoint = new Vector3(0, 0.1f, 0);
        gm.duration = 1;
        gm.textColor = new Color(0.38f, 0.95f, 1);
        gm.textCharacterSize = 0.045f;
        gm.moveOffset = new Vector3(-0.5f, 1, 0);
        Singlet<GameMessageManager>.Instance.DisplayMessage(gm);

        Singlet<GameState>.Instance.AddScore(scorePoints);
    }
}

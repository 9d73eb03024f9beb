/*
 * Releases a line of pre-spawned falling crystals in the player's current lane, one every
 * releaseInterval seconds, when the player enters. Awake clones crystalSet count times as
 * children. Activate shifts them sideways to the player's lane and spaces them forward. A static
 * counter caps running chains across all instances. When a chain fires in the center lane, it
 * blocks activation for 1.25 s and then subscribes Deactivate to OnActivate, so the next
 * activation that raises OnActivate stops it.
 */
using UnityEngine;
using System.Collections;

public class CrystalChainTrigger : ObstacleTrigger
{
    public FallingCrystalSet crystalSet;
    public int count = 10;
    public float releaseInterval = 0.1f;
    public float startOffset = 0f;
    public float forwardOffset = 0f;
    public bool usePlayerSpeed = true;

    [HideInInspector]
    public int currentLane;

    /// <summary>
    /// Shared by every instance; Activate raises it, and it is lowered when a chain finishes, is
    /// deactivated, or is disabled while on screen.
    /// </summary>
    public static int instancesOnScreen = 0;
    public static int maximumInstancesOnScreen = 2;
    
    private FallingCrystalSet[] crystalSets;
    private float xOffset;
    private CameraShake camShake;

    private Obstacle obstacle;
    private bool onScreen;

    protected override void Awake()
    {
        // Without a prefab, no crystals are cloned and crystalSets stays null.
        if (crystalSet != null)
        {
            camShake = Camera.main.GetComponent<CameraShake>();

            crystalSets = new FallingCrystalSet[count];
            Transform t = transform;
            for (int i = 0; i < count; i++)
            {
                crystalSets[i] = (FallingCrystalSet)Instantiate(crystalSet);
                // With worldPositionStays false, the clone keeps its local transform, so the
                // localPosition set in Activate is relative to this trigger.
                crystalSets[i].transform.SetParent(t, false);

                crystalSets[i].camShake = camShake;
            }
        }

        if (obstacle == null)
        {
            obstacle = GetComponentInParent<Obstacle>();
        }

        // Each time the obstacle initialises, HandleOnInit aligns its rotation with its parent
        // module.
        obstacle.OnInit += new System.Action(HandleOnInit);
        playerMotor = Singlet<GameState>.Instance.playerMotor; 
    }

    void OnEnable()
    {
        triggered = false;
    }

    void OnTriggerEnter()
    {
        if (!triggered && canActivate && instancesOnScreen < maximumInstancesOnScreen)
        {
            StartCoroutine(Activate());
            triggered = true;
        }
    }

    /// <summary>
    /// If the 1.25 s block is still pending, it is ended early so canActivate and the Deactivate
    /// subscription are restored. A chain still on screen also gives back its slot in the static
    /// counter.
    /// </summary>
    void OnDisable()
    {
        if (IsInvoking("AllowActivate"))
        {
            CancelInvoke();
            AllowActivate();
        }
        if (onScreen)
        {
            if(currentLane == (int)Lane.Center)
            {
                OnActivate -= new System.Action(Deactivate);
                canActivate = true;
            }
            instancesOnScreen--;
            onScreen = false;
        }
    }

    private IEnumerator Activate()
    {
        currentLane = playerMotor.currentLane;
        // Sideways offset in lane widths from the obstacle's own lane; for example, player lane 1,
        // obstacle lane 0 and laneWidth 2.5 give an xOffset of 2.5.
        xOffset = (float)(currentLane - (int)obstacle.lane) * playerMotor.laneWidth;
        instancesOnScreen++;
        onScreen = true;

        // Raising OnActivate calls every subscribed Deactivate, which stops chains that fired
        // earlier in the center lane and have passed their block.
        if (OnActivate != null) OnActivate();

        if (currentLane == (int)Lane.Center)
        {
            canActivate = false;
            Invoke("AllowActivate", 1.25f);
        }

        // Speed sampled at the previous release. If the player's speed has fallen below it outside
        // the tutorial, the loop stops early and cancels any MultiLaneTutorialTrigger invokes on
        // this object.
        float speed = playerMotor.speed;

        for (int i = 0; i < crystalSets.Length; i++)
        {
            if (usePlayerSpeed)
            {
                //when the train reaches the end it'll suddenly speed up to the match the crystals, which can be bad!
                //this will allow the crystals to still hit the player and not throw off the timing of the level.
                if (speed > playerMotor.speed && !Singlet<GameState>.Instance.tutorial.playing)
                {
                    MultiLaneTutorialTrigger tutTrigger = GetComponent<MultiLaneTutorialTrigger>();
                    if (tutTrigger != null)
                    {
                        tutTrigger.CancelInvoke();
                    }
                    break;
                }

                // Spacing example: speed 20, count 10, interval 0.1 and startOffset 0 give a dist
                // of 20 and a forwardOffset of 3.5 units between crystals.
                float dist = (playerMotor.speed * count * releaseInterval) - startOffset;
                forwardOffset = (dist * 1.75f) / count;
            }

            //position and release the crystal
            crystalSets[i].transform.localPosition = new Vector3(xOffset, 0f, startOffset + (i * forwardOffset));
            crystalSets[i].Release();
        
            speed = playerMotor.speed;

            // On the fourth release, the player's lookback toward the chain's lane plays.
            if (i == 3)
            {
                playerMotor.PlayLookback((Lane)currentLane);
            }

            yield return Yielders.Get(releaseInterval);
        }

        // If the center block has already ended, the Deactivate subscription added by
        // AllowActivate is dropped because the chain is finished.
        if (canActivate && currentLane == (int)Lane.Center)
        {
            OnActivate -= new System.Action(Deactivate);
        }

        instancesOnScreen--;
        onScreen = false;
    }

    private void HandleOnInit()
    {
        obstacle.transform.rotation = obstacle.parentModule.rotation;
    }

    private void AllowActivate()
    {
        canActivate = true;
        OnActivate += new System.Action(Deactivate);
    }

    //only needs to be called for lane 0!
    public void Deactivate()
    {
        if(currentLane == (int)Lane.Center)
        {
            if (canActivate)
            {
                OnActivate -= new System.Action(Deactivate);
            }
        }
       
        StopAllCoroutines();
        instancesOnScreen--;
        onScreen = false;
    }
}

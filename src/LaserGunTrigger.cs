/*
 * A laser gun obstacle that appears in the player's lane, charges, then fires a beam for duration
 * seconds. Entry starts Activate, which shifts the laser group and raycaster to the player's lane,
 * plays the appear animation and sounds, shows the glow and then the beam, and keeps the beam
 * length matched to the player's distance. The raycaster runs only while the beam is on and the
 * player shares its lane; every hit deals damage and moves a reused flash to the hit point. A
 * static counter caps concurrent guns, and center-lane activations hold off for 1.5 s before
 * subscribing Deactivate to OnActivate.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(Obstacle))]
[RequireComponent(typeof(RaycastEveryFrame))]
public class LaserGunTrigger : ObstacleTrigger
{
    public float duration = 3f;
    public float appearDelay = 0f;
    public float shootDelay = 0f;

    public GameObject laserGlow;
    public GameObject laserBeam;
    public Transform laserGroup;
    public Obstacle obstacle;
    public RaycastEveryFrame raycaster;
    public Animator animator;

    /// <summary>
    /// Shared by every gun; OnRespawn resets it to 0 for all of them.
    /// </summary>
    public static int instancesOnScreen = 0;
    public static int maximumInstancesOnScreen = 2;

    private LaserBeamBuilder beamBuilder;
    private bool isActive = false;
    private GameObject fx;

    private int currentLane;
    private bool onScreen;

    /// <summary>
    /// Set in Awake; it hides the inherited transform property inside this class.
    /// </summary>
    public Transform transform;
    
    protected override void Awake()
    {
        transform = gameObject.transform;
        playerMotor = Singlet<GameState>.Instance.playerMotor; 

        if (obstacle == null)
        {
            obstacle = GetComponent<Obstacle>();
        }

        if (raycaster == null)
        {
            raycaster = GetComponent<RaycastEveryFrame>();
        }

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (laserGroup == null)
        {
            laserGroup = transform.GetChild(0);
        }

        beamBuilder = laserBeam.GetComponent<LaserBeamBuilder>();

        raycaster.OnCollision += new System.Action(OnCollisionHandler);
        obstacle.OnInit += new System.Action(OnInitHandler);
        NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");

        // One flash effect is instantiated per gun and reused for every hit.
        fx = (GameObject)Instantiate(Resources.Load("FX/laserHitFlashFX"));
    }

    void OnEnable()
    {
        triggered = false;
        raycaster.enabled = false;
        laserBeam.SetActive(false);
        laserGlow.SetActive(false);
        fx.SetActive(false);
    }

    /// <summary>
    /// Lane-change handling is dropped, a pending hold-off is ended early, and a gun on screen
    /// gives back its counter slot.
    /// </summary>
    void OnDisable()
    {
        playerMotor.OnChangeLane -= new System.Action(OnChangeLaneHandler);
        raycaster.enabled = false;

        if (IsInvoking("AllowActivate"))
        {
            CancelInvoke();
            AllowActivate();
        }
        if (onScreen)
        {
            if (currentLane == (int)Lane.Center)
            {
                OnActivate -= new System.Action(Deactivate);
                canActivate = true;
            }
            instancesOnScreen--;
            onScreen = false;
        }
    }

    void OnTriggerEnter()
    {
        // No firing while the player is dead or not running, or during the center-lane hold-off.
        if (triggered || playerMotor.state.dead || !playerMotor.state.running || !canActivate)
        {
            return;
        }

        // At the cap, triggered stays false, so a later entry can still start the gun.
        if (instancesOnScreen < maximumInstancesOnScreen)
        {
            StartCoroutine(Activate());
            triggered = true;
        }
    }

    void OnInitHandler()
    {
        transform.rotation = obstacle.parentModule.transform.rotation;
    }

    /// <summary>
    /// Raycasting only while the beam is on and the player is in the lane the gun took aim at.
    /// </summary>
    void OnChangeLaneHandler()
    {
        if (isActive && playerMotor.currentLane == currentLane)
        {
            raycaster.enabled = true;
        }
        else
        {
            raycaster.enabled = false;
        }
    }

    void OnCollisionHandler()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("laserCut", playerMotor.transform);

        // When TakeDamage reports the player defeated, the gun stops listening to lane changes and
        // raycasting, so no further hits land.
        bool isDefeated = playerMotor.TakeDamage("laserGun", 1f);
        fx.transform.position = raycaster.hitInfo.point;
        fx.SetActive(true);

        if (isDefeated)
        {
            playerMotor.OnChangeLane -= new System.Action(OnChangeLaneHandler);
            raycaster.enabled = false;
        }
    }

    public IEnumerator Activate()
    {
        if (appearDelay > 0f)
        {
            yield return Yielders.Get(appearDelay);
        }

        // Counted only after appearDelay, so a gun still waiting does not use a slot.
        instancesOnScreen++;
        onScreen = true;

        currentLane = playerMotor.currentLane;
        // Example: player lane 2, obstacle lane 1 and laneWidth 3 give posX 3; the raycaster gets
        // the same offset so its rays start at the shifted laser.
        float posX = (float)(currentLane - (int)obstacle.lane) * playerMotor.laneWidth;

        laserGroup.localPosition = new Vector3(posX, 0f, 0f);
        raycaster.positionOffset.x = posX;

        animator.SetBool(HashIDs.appear, true);
        Vector3 loc = transform.position + raycaster.positionOffset;
        MasterAudio.PlaySound3DAtVector3AndForget("laserGun", loc, 1f, null, 0f, "laserGunAppear");

        playerMotor.PlayLookback(obstacle.lane);

        if (OnActivate != null) OnActivate();
        if (currentLane == (int)Lane.Center)
        {
            canActivate = false;
            Invoke("AllowActivate", 1.5f);
        }

        // The three waits add to shootDelay: with shootDelay 2, the glow shows at 1.25 s, the fire
        // sound plays at 1.5 s and the beam appears at 2 s.
        yield return Yielders.Get(shootDelay - 0.75f);

        laserGlow.SetActive(true);

        yield return Yielders.Get(0.25f);
        MasterAudio.PlaySound3DAtVector3AndForget("laserGun", loc, 1f, null, 0f, "laserGun");

        yield return Yielders.Get(0.5f);

        // The beam length is measured from the gun's position as it fires.
        Vector3 pos = transform.position;

        float elapsedTime = 0f;
        float nextCheckTime = 0f;
        // Time the player takes to cover 2 units; at speed 20 the length is rechecked every 0.1 s.
        float checkEvery = 2f / playerMotor.speed;

        isActive = true;
        laserBeam.SetActive(true);

        AdjustBeamLength(pos);
        // This first 0.1 s wait counts toward duration.
        elapsedTime = 0.1f;
        yield return Yielders.Get(elapsedTime);

        // Subscribed after the first wait and then called once directly, so the raycaster matches
        // the player's current lane immediately.
        playerMotor.OnChangeLane += new System.Action(OnChangeLaneHandler);
        OnChangeLaneHandler();

        MasterAudio.PlaySoundAndForget("laserGun", 1f, null, 0f, "laserGunLoop");

        while (elapsedTime < duration)
        {
            if (elapsedTime > nextCheckTime)
            {
                AdjustBeamLength(pos);
                nextCheckTime = elapsedTime + checkEvery;
            }
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Deactivate();
    }

    /// <summary>
    /// Tears the gun down; it runs at the end of Activate or through OnActivate when another gun
    /// fires.
    /// </summary>
    public void Deactivate()
    {
        if (currentLane == (int)Lane.Center)
        {
            if (canActivate)
            {
                OnActivate -= new System.Action(Deactivate);
            }
        }

        StopAllCoroutines();
        MasterAudio.StopAllOfSound("laserGun");

        isActive = false;
        laserBeam.SetActive(false);
        laserGlow.SetActive(false);

        playerMotor.OnChangeLane -= new System.Action(OnChangeLaneHandler);
        raycaster.enabled = false;

        animator.SetBool(HashIDs.appear, false);

        MasterAudio.PlaySoundAndForget("laserGun", 1f, null, 0f, "laserGunExit");

        instancesOnScreen--;
        onScreen = false;
    }

    private void AdjustBeamLength(Vector3 pos)
    {
        // Length is the player's distance plus half the speed; for example, distance 30 at speed
        // 20 gives 40.
        float distance = playerMotor.GetDistance(pos) + (playerMotor.speed / 2f);
        raycaster.searchDistance = distance;
        beamBuilder.length = distance;
        beamBuilder.Rebuild();
    }

    /// <summary>
    /// Clears this gun and resets the shared counter for every instance.
    /// </summary>
    private void OnRespawn()
    {
        triggered = false;
        isActive = false;
        laserBeam.SetActive(false);
        laserGlow.SetActive(false);
        instancesOnScreen = 0;
        animator.SetBool(HashIDs.appear, false);
        MasterAudio.StopAllOfSound("laserGun");
    }

    private void OnPlayerDead()
    {
        // A gun still appearing or charging stops too, so it fires no beam after the death.
        StopAllCoroutines();
        if (isActive)
        {
            // The length is recomputed once from a point speed units back along the move
            // direction, then stays fixed because the coroutine is stopped and isActive is
            // cleared.
            AdjustBeamLength(transform.position - (playerMotor.moveDirection) * playerMotor.speed);
            isActive = false;
            raycaster.enabled = false;
            playerMotor.OnChangeLane -= new System.Action(OnChangeLaneHandler);
        }
    }

    /// <summary>
    /// Ends the center-lane hold-off and lets the next OnActivate stop this gun.
    /// </summary>
    private void AllowActivate()
    {
        canActivate = true;
        OnActivate += new System.Action(Deactivate);
    }
}

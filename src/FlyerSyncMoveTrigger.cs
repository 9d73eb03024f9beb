/*
 * Spawns a flyer for a sync move when the player enters, if sync moves are enabled and none is
 * active. The flyer is added through the tagged ObstacleManager to the module two ahead of the
 * player's current one, turned 180° from that module, and set falling under gravity with its
 * collider off. Its entry swoop plays, its SyncMove is switched on, its target mark is hidden, and
 * it is placed behind this trigger. The flag is set on any player entry, so unmet conditions still
 * use the trigger up until it is re-enabled.
 */
using UnityEngine;

public class FlyerSyncMoveTrigger : MonoBehaviour
{
    public Transform flyer;

    private ObstacleManager obstacleManger;
    private CharacterMotor playerMotor;
    private bool triggered = false;
    /// <summary>
    /// Cached in Start; inside this class it hides the inherited transform property.
    /// </summary>
    protected Transform transform;

    void Start()
    {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
        obstacleManger = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
        transform = gameObject.transform;
    }

    void OnEnable()
    {
        triggered = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!triggered)
        {
            if (other.CompareTag("Player"))
            {
                if (playerMotor.state.syncMoveEnabled && !playerMotor.state.syncMoveActive && flyer != null)
                {
                    // Index is the player's current module plus two in activeModules.
                    Transform module = Singlet<LevelBuilder>.Instance.activeModules[playerMotor.currentModuleIndex + 2];
                    if (Debug.isDebugBuild) Debug.Log("Release the Flyer!");
                    
                    Transform go = obstacleManger.Add(
                                        module,
                                        flyer,
                                        Vector3.zero,
                                        Quaternion.Euler(module.rotation.eulerAngles + new Vector3(0, 180f, 0)),
                                        true
                                        );

                    FlyerAnimator flyerAnimator = go.GetComponent<FlyerAnimator>();
                    Rigidbody rb = go.rigidbody;

                    rb.isKinematic = false;
                    rb.useGravity = true;

                    flyerAnimator.animator.applyRootMotion = false;
                    flyerAnimator.animator.Play("syncFlyerEnterSwoop");
                    go.collider.enabled = false;

                    SyncMove syncMove = go.GetComponent<SyncMove>();
                    if (syncMove != null)
                    {
                        syncMove.enabled = true;
                        syncMove.syncMoveActive = true;
                    }

                    flyerAnimator.sliding = true; //hack to make sure targetMarkMesh isn't enabled.
                    flyerAnimator.targetMark.gameObject.SetActive(false);

                    // Placed 5 units opposite this trigger's forward direction.
                    go.position = transform.position - transform.forward * 5f;
                }
                triggered = true;
            }
        }
    }
}

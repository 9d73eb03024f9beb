/*
 * Drives a character's Animator on a menu screen. On enable it fires one of two entry triggers,
 * and in Awake it subscribes to the "StartLevel" and "LevelUpCharacter" notifications. A level-up
 * plays a trigger and an FX after a delay. StartLevel fires the exit trigger and, shortly after,
 * spawns a short-lived prop on a child joint. Any pending delayed calls are cancelled on disable.
 */
using UnityEngine;
using PreviewLabs;

public class CharacterMotorMenu : MonoBehaviour {
	public Animator animator;
	public FXHandler fxHandler;

    AnimatorStateInfo animState;

    void Awake()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (fxHandler == null)
        {
            fxHandler = GetComponent<FXHandler>();
        }
        // Observers are added only if GameState is ready when Awake runs; a component that wakes
        // earlier never subscribes.
        if (GameState.IsReady())
        {
            NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
            NotificationCenter.DefaultCenter.AddObserver(this, "LevelUpCharacter");
        }
    }

    void OnEnable()
    {
        if (GameState.IsReady())
        {
            // The "enterBig" entry is used only when "toMenuFrom" is 0 and "introPlayed" is false
            // or unset; every other case uses the hashed enter trigger.
            if (PreviewLabs.PlayerPrefs.GetInt("toMenuFrom") == 0 && !PreviewLabs.PlayerPrefs.GetBool("introPlayed",false))
            {
                animator.SetTrigger("enterBig");
            }

            else
            {
                animator.SetTrigger(HashIDs.enter);
            }
        }
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void LevelUpCharacter()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Leveling up");            
        }

        // The 1.8 s delay is dropped if the object is disabled first, because OnDisable cancels
        // all invokes.
        Invoke("PlayLevelupAnim", 1.8f);
    }

    public void PlayLevelupAnim()
    {
        animator.SetTrigger("levelup");

        // The FX index is characterLevel + 1, capped at 11. For example, level 4 plays index 5,
        // and levels 10 and above all play index 11.
        if (GameState.Instance.characterLevel >= 10)
        {
            fxHandler.PlayFX(11);
        }

        else
        {
            fxHandler.PlayFX(GameState.Instance.characterLevel + 1);
        }
    }

    public void StartLevel()
    {
        animator.SetTrigger(HashIDs.exit);
        Invoke("AttachReviveProp", 0.17f);            
    }

    public void AttachReviveProp()
    {
        Transform linkJnt = null;
        // The prop is created only when a descendant named "LinkJnt" is found. It starts at that
        // joint's pose.
        if (transform.FindChildRecursive("LinkJnt",out linkJnt))
        {
            // Create Second Chance Revive Prop
            GameObject reviveProp = (GameObject)Instantiate(Resources.Load("Items/reviveProp"), linkJnt.position, linkJnt.rotation);

            reviveProp.GetComponent<TransformConstraint>().driver = linkJnt;

            // Destroy the Revive Prop
            Destroy(reviveProp, 1.25f);
        }
    }
}

/*
 * A collectable star that, when the player's trigger enters it, feeds the shared pickup streak,
 * credits its points to the game state, plays its sound and hides its renderers; a vacuum trigger
 * instead credits the vacuum. Because items are pooled, OnEnable restores the renderers, trail
 * emission and animation that pickup changed, and OnDisable settles the rigidbody and resets
 * MoveToCharacter. DoubleUp can show a collected item again.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PickupItem : WorldItem
{
    public delegate void EventHandler();

    public int pointsWorth = 1;

    public PickupItemType pickupType;
    public bool canDoubleUp = true;
    public Transform[] items;
    public bool wasPickedUp;
    public Animation anim;
    public bool startAnimAtRandomTime;
    public ParticleSystem vfx;
    public ParticleSystem trailVfx;
    public MoveToCharacter moveToCharacter;
    protected AudioSource audio;
    public string audioName = "pickupStar";
    public bool useManagerPitch = true;
    private Renderer[] itemRenderers;
    private bool[] initialRenderStates;
    private float trailVfxRate;

    public event EventHandler PickedUp;

    protected override void Awake()
    {
        base.Awake();

        audio = gameObject.audio;
        itemType = ItemType.Score;

        // Renderers and their starting enabled states are kept in parallel arrays so OnEnable can
        // restore each one after a pickup hid it; with no items both stay null.
        if (items.Length > 0)
        {
            itemRenderers = new Renderer[items.Length];
            initialRenderStates = new bool[items.Length];

            for (int i = 0; i < items.Length; i++)
            {
                itemRenderers[i] = items[i].renderer;
                initialRenderStates[i] = itemRenderers[i].enabled;
            }
        }

        if (vfx == null)
        {
            vfx = GetComponentInChildren<ParticleSystem>();
        }

        if (anim == null)
        {
            anim = animation;
        }

        if (trailVfx != null)
        {
            // The configured emission rate is saved because pickup zeroes it and OnEnable puts it
            // back.
            trailVfxRate = trailVfx.emissionRate;
        }

        if (moveToCharacter == null)
        {
            moveToCharacter = GetComponentInChildren<MoveToCharacter>();
        }
    }

    // Collect the item if it is now within character range
    public void OnTriggerEnter(Collider other)
    {
        // Keeps the same item from being counted twice, for example when a second collider enters
        // before the pool disables it.
        if (this.wasPickedUp) { return; }

        if (other.CompareTag("Player"))
        {
            // Updates the static streak and pitch shared by every pickup before the sound below
            // reads that pitch.
            PickupItemManager.AddToStreak();

            if (vfx != null)
            {
                vfx.Play();
            }

            if (trailVfx != null)
            {
                trailVfxRate = trailVfx.emissionRate;
                trailVfx.emissionRate = 0;
            }

            this.wasPickedUp = true;
            this.ToggleItemRenderers(false);

            Singlet<GameState>.Instance.AddStar(this.pointsWorth);

            if (useManagerPitch)
            {
                // Pitch comes from the streak kept by PickupItemManager, so consecutive pickups
                // sound progressively higher.
                MasterAudio.PlaySound3DAndForget(audioName, transform, false, 1f, PickupItemManager.audioPitch, 0f, null);
            }
            else
            {
                MasterAudio.PlaySound3DAndForget(audioName, transform);
            }

            if (this.PickedUp != null)
            {
                this.PickedUp();
            }
        }
        else if (other.CompareTag("Vacuum"))
        {
            // The vacuum path adds no streak and plays no sound; the points go to the vacuum
            // rather than the game state.
            if (vfx != null)
            {
                vfx.Play();
            }

            this.wasPickedUp = true;
            this.ToggleItemRenderers(false);

            other.GetComponent<Vacuum>().AddStar(this.pointsWorth);

            if (trailVfx != null)
            {
                trailVfxRate = trailVfx.emissionRate;
                trailVfx.emissionRate = 0;
            }

            if (this.PickedUp != null)
            {
                this.PickedUp();
            }
        }
    }

    private void PlaySoundRandomPitch()
    {
        MasterAudio.PlaySound3DAndForget("pickupStar", transform, false, 1f, Random.Range(1.2f, 2f), 0f, null);
    }

    // Required by the objects pool system
    private void OnEnable()
    {
        // Pooled items come back through OnEnable, so everything pickup changed is undone here.
        this.wasPickedUp = false;

        if (itemRenderers != null)
        {
            for (int i = 0; i < itemRenderers.Length; i++)
            {
                itemRenderers[i].enabled = initialRenderStates[i];
            }
        }

        if (audio != null)
        {
            audio.pitch = 1.0f;
        }

        if (trailVfx != null)
        {
            trailVfx.emissionRate = trailVfxRate;
        }

        if (anim != null)
        {
            anim.enabled = true;
            anim.Play(PlayMode.StopAll);

            // Shift the start of the animation to a random point in the cycle of the animation
            if (startAnimAtRandomTime)
            {
                string clipName = CurrentAnimationName();

                if (clipName != null)
                {
                    // A random normalizedTime between 0 and 1 keeps neighbouring items from
                    // animating in lockstep.
                    anim[clipName].normalizedTime = Random.Range(0f, 1f);
                }
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Rigidbody rb = rigidbody;
        if (rb != null)
        {
            // Leaves the rigidbody kinematic and without gravity, ready for the next spawn from
            // the pool.
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        if (moveToCharacter != null)
        {
            moveToCharacter.Reset();
        }
    }

    public void ToggleItemRenderers(bool enable)
    {
        if (itemRenderers != null)
        {
            for (int i = 0; i < itemRenderers.Length; i++)
            {
                itemRenderers[i].enabled = enable;
            }
        }
    }

    public void DoubleUp()
    {
        if (canDoubleUp)
        {
            // Shows the renderers again even if pickup hid them, then plays the multiply clip
            // followed by its queued loop.
            ToggleItemRenderers(true);

            if (anim != null)
            {
                anim.Play("starCoinMultiply", PlayMode.StopAll);
                anim.PlayQueued("starCoinMultiLoop");
            }

            if (vfx != null)
            {
                vfx.Play();
            }

            MasterAudio.PlaySound3DAndForget("starPop", transform, false, 1f, Random.Range(0.9f, 1.2f), 0f, null);
        }
    }

    // Retrieve the first animation name that is playing
    private string CurrentAnimationName()
    {
        // Returns the first state that Animation reports as playing, or null when none is.
        foreach (AnimationState state in anim)
        {
            if (anim.IsPlaying(state.name))
            {
                return state.name;
            }
        }

        return null;
    }

    public void PlayAnimInPlace(string animName)
    {
        // Moves the whole hierarchy to this item's world position before playing, so the clip runs
        // where the item currently sits.
        transform.root.position = transform.position;

        anim.Play(animName, PlayMode.StopAll);
    }
}

/*
 * Each LateUpdate, reads the animator's "footstep" float. On the frame it becomes -1 for a
 * left-flagged component, or 1 for a right-flagged one, it plays a MasterAudio sound at this
 * transform. If a particle system is present, it also moves itself to a fixed side offset and
 * emits five particles. Without an animator it disables itself in Start.
 */
using UnityEngine;

public class FootStepsHandler : MonoBehaviour
{
    public Animator animator;

    public string masterAudioSoundName = string.Empty;

    public bool leftSide = false;
    public bool rightSide = false;

    public ParticleSystem particlefx;

    float lastState;
    float currentState;

    protected Transform thisTransform;

    void Start()
    {
    	thisTransform = transform;
    	
        if (particlefx == null)
        {
            particlefx = GetComponent<ParticleSystem>();
        }

        if (animator == null)
        {
            enabled = false;
        }
    }
    void LateUpdate()
    {
        PlayRandom();
    }

    public void PlayRandom()
    {
        currentState = animator.GetFloat(HashIDs.step);

        // This is an edge test: it fires once when the value reaches exactly -1 and does not fire
        // again while the value stays there. Nearby values such as -0.99 never fire.
        if (leftSide && currentState == -1f && lastState != -1f)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(masterAudioSoundName, thisTransform);

            if (particlefx != null)
            {
                // The sound above played from the previous position; only the particles use this
                // new offset this frame.
                thisTransform.localPosition = new Vector3(-0.2f, 0.05f, 0.2f);
                particlefx.Emit(5);
            }
        }

        else if (rightSide && currentState == 1f && lastState != 1f)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(masterAudioSoundName, thisTransform);

            if (particlefx != null)
            {
                thisTransform.localPosition = new Vector3(0.2f, 0.05f, 0.2f);
                particlefx.Emit(5);
            }
        }

        // This is stored every frame, even when no side matched, so the next edge is measured from
        // this frame's value.
        lastState = currentState;

    }
}

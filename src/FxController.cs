/*
 * Starts and stops a set of particle systems through their emission rate instead of toggling them.
 * Awake records each system's rate. StopFX zeroes the rates, and a coroutine polls every 0.1 s
 * until no particles remain, then deactivates the GameObject. PlayFX restores the recorded rates.
 * The playing flag keeps repeated starts or stops from stacking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FxController : MonoBehaviour {
    
    public ParticleSystem[] particleSystems;
    float[] emissionRates;
    /// <summary>
    /// This starts true, so PlayFX does nothing until a stop has begun. The stop coroutine sets it
    /// false before its first yield.
    /// </summary>
    bool playing = true;

    void Awake()
    {
        emissionRates = new float[particleSystems.Length];

        for (int i = 0; i < particleSystems.Length; i++)
        {
            emissionRates[i] = particleSystems[i].emissionRate;
        }
    }


    void OnDisable()
    {
        // A pending auto-stop is dropped, including when the fade itself deactivates this object.
        CancelInvoke();
    }


    public virtual void PlayFX(bool autoDeactivate = false)
    {
        if (!playing)
        {
            // Cancels a fade in progress, so it cannot deactivate the object after the effect has
            // restarted.
            StopAllCoroutines();

            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].emissionRate = emissionRates[i];

                // This is scheduled once per system, all using system 0's duration. The first
                // StopFX sets playing false at once, so the others do nothing.
                if (autoDeactivate)
                {
                    Invoke("StopFX", particleSystems[0].duration);
                }
            }

            playing = true;
        }
    }

    public virtual void StopFX()
    {
        if (playing)
        {
            StartCoroutine(StoppingFX());
        }
    }

    protected virtual IEnumerator StoppingFX()
    {
        playing = false;

        int particleCount = 0;


        // Stop emitting
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].emissionRate = 0;
            particleCount += particleSystems[i].particleCount;
        }

        // If no particles are alive, the object is deactivated in the same frame the stop began.
        while (particleCount > 0)
        {
            yield return Yielders.Get(0.1f);

            particleCount = 0;

            // Wait for all particles to die
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleCount += particleSystems[i].particleCount;
            }
        }


        // Deactivate this
        gameObject.SetActive(false);
    }

}

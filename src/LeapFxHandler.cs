/*
 * Each time it is enabled, shows the rocket, delays the explosion to 0.05 s before duration, and
 * hides the rocket once duration seconds of frame time have passed. For example, a duration of 1
 * starts the explosion at 0.95 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeapFXHandler : MonoBehaviour {

    public MeshRenderer rocket;
    public ParticleSystem explosion;
    public float duration;

	void OnEnable () {
	
        rocket.enabled = true;
        explosion.startDelay = duration - 0.05f;
        StartCoroutine(DisableRocket());
	}

    IEnumerator DisableRocket()
    {
        float theTime = 0;

        while (theTime < duration)
        {
            theTime += Time.deltaTime;
            yield return null;
        }

        rocket.enabled = false;
    }
}

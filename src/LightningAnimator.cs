/*
 * While lightningActive is set, a coroutine waits a random interval, optionally posts OnLightning
 * for LightningStrike to hear, plays thunder, and brightens the fog along one of three curves for
 * a random duration. It then sets the fog color back.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class LightningAnimator : MonoBehaviour {
    public bool lightningActive;
    public Vector2 frequencyMinMax;
    public Vector2 duration;
    public bool strikeObjects;
    
    public AnimationCurve fogAnim1=AnimationCurve.Linear(1f,1f, 0f,0f);
    public AnimationCurve fogAnim2=AnimationCurve.Linear(1f,1f, 0f,0f);
    public AnimationCurve fogAnim3=AnimationCurve.Linear(1f,1f, 0f,0f);
    
    private Color originalFogColor;
    private AnimationCurve[] fogAnims;

    private void Start() {
        originalFogColor = RenderSettings.fogColor;
        fogAnims = new AnimationCurve[]{fogAnim1,fogAnim2,fogAnim3};

        StartCoroutine(GenerateLightning());
    }

    private IEnumerator GenerateLightning() {
        float timePassed=0f, value=0f;
        while(lightningActive) {
            timePassed=0f;
            // The curve, duration and wait are all drawn before the wait begins.
            int randAnim = Random.Range(0,fogAnims.Length);
            float randDuration = Random.Range(duration.x,duration.y);
            float waitTime = Random.Range(frequencyMinMax.x,frequencyMinMax.y);
            yield return Yielders.Get(waitTime);

            if(strikeObjects) {
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLightning");
            }

            // The base color is read again after the wait, so fog changes made in the meantime are
            // kept.
            originalFogColor = RenderSettings.fogColor;
            // Plays thunder once per flash, with a random volume between 0.25 and 1.
            MasterAudio.PlaySoundAndForget("thunderBG", Random.Range(0.25f, 1f));
            while(timePassed<randDuration) {
                value = fogAnims[randAnim].Evaluate(timePassed);
                // The curve value is added to each color channel and alpha becomes 1. For example,
                // 0.3 on a fog of (0.2,0.2,0.3) gives (0.5,0.5,0.6).
                RenderSettings.fogColor = new Color(originalFogColor.r+value, originalFogColor.g+value, originalFogColor.b+value);
                // Time advances by the frame delta while the loop waits one fixed update per step.
                timePassed+= Time.deltaTime;
                yield return Yielders.FixedUpdate;
            }
            RenderSettings.fogColor = originalFogColor;
        }
    }

    /// <summary>
    /// Starts another GenerateLightning loop alongside any that is already running. It returns at
    /// once if lightningActive is false.
    /// </summary>
    public void Stike() {
        StartCoroutine(GenerateLightning());
    }
}

/*
 * Runs a revive timer that drains a slider from 1 to 0 over seconds, then posts OnReviveExpire
 * through NotificationCenter. Enabling the object restarts the timer and subscribes to OnTap, and
 * each tap moves the elapsed time ahead by tapSeconds. OnRespawn stops the timer without posting.
 * Pausing freezes progress, and if the timer is still paused when time runs out, no expiry is
 * posted.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TouchScript;
using TouchScript.Gestures;

public class ReviveCountdown : MonoBehaviour {
    public Slider slider;
    public float seconds = 1f;
    public float tapSeconds = .1f;
    [HideInInspector]
    public float elapsedTime;
    private bool paused;

    private bool countingDown;

    void Awake() {
        if (slider == null)
            slider = GetComponent<Slider>();

        NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
    }

    void OnEnable() {
        StartCountdown();
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTap");
    }

    private IEnumerator Countdown() {
        if (slider == null)
            yield break;

        elapsedTime = 0f;
        paused = false;
        countingDown = true;

        while (elapsedTime < seconds) {
            if (!paused) {
                // Example: with seconds 1 and 0.25 elapsed, the slider shows 0.75.
                slider.value = 1f - elapsedTime / seconds;
                elapsedTime += Time.deltaTime;
            }
            yield return null;
        }
        countingDown = false;
        // One extra frame passes before the paused check, so a pause set during that frame also
        // blocks expiry.
        yield return null;
        if (!paused)
            ReviveExpire();
    }

    void OnRespawn() {
        NotificationCenter.DefaultCenter.RemoveObserver(this, "OnTap");
        StopAllCoroutines();
        countingDown = false;
    }

    void ReviveExpire() {
        NotificationCenter.DefaultCenter.RemoveObserver(this, "OnTap");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnReviveExpire");
    }

    void OnTap() {
        // Taps shorten the wait even while paused, because they add to elapsedTime directly.
        elapsedTime += tapSeconds;
    }

    public void StartCountdown() {
        // Stopping first keeps at most one Countdown coroutine running.
        StopCountdown();
        StartCoroutine(Countdown());
    }

    public void StopCountdown() {
        StopAllCoroutines();
        countingDown = false;
    }

    public void FinishCountdown() {
        if (!paused) {
            // Setting the elapsed time to the full length ends the running loop at its next check.
            elapsedTime = seconds;
        }
    }

    public void RestartCountdown() {
        StartCountdown();
    }

    public void PauseCountdown() {
        paused = true;
    }

    public void ResumeCountdown() {
        paused = false;
    }

    public bool IsPaused {
        get { return paused; }
        set { paused = value; }
    }

    public bool IsCountingDown {
        get { return countingDown; }
    }
}

/*
 * Animates a UI Text counting from a start value to a play statistic read from the game state,
 * with a sound playing while it counts. The overload with optional arguments finds the stat's type
 * and reads its value as an int. The three-argument overload then stores the range, picks a
 * duration and starts CountUp. When CountUp finishes it shows the end value, stops the sound,
 * calls OnEnd and sets isDone.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class PlayStatDisplay : MonoBehaviour {
    public Text text;
    public string stat;
    public bool isDone;
    public int startVal;
    public float inSecondsPerThousand;

    private int endVal;
    private int currentValue;
    public Action OnEnd;

    void Awake() {
        if (text == null)
            text = GetComponent<Text>();        
    }

    public void SetValue(float time = 0f, int startValue = 0) {
        Type statType = Singlet<GameState>.Instance.playStats.GetStatType(stat);

        if (Debug.isDebugBuild)
            Debug.Log("stat: " + stat + " statType: " + statType.ToString());

        // A stat whose type is not float, ushort, byte or int leaves the end value at the
        // serialized startVal.
        int e = startVal;

        if(statType == typeof(float)) {
            // Float stats are floored, so 12.9 is shown as 12.
            e = Mathf.FloorToInt(Singlet<GameState>.Instance.playStats.GetStat<float>(stat));
        } else if(statType == typeof(ushort)) {
            e = Singlet<GameState>.Instance.playStats.GetStat<ushort>(stat);
        } else if (statType == typeof(byte)) {
            e = Singlet<GameState>.Instance.playStats.GetStat<byte>(stat);
        } else if (statType == typeof(int)) {
            e = Singlet<GameState>.Instance.playStats.GetStat<int>(stat);
        }

        if (Debug.isDebugBuild)
            Debug.Log("endVal: " + endVal.ToString());

        SetValue(time, startValue, e);
    }

    public void SetValue(float time, int startValue, int endValue) {
        isDone = false;
        startVal = startValue;
        endVal = endValue;

        // Ranges under 1000 scale the duration by their size: time 2 and a range of 250 give 0.5
        // seconds, with a floor of 0.1. Ranges of 1000 or more take the full time.
        float total = Mathf.Abs(endVal - startVal);

        if (total < 1000) {
            inSecondsPerThousand = Mathf.Clamp(((time / 1000f) * total), 0.1f, time);
        } else {
            inSecondsPerThousand = time;
        }


        StartCoroutine(CountUp());
    }

    IEnumerator CountUp() {
        MasterAudio.PlaySound("scorePop");

        // A duration of zero skips the animation and shows the end value at once.
        if (inSecondsPerThousand > 0f) {
            float t = 0f;
            int diff = endVal - startVal;

            while (t < 1f && currentValue < endVal) {
                // t rises from 0 to 1 over inSecondsPerThousand seconds, and CeilToInt rounds each
                // step up: a count from 0 to 500 at t 0.25 shows 125.
                currentValue = startVal + Mathf.CeilToInt(diff * t);
                text.text = currentValue.ToString();

                t += Time.deltaTime / inSecondsPerThousand;

                yield return null;
            }
        }
        text.text = endVal.ToString();

        MasterAudio.StopAllOfSound("scorePop");

        if (OnEnd != null) {
            OnEnd();
        }

        isDone = true;
    }

    /// <summary>
    /// Marks the count done and moves startVal to the target, but a running CountUp coroutine keeps
    /// going.
    /// </summary>
    public void StopSetValue() {
        startVal = endVal;
        isDone = true;
    }
}

/*
 * Plays the named clip on the sibling Animation each time the object is enabled, starting it at a
 * chosen or random point.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimPlayer : MonoBehaviour {

    public string animName;

    Animation anim;

    public float normalizedTime = -1;

    void Awake() {
        anim = GetComponent<Animation>();
    }

    void OnEnable() {
        anim.Play(animName);
        // The default of -1, or any value outside 0 to 1, gives a random start phase.
        if (normalizedTime < 0 || normalizedTime > 1) {
            anim[animName].normalizedTime = Random.Range(0, 1f);
        }
        else {
            anim[animName].normalizedTime = normalizedTime;
        }
    }
}

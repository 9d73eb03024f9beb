/*
 * Starts each bird animator at a random point of either its peck or its walk state. When the
 * PlayerDistanceTrigger fires, it plays a pigeon sound and sets each bird's fly bool in turn. It
 * starts from a random bird and waits a random 0–0.2 s between birds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PigeonAnimator : MonoBehaviour
{

    public Animator[] animatorList;

    public PlayerDistanceTrigger distanceTrigger;

    // Use this for initialization
    void Start()
    {
        if (distanceTrigger == null)
        {
            distanceTrigger = GetComponent<PlayerDistanceTrigger>();
        }

        distanceTrigger.Triggered += delegate ()
        {
            StartCoroutine(FlyAway());
        };

        distanceTrigger.StartChecking();


        // Make sure they start off slightly differently
        for (int i = 0; i < animatorList.Length; i++)
        {
            // The integer Range excludes its maximum, so this yields 0 or 1, giving even odds of
            // peck or walk.
            if (Random.Range(0, 2) == 1)
            {
                // The float Range picks a start point anywhere from 0 to 1 of the state, so the
                // birds start out of step.
                animatorList[i].Play(HashIDs.navPeck, 0, Random.Range(0, 1f));
            }

            else
            {
                animatorList[i].Play(HashIDs.navWalk, 0, Random.Range(0, 1f));
            }
        }
    }

    IEnumerator FlyAway()
    {
        int count = animatorList.Length;
        int index = Random.Range(0, count);

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("pigeons", transform, 1, Random.Range(0.8f, 1.2f));

        for (int i = 0; i < count; i++)
        {
            // Wraps the index so each bird is set exactly once. For example, four birds starting
            // at 2 fly in the order 2, 3, 0, 1.
            if (index >= count)
            { 
                index = 0;
            }

            animatorList[index].SetBool(HashIDs.fly, true);

            index++;
            yield return Yielders.Get(Random.Range(0, 0.2f)); // trying to make the birds move out independendtly and not all at once
        }
    }
}

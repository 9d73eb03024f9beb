/*
 * Forces a dodge-down on every entry and blocks jumping for 0.2 s, then stands the player up and
 * allows jumping again. There is no once-only flag, so overlapping entries each start a coroutine
 * that restores jumping when its own 0.2 s ends.
 */
using UnityEngine;
using System.Collections;

public class DodgeDownTrigger : MonoBehaviour
{
    public CharacterMotor playerMotor;

    void Start()
    {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
    }

    void OnTriggerEnter()
    {
        StartCoroutine(Do());
    }

    IEnumerator Do()
    {
        playerMotor.DodgeDown();
        playerMotor.state.jumpEnabled = false;
        if (Debug.isDebugBuild)
        {
            Debug.Log("jumpEnabled : false on enter");
        }

        yield return Yielders.Get(.2f);

        playerMotor.StandUp();
        playerMotor.state.jumpEnabled = true;
        if (Debug.isDebugBuild)
        {
            Debug.Log("jumpEnabled : true on exit");
        }
    }
}

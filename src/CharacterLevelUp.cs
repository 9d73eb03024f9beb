/*
 * Levels up the character when this object's VisibilityToggler finishes. Enabling subscribes to
 * the toggler's end event, and the handler unsubscribes before calling GameState.LevelUpCharacter,
 * so each enable yields at most one level-up.
 */
using UnityEngine;

public class CharacterLevelUp : MonoBehaviour {

    GameObject goTouch;
    VisibilityToggler toggler;

    /// <summary>
    /// Each enable leaves exactly one handler, and only a finished toggle removes it again.
    /// </summary>
    void OnEnable()
    {
        if (toggler == null)
        {
            toggler = GetComponent<VisibilityToggler>();
        }
        if(goTouch == null)
        {
            goTouch = GameObject.FindGameObjectWithTag("UserInputManager");
        }
        if (toggler != null)
        {
            // Removing a handler that is not subscribed does nothing in C#, so this is harmless on
            // the first enable.
            toggler.OnEnd -= HandleOnEnd;
            toggler.OnEnd += HandleOnEnd;
        }
    }

    void HandleOnEnd()
    {
        toggler.OnEnd -= HandleOnEnd;
        GameState.Instance.LevelUpCharacter();
    }

    void OnDisable()
    {
    }

    void DisableTouch()
    {
        toggler.OnEnd += EnableTouch;
        if (goTouch != null)
        {
            goTouch.SetActive(false);
        }
    }

    void EnableTouch()
    {
        toggler.OnEnd -= EnableTouch;
        if (goTouch != null)
        {
            goTouch.SetActive(true);
        }
    }
}

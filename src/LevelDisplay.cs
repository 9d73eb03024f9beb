/*
 * Writes the lowercased localized level label and the active level ID into the attached Text once,
 * at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelDisplay : MonoBehaviour
{
    private Text text;

    private void Start()
    {
        text = GetComponent<Text>();
        text.text = string.Format("{0} {1}", GameStrings.Get("CHARLEVEL").ToLower(), Singlet<GameState>.Instance.activeLevelID.ToString());
    }
}

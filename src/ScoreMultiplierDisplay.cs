/*
 * Shows the saved score multiplier, read from the PreviewLabs.PlayerPrefs key scoreMultiplier with
 * a default of 1, as x followed by the number on a Text3D, a UI Text or both. While levelingUp is
 * set, it shows the value one higher. The display refreshes on enable, and objects with a UI Text
 * also refresh and play a splash effect on the LevelUpCharacterComplete notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMultiplierDisplay : MonoBehaviour {
    public Text3D text3D;
    public Text text;
    public bool levelingUp;

    private int multiplier;

    void Awake() {
        if (text3D == null)
            text3D = GetComponent<Text3D>();
        if (text == null)
            text = GetComponent<Text>();

        if (text != null)
            NotificationCenter.DefaultCenter.AddObserver(this, "LevelUpCharacterComplete");

        multiplier = PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1);
    }

    void OnEnable() {
        UpdateDisplay();
    }

    void LevelUpCharacterComplete() {
        UpdateDisplay(true);
    }

    public void UpdateDisplay(bool playFX = false) {
        if(multiplier != PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1)) {
            multiplier = PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1);
            // A saved value that differs from the cached one forces the effect, so a change made
            // while the object was inactive still plays it at the next refresh.
            playFX = true;
        }
        if (text3D != null) {
            if (levelingUp) {
                text3D.text = "x" + (multiplier + 1).ToString();
            } else {
                text3D.text = "x" + multiplier.ToString();
            }
        }

        if (text != null) {
            if (levelingUp) {
                // The rich-text size tag draws the x at size 45, while the number keeps the Text's
                // own font size.
                text.text = "<size=45>x</size>" + (multiplier + 1).ToString();
            } else {
                text.text = "<size=45>x</size>" + multiplier.ToString();
            }
        }

        if (playFX) {
            GameObject instance = (GameObject)Instantiate(Resources.Load<GameObject>("FX/starSplashFX"), transform.position, Quaternion.identity);
            if(instance != null) {
                // Layer 5 is Unity's built-in UI layer.
                instance.layer = 5;
            }
        }
    }
}

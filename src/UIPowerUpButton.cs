/*
 * Shows how many of one power-up type the player holds, read from saved prefs, and hides itself at
 * zero. Tapping activates that power-up on the player, briefly pauses shooting, refreshes the
 * count and reports the tap to a playing tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPowerUpButton : MonoBehaviour {
    public ItemType powerupType;
    public Text countText;
    int count;
    private PowerUpper playerPowerup;
    private TutorialManager tutorialManager;
    private CharacterMotor playerMotor;

    void Start() {
        // References are looked up once here, so GameState must already hold the tutorial and
        // player motor.
        tutorialManager = Singlet<GameState>.Instance.tutorial;
        playerMotor = Singlet<GameState>.Instance.playerMotor;
        playerPowerup = playerMotor.GetComponent<PowerUpper>();
        DisplayCount();
    }

    public void DisplayCount() {
        if (countText == null) return;

        // Keyed by the enum name; a never-saved type defaults to 0 and hides the button.
        count = PreviewLabs.PlayerPrefs.GetInt(powerupType.ToString(), 0);
        if (count == 0) {
            gameObject.SetActive(false);
            return;
        }
        if (countText != null) {
            countText.text = count.ToString();
        }
    }

    public void ActivatePowerup() {
        playerPowerup.Activate(powerupType, true);
        playerMotor.SuspendShooting(0.1f);

        // Rereads prefs after activation, so the label and visibility follow the count stored now.
        DisplayCount();

        if (tutorialManager != null && tutorialManager.isActiveAndEnabled && tutorialManager.playing) {
            var args = new System.Collections.Hashtable();
            args.Add("button", gameObject.name);
            tutorialManager.SetPlayerInput(TutorialType.ButtonTap, args);
        }
    }
}

/*
 * Fills a slider with the fraction of level modules the player has crossed, updating it whenever
 * the player's motor raises OnModuleCrossed. In endless levels the object deactivates itself. The
 * endpoint image turns white once the fraction reaches exactly 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressTracker : MonoBehaviour {
    public Slider progressMeter;
    public Image endpoint;

    private CharacterMotor playerMotor;
    private float totalModules;
    private float val;

	// Use this for initialization
	void Awake () {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
        if(progressMeter == null) {
            progressMeter = GetComponent<Slider>();
        }

        totalModules = Singlet<LevelBuilder>.Instance.totalModules;
	}

    void OnEnable() {
        if(Singlet<LevelBuilder>.Instance.IsEndless) {
            this.gameObject.SetActive(false);
        }

        if (playerMotor != null)
            playerMotor.OnModuleCrossed += UpdateMeterValue;

        UpdateMeterValue();
    }

    void OnDisable() {
        if(playerMotor != null)
            playerMotor.OnModuleCrossed -= UpdateMeterValue;
    }

    void UpdateMeterValue() {
        // totalModules is a float, so this is true division: 3 of 12 modules gives 0.25.
        val = playerMotor.modulesCrossed / totalModules;
        progressMeter.value = val;
        if(val == 1f && endpoint != null) {
            endpoint.color = Color.white;
        }
    }
}

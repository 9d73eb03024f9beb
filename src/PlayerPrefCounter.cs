/*
 * Shows a counter saved in PreviewLabs.PlayerPrefs under playerPrefKey, delay seconds after the
 * object is enabled. A count of zero hides the counter object. Otherwise the number goes into the
 * text, an optional effect is spawned under the counter, and a click on this object's button hides
 * the counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPrefCounter : MonoBehaviour {
    public string playerPrefKey;
    public GameObject counter;
    public Text counterText;
    public Transform fx;
    public float delay;
    private int count;
    private Button button;

    void Awake() {
        if (counterText == null) {
            counterText = GetComponent<Text>();
            if (counterText == null)
                enabled = false;
        }
        button = GetComponent<Button>();
    }

    void OnEnable() {
        Invoke("DisplayCount", delay);
    }

    void OnDisable() {
        // Cancels a pending DisplayCount when the object is disabled before the delay runs out.
        CancelInvoke();
    }

    public void DisplayCount() {        
        count = PreviewLabs.PlayerPrefs.GetInt(playerPrefKey, 0);

        if (count == 0) {
            if(counter != null)
                counter.SetActive(false);
        } else {
            if(counterText != null)
                counterText.text = count.ToString();
            if (fx != null) {
                Transform fxInstance = (Transform)Instantiate(fx);
                fxInstance.SetParent(counter.transform, false);
            }
            if (button != null) {
                button.onClick.AddListener(HideCount);
            }
        }
    }

    public void HideCount() {
        GetComponent<Button>().onClick.RemoveListener(HideCount);
        if(counter != null)
            counter.SetActive(false);
    }
}

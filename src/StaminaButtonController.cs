/*
 * Shows a stamina button in place of the level start button when stamina is in use and empty, and
 * switches back when a "StaminaCharged" notification arrives. GetStamina asks the player to get
 * stamina; on Yes it opens the shop from the main menu, or otherwise quits the running game.
 */
using UnityEngine;
using System.Collections.Generic;

public class StaminaButtonController :  MonoBehaviour
{
    public GameObject startButton;
    public GameObject staminaButton;

	void Start()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "StaminaCharged");
	}

    void OnEnable()
    {
        // Checked only for an uncompleted level, e.g. active 5 with highest completed 4; replays
        // leave both buttons as they were.
        if (Singlet<GameState>.Instance.activeLevelID > (int) Singlet<GameState>.Instance.highestCompletedLevelID)
        {
            // Exactly one of the two buttons ends up active.
            bool showStaminaButton = GameParameters.Instance.useStamina && !Singlet<StaminaManager>.Instance.hasStamina;
            staminaButton.SetActive(showStaminaButton);
            startButton.SetActive(!showStaminaButton);
        }
    }

    void StaminaCharged()
    {
        staminaButton.SetActive(false);
        startButton.SetActive(true);
    }

    public void GetStamina()
    {
        Dictionary<DialogWindowResult, string> dictionary = new Dictionary<DialogWindowResult, string>();
        dictionary.Add(DialogWindowResult.YES, "Yes");
        dictionary.Add(DialogWindowResult.NO, "Wait");
        DialogWindowManager.Open(GameStrings.Get("NOSTAMINA"), dictionary, null, true, delegate(DialogWindowResult r)
        {
            // Any other result, including "Wait", only closes the dialog.
            if (r == DialogWindowResult.YES)
            {
                if (Singlet<GameState>.Instance.mainMenuActive)
                {
                    Singlet<MenuUIManager>.Instance.CloseObjectives(); 
                    Singlet<MenuUIManager>.Instance.OpenShopToProducts();
                }
                else
                {
                    GameUIManager UIManager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<GameUIManager>();
                    UIManager.QuitGame();
                }
            }
        });
    }
}

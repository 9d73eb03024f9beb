/*
 * Shows a star count as text, checked every frame: the banked total while the main menu is active,
 * otherwise the current round's stars. The text is rewritten only when the value changes. Star and
 * bundle purchase notifications schedule a splash effect at this object half a second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCountDisplay : MonoBehaviour {
	public Text uiTextObject;
	
	int oldStarCount = 1234567890;
	GameObject fxGo;
	
	GameState gameState;
	
	void Awake () {
		gameState = Singlet<GameState>.Instance;
	}
	
	void Start () {
		if (uiTextObject == null) {
				uiTextObject = GetComponent<Text>();
			}
		if (uiTextObject == null) {
			enabled = false;
		}
		uiTextObject.text = oldStarCount.ToString();
		
        NotificationCenter.DefaultCenter.AddObserver(this, "OnStarsPurchaseComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnBundlePurchaseComplete");
	}
	
	void Update () {
		Refresh();
	}
	
	public void Refresh () {
		if (gameState.mainMenuActive) {
			// Display how many stars you have in the bank
			if (oldStarCount != gameState.gameStats.stars) {
				uiTextObject.text = gameState.gameStats.stars.ToString();
				oldStarCount = gameState.gameStats.stars;
			}
		}
		else {
			// Display how many stars you have this round
			if (oldStarCount != gameState.playStats.stars) {
				uiTextObject.text = gameState.playStats.stars.ToString();
				oldStarCount = gameState.playStats.stars;
			}
		}
	}
	
	void OnDisable () {
		// Only the most recent effect is tracked. OnDisable destroys it, and CancelInvoke drops
		// any splash still pending.
		if (fxGo != null) {
			Destroy(fxGo);
		}
		
		CancelInvoke();
	}
	
	void OnStarsPurchaseComplete () {
		Invoke ("UpdateWithFx", 0.5f);
	}
	
	void OnBundlePurchaseComplete () {
		Invoke ("UpdateWithFx", 0.5f);
	}
	
	void UpdateWithFx () {
		Transform trans = transform;
		fxGo = (GameObject)Instantiate(Resources.Load("FX/starSplashFX"), trans.position, trans.rotation);
		if (fxGo != null) {
			fxGo.layer = 5;
		}
	}
}

/*
 * Keeps a UI Text showing the score, checked every frame. Before the game starts it shows the
 * stored gameStats score; during a game it shows that score plus the current playStats score.
 * oldScore caches the last compared value, so the text is rewritten only when that value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreDisplay : MonoBehaviour {
    public Text uiTextObject;
    private GameState gameState;
    private int oldScore = 1234567890;

    void Awake() {
        gameState = Singlet<GameState>.Instance;
    }

	// Use this for initialization
	void Start () {
        if (uiTextObject == null)
        {
            uiTextObject = GetComponent<Text>();
        }
        if (uiTextObject == null)
        {
            enabled = false;
            return;
        }
        uiTextObject.text = oldScore.ToString();
	}
	
	// Update is called once per frame
	void Update () {
        Refresh();
	}

    public void Refresh() {
        if (gameState.gameStarted) {
            // During a game only the playStats score is compared, so a change to gameStats alone
            // does not redraw the text.
            if (oldScore != gameState.playStats.score) {
                uiTextObject.text = (gameState.gameStats.score+gameState.playStats.score).ToString();
                oldScore = gameState.playStats.score;
            }
        } else {
            if (oldScore != gameState.gameStats.score) {
                uiTextObject.text = gameState.gameStats.score.ToString();
                oldScore = gameState.gameStats.score;
            }
        }
    }
}

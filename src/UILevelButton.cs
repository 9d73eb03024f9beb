/*
 * Starts a named level when tapped, at most once per button. A tap needs a spawned character and
 * an active selected character; otherwise it returns, highlighting the character info in the
 * second case. A valid tap sets the level in game state, posts StartLevel, and shows the map's
 * click ping at this button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using UnityEngine.UI;

public class UILevelButton : UITapButton {

	public string levelName;

    public LevelMap levelMap;
	public bool executed;

    public SphereCollider buttonCollider;

	// Use this for initialization
	protected override void Awake () {
        base.Awake();
        NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
	}
	
	override protected void OnTap() {
        MenuCharacterManager characterManager = Singlet<MenuCharacterManager>.Instance;

        if (!characterManager.characterSpawned)
        {
            return;
        }
        
        if (!characterManager.selectedCharacterActive)
        {
            characterManager.HighlightCharacterInfo();
            return;
        }
        
		if(!executed && levelName != null){
		
			MasterAudio.PlaySound("LevelButtonPress");

			Singlet<GameState>.Instance.SetLevel(levelName);
            
            NotificationCenter.DefaultCenter.PostNotification(this, "StartLevel");
            
            if(levelMap.pingClicked != null){
                levelMap.pingClicked.position = transform.position;
                levelMap.pingClicked.gameObject.SetActive(true);
            }
			
            // Set only after a successful start, so later taps skip this block.
            executed = true;
        }
	}
    void StartLevel(){
        enabled = false;
    }

}

/*
 * Shows the mute sign only while GameState reports sound muted, rechecking on enable and on each
 * ToggleMuteSound notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundMuteButton : MonoBehaviour {
	public Image muteSign;
	
	void Awake () {
		
		if (muteSign == null) {
			muteSign = GetComponent<Image>();
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this, "ToggleMuteSound");
	}
	
	void OnEnable () {
		ToggleMuteSound();
	}
	
	void ToggleMuteSound ()
	{
		
		if (Singlet<GameState>.Instance.soundMuted) {
			muteSign.enabled = true;
		}
		
		else {
			muteSign.enabled = false;
		}
	}
}

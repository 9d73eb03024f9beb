/*
 * Plays press and release sounds for menu buttons, skipping either while MasterAudio reports
 * sounds aren't ready.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
public class UIMenuButton : UIButton {

	override protected void OnPress() {
        if (MasterAudio.SoundsReady){
		    MasterAudio.PlaySoundAndForget("buttonPress");
        }
	}
	override protected void OnRelease() {
        if (MasterAudio.SoundsReady)
        {
            MasterAudio.PlaySoundAndForget("buttonRelease");
        }
	}


}

/*
 * Plays the base release sound on release, then opens the help screen.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using UnityEngine.UI;
public class UIHelpButton : UIMenuButton {

	override protected void OnRelease() {
        base.OnRelease();
        Singlet<MenuUIManager>.Instance.OpenHelp();
	}
}

/*
 * Plays the base release sound on release, then opens friends.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;

public class UIFriendsButton : UIMenuButton {

	override protected void OnRelease() {
		base.OnRelease();
        Singlet<MenuUIManager>.Instance.OpenFriends();
	}
}

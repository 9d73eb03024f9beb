/*
 * Plays the base release sound on release, then closes the shop.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;

public class UICloseShopButton : UIMenuButton {

	override protected void OnRelease() {
		base.OnRelease();
		Singlet<MenuUIManager>.Instance.CloseShop();
	}
}

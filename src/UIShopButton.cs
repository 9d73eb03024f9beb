/*
 * After base release handling, opens the shop through the menu UI manager.
 */
using UnityEngine;

public class UIShopButton : UIMenuButton
{
	protected override void OnRelease()
	{
		base.OnRelease();
		
		Singlet<MenuUIManager>.Instance.OpenShop();
	}
}

using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>The prefabs that the menu loads from Resources: the menu characters (Characters/&lt;name&gt;HiRes, with
/// their level-up effects), the blank character, the store items (UI/&lt;prefab&gt;), the effects (FX/...) and the
/// items (Items/...). Art is blank.</summary>
public static class MenuPrefabs
{
	public static void Register()
	{
		Transform levelUp = Assets.Prefab("FX/levelUpFX", go =>
		{
			go.AddComponent<MeshRenderer>();
			go.AddComponent<VisibilityToggler>();
			go.AddComponent<CharacterLevelUp>();
		}).transform;
		foreach (string character in new string[] { "player00", "player01" })
		{
			Assets.Prefab("Characters/" + character + "HiRes", go =>
			{
				go.AddComponent<Animator>();
				go.AddComponent<TapGesture>();
				FXHandler fx = go.AddComponent<FXHandler>();
				// Index = character level + 1 (CharacterMotorMenu.PlayLevelupAnim), up to 11; each effect
				// stays on until its blinking ends and it calls GameState.LevelUpCharacter.
				for (int i = 0; i < 12; i++)
				{
					FXHandler.CharacterFX effect = new FXHandler.CharacterFX();
					effect.fx = levelUp;
					effect.duration = 2f;
					fx.fxList.Add(effect);
				}
				Scenes.Add("LinkJnt", go.transform);
			});
		}
		Assets.Prefab("Characters/blankCharacter", go => go.AddComponent<MeshRenderer>());
		Assets.Prefab("Items/reviveProp", go => go.AddComponent<TransformConstraint>());
		Assets.Prefab("FX/starSplashFX", go => go.AddComponent<ParticleSystem>());
		Assets.Prefab("Items/dailyStars", go => go.AddComponent<Animator>());
		Assets.Prefab("Items/dailyShield", go => go.AddComponent<Animator>());

		StoreItem<UIUpgradeItem>("UI/UpgradeItem", "BuyUpgradeButton", (item, t) =>
		{
			item.description = MenuParts.Text("Description", t);
			item.priceText = MenuParts.Text("Price", t);
			item.currencyImage = MenuParts.UI<Image>("Currency", t);
			item.meter = new Image[5];
			for (int i = 0; i < item.meter.Length; i++)
				item.meter[i] = MenuParts.UI<Image>("Meter" + i, t);
		});
		StoreItem<UIPowerupItem>("UI/PowerupItem", "BuyPowerupButton", (item, t) =>
		{
			item.title = MenuParts.Text("Title", t);
			item.priceText = MenuParts.Text("Price", t);
			item.currencyImage = MenuParts.UI<Image>("Currency", t);
			item.currentNumber = MenuParts.Text("HaveCount", t);
		});
		StoreItem<UIOtherItem>("UI/OtherItem", "BuyOtherButton", (item, t) =>
		{
			item.title = MenuParts.Text("Title", t);
			item.priceText = MenuParts.Text("Price", t);
			item.currencyImage = MenuParts.UI<Image>("Currency", t);
		});
		StoreItem<UIBundleItem>("UI/BundleItem", "BuyBundleButton", (item, t) =>
		{
			item.title = MenuParts.Text("Title", t);
			item.priceText = MenuParts.Text("Price", t);
			item.descriptionText = MenuParts.Text("Description", t);
			item.currencyImage = MenuParts.UI<Image>("Currency", t);
			item.bundleIconContainer = Scenes.Add("Icons", t).transform;
			foreach (string icon in new string[] { "Stars", "Revive" })
				MenuParts.Text("Count", Scenes.Add(icon, item.bundleIconContainer).transform);
		});
	}

	/// <summary>A store item prefab (loaded as a RectTransform by StoreMenu): the item component with its image and
	/// buy button, whose onClick calls the item's OnClick as the prefab wires it.</summary>
	static void StoreItem<T>(string path, string buttonName, System.Action<T, Transform> fill) where T : UIStoreItem
	{
		Assets.Prefab(path, go =>
		{
			go.AddComponent<RectTransform>();
			T item = go.AddComponent<T>();
			item.image = MenuParts.UI<Image>("Image", go.transform);
			fill(item, go.transform);
			item.button = MenuParts.Button(buttonName, go.transform, item, "OnClick");
			item.button.gameObject.AddComponent<Image>();
		});
	}
}

/*
 * Builds the Menu scene. Build first adds the scene-wide objects: GameState in its menu role, the
 * event system, the menu audio and playlist, and the music, resolution and promo managers. It then
 * adds the orthographic main camera with UISwipe, the UI camera whose mask transition plays when
 * enabled, the screen capture, and then the characters, the menu canvas, the level map and the
 * friends' progress. The builders hand objects to one another: the character manager goes to the
 * menu's buttons and bubble, the main camera and its UISwipe go to the map window, and
 * PromoManager goes to the help window. Windows are switched off before their components are
 * added. RegisterPrefabs only forwards to MenuPrefabs.Register.
 */
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>The "Menu" scene: GameState in its menu role, MenuUIManager and its windows, the level map, the
/// characters, the store and the other menu pieces, with the references they use.</summary>
public static class MenuScene
{
	public static void Build()
	{
		GameState state = Scenes.Add<GameState>("GameState");
		// Sets GameState to its menu role, the same GameState type the level scene also uses.
		state.mainMenuActive = true;
		Scenes.Add<EventSystem>("EventSystem");
		// UserInputManager is only an empty object with its tag.
		Scenes.Add("UserInputManager").tag = "UserInputManager";
		// One playlist, "MenuPlaylist", holding the single song "SGMainMenu" as a blank 120-second
		// clip, plus a PlaylistController that starts that playlist.
		MenuParts.Audio("MenuPlaylist", "SGMainMenu");
		Scenes.Add<MenuMusicManager>("MenuMusicManager");
		Scenes.Add<ResolutionManager>("ResolutionManager");
		// Kept so that BuildHelp can wire the promo code button to PromoManager.OnClick.
		PromoManager promo = Scenes.Add<PromoManager>("PromoManager");

		Camera main = Scenes.Add<Camera>("Main Camera");
		main.tag = "MainCamera";
		main.orthographic = true;
		// The main camera sits at z -10 and carries the scene's AudioListener; its UISwipe is
		// passed on to the map window.
		main.transform.position = new Vector3(0f, 0f, -10f);
		main.gameObject.AddComponent<AudioListener>();
		UISwipe swipe = main.gameObject.AddComponent<UISwipe>();

		// MenuParts.UICamera leaves triggerOnEnable and hideWhenDone false. The menu turns both on
		// and adds a 0.5 delay, so the mask plays when enabled and then hides.
		UICameraMask mask = MenuParts.UICamera();
		// The mask's parent is the UI camera, which is moved to y 1000, away from the main camera
		// at the origin.
		mask.transform.parent.position = new Vector3(0f, 1000f, -10f);
		mask.triggerOnEnable = true;
		mask.hideWhenDone = true;
		mask.delay = 0.5f;
		ScreenCapture capture = Scenes.Add<ScreenCapture>("ScreenCapture");
		capture.material = Resources.Load<Material>("Materials/ScreenCapture");

		// MenuUIManager starts before LevelMap, so that it hears the map's OnInit.
		MenuCharacterManager characters = BuildCharacters();
		// The characters are built first because BuildMenu needs their manager for the next and
		// previous buttons and for the info bubble.
		BuildMenu(mask, characters, promo);
		BuildLevelMap(main, swipe);
		// Friends' progress is built last, after the level map.
		BuildFriendProgress();
	}

	/// <summary>The level map with the templates it copies (points, numbers, lines, stars, lock), the two
	/// constellations, the ping, and the map window under the camera that pans (UISwipeWindow), zooms and
	/// refocuses on a tap (UIZoomWindow).</summary>
	static void BuildLevelMap(Camera main, UISwipe swipe)
	{
		LevelMap map = Scenes.Add<LevelMap>("LevelMap");
		Transform t = map.transform;
		// The map moves the main camera's transform; the map scale has zero z.
		map.mapCamera = main.transform;
		map.mapScale = new Vector3(1f, 1f, 0f);
		map.starScale = 1f;
		map.moveToNextLevelSpeed = 1f;
		// The point template carries the gestures that the level buttons made from it (UILevelButton, UISwipeWindow)
		// require, as a prefab would.
		map.point = Scenes.Add("LevelPoint", t).transform;
		map.point.gameObject.AddComponent<SpriteRenderer>();
		map.point.gameObject.AddComponent<TapGesture>();
		map.point.gameObject.AddComponent<SimplePanGesture>();
		// LevelNumber gets a TextMesh and a separately added MeshRenderer.
		map.levelNumber = Scenes.Add<TextMesh>("LevelNumber", t).transform;
		map.levelNumber.gameObject.AddComponent<MeshRenderer>();
		map.line = Scenes.Add<MeshRenderer>("Line", t).transform;
		map.completedLine = Scenes.Add<MeshRenderer>("CompletedLine", t).transform;
		map.ping = Scenes.Add("Ping", t).transform;
		map.pingClicked = Scenes.Add("PingClicked", t).transform;
		// The clicked ping starts inactive, while the plain ping stays active.
		map.pingClicked.gameObject.SetActive(false);
		map.shootingStarsParticles = Scenes.Add<ParticleSystem>("ShootingStars", t).transform;
		map.emptyStar = Scenes.Add<SpriteRenderer>("EmptyStar", t).transform;
		map.fullStar = Scenes.Add<SpriteRenderer>("FullStar", t).transform;
		map.animatedStar = Scenes.Add<Animator>("AnimatedStar", t).transform;
		// The lock template carries a "RequiredObjectives" TextMesh child.
		map.constellationLock = Scenes.Add("ConstellationLock", t).transform;
		Scenes.Add<TextMesh>("RequiredObjectives", map.constellationLock);
		map.constellationRevealFx = Scenes.Add("ConstellationRevealFx", t);
		map.constellationRevealFx.SetActive(false);
		// Two constellations, each needing 1 objective. ORI unlocks at level 0 with its lock at
		// the origin; CAS unlocks at level 2 with its lock at (-5, 8, 0).
		map.constellations = new LevelMap.Constellation[]
		{
			Constellation(t, "ORI", "Orion", 0, 1, Vector3.zero),
			Constellation(t, "CAS", "Cassiopeia", 2, 1, new Vector3(-5f, 8f, 0f))
		};

		GameObject window = Scenes.Add("LevelMapWindow", main.transform);
		// The window is a child of the main camera, 30 units in front of it, so it moves with the
		// camera as the map pans.
		window.transform.localPosition = new Vector3(0f, 0f, 30f);
		// At the largest zoom (ortho size 8) the view is 16 units tall, well inside this 200 by
		// 200 collider, so any tap on the view can hit it.
		window.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
		window.AddComponent<SimplePanGesture>();
		window.AddComponent<UISwipeWindow>().swipe = swipe;
		window.AddComponent<SimpleScaleGesture>();
		window.AddComponent<TapGesture>();
		// The ortho size is bounded between 2 and 8. The map and the zoom controller reference
		// each other.
		UIZoomWindow zoom = window.AddComponent<UIZoomWindow>();
		zoom.levelMap = map;
		zoom.levelMapCamera = main;
		zoom.minOrthoSize = 2f;
		zoom.maxOrthoSize = 8f;
		// FallingStars is a child of the main camera, not of the window.
		zoom.fallingStars = Scenes.Add("FallingStars", main.transform).transform;
		map.zoomController = zoom;
	}

	/// <summary>
	/// The constellation's sprite object is named with the full name and starts inactive. All
	/// constellations share the reveal sound "constellationReveal".
	/// </summary>
	static LevelMap.Constellation Constellation(Transform map, string id, string name, int unlockLevel, int requiredObjectives, Vector3 lockPosition)
	{
		LevelMap.Constellation c = new LevelMap.Constellation();
		c.Id = id;
		c.Name = name;
		c.obj = Scenes.Add<SpriteRenderer>(name, map).gameObject;
		c.obj.SetActive(false);
		c.unlockLevel = unlockLevel;
		c.requiredObjectives = requiredObjectives;
		c.lockPosition = lockPosition;
		c.revealSoundFx = "constellationReveal";
		return c;
	}

	/// <summary>The row of menu characters (MenuCharacterManager, panned by UIPanCharacters) with its spotlight.</summary>
	static MenuCharacterManager BuildCharacters()
	{
		// Builds the character row. Its pan gesture is added before MenuCharacterManager so that
		// panGesture can be fetched with GetComponent; UIPanCharacters on the same object gets the
		// manager.
		GameObject row = Scenes.Add("MenuCharacters");
		// Away from the screen's centre, where the host's swipes pan the map; the characters take taps by name.
		row.transform.position = new Vector3(0f, -1000f, 0f);
		row.AddComponent<SimplePanGesture>();
		MenuCharacterManager characters = row.AddComponent<MenuCharacterManager>();
		characters.panGesture = row.GetComponent<SimplePanGesture>();
		row.AddComponent<UIPanCharacters>().characterManager = characters;
		// The spotlight is a child of the row, so it moves with the row.
		characters.spotLight = Scenes.Add<MeshRenderer>("SpotLight", row.transform).gameObject;
		return characters;
	}

	/// <summary>The menu canvas: MenuUIManager with its main menu, buttons, displays, windows (shop, help, friends,
	/// character level, objectives) and the daily prize.</summary>
	static void BuildMenu(UICameraMask mask, MenuCharacterManager characters, PromoManager promo)
	{
		// Builds the main menu. The mask drives the manager's camera transition.
		MenuUIManager ui = Scenes.Add<MenuUIManager>("MenuUIManager");
		ui.cameraMask = mask;
		Transform canvas = Scenes.Add<Canvas>("Canvas").transform;

		ui.mainMenu = Scenes.Add("MainMenu", canvas);
		// Everything on the main menu goes under EverythingElse inside MainMenu; the windows are
		// siblings of MainMenu on the canvas.
		Transform menu = Scenes.Add("EverythingElse", ui.mainMenu.transform).transform;
		// Shop, friends and help are TouchScript buttons (collider plus gestures), while the other
		// buttons here are uGUI buttons.
		ui.shopButton = MenuParts.TouchButton<UIShopButton>("ShopButton", menu).gameObject;
		// The only buy button passes "OtherItem" as the argument to OpenShopToBookmark.
		ui.buyButtons = new GameObject[] { MenuParts.Button("BuyStarsButton", menu, ui, "OpenShopToBookmark", "OtherItem").gameObject };
		ui.friendsButton = MenuParts.TouchButton<UIFriendsButton>("FriendsButton", menu).gameObject;
		ui.helpButton = MenuParts.TouchButton<UIHelpButton>("HelpButton", menu).gameObject;
		ui.characterLevelButton = MenuParts.Button("CharacterLevelButton", menu, ui, "OpenCharacterLevelWindow").gameObject;
		MenuParts.Text("StarCount", menu).gameObject.AddComponent<StarCountDisplay>();
		MenuParts.Text("ReviveCount", menu).gameObject.AddComponent<CharacterReviveDisplay>();
		MenuParts.Text("ScoreMultiplier", menu).gameObject.AddComponent<ScoreMultiplierDisplay>();
		MenuParts.Text("AppVersion", menu).gameObject.AddComponent<AppVersionDisplay>();
		CharacterLevelDisplay level = Scenes.Add<CharacterLevelDisplay>("CharacterLevel", menu);
		// The level text array has one TextMesh, on the display's own object.
		level.levelText = new TextMesh[] { level.gameObject.AddComponent<TextMesh>() };
		MenuParts.Button("NextCharacterButton", menu, characters, "FocusOnNextCharacter");
		MenuParts.Button("PreviousCharacterButton", menu, characters, "FocusOnPreviousCharacter");
		// The same builder that LevelUI uses for the start menu.
		BuildStaminaMeter(menu);
		characters.characterInfoBubble = BuildCharacterInfo(menu, characters);
		// The bubble is referenced from both the character manager and MenuUIManager.
		ui.characterBubble = characters.characterInfoBubble.gameObject;

		ui.shopWindow = BuildShop(canvas);
		ui.helpWindow = BuildHelp(canvas, promo);
		ui.friendsWindow = BuildFriends(canvas);
		// The character level window is built inline and switched off only after its close button
		// is added.
		ui.characterLevelWindow = Scenes.Add("CharacterLevelWindow", canvas);
		MenuParts.Button("CloseCharacterLevelButton", ui.characterLevelWindow.transform, ui, "CloseCharacterLevelWindow");
		ui.characterLevelWindow.SetActive(false);
		// The daily prize is given the character bubble.
		ui.dailyPrize = BuildDailyPrize(canvas, characters.characterInfoBubble);
	}

	/// <summary>
	/// Internal so that LevelUI's start menu can reuse it; the timer text and both heart images are
	/// children of the meter.
	/// </summary>
	internal static void BuildStaminaMeter(Transform parent)
	{
		StaminaMeter meter = Scenes.Add<StaminaMeter>("StaminaMeter", parent);
		meter.timerText = MenuParts.Text("StaminaTimer", meter.transform);
		meter.fullHeart = MenuParts.UI<Image>("FullHeart", meter.transform).gameObject;
		meter.emptyHeart = MenuParts.UI<Image>("EmptyHeart", meter.transform).gameObject;
	}

	/// <summary>The character's name bubble (CharacterInfoDisplay): name, description, price and the buy button.</summary>
	static CharacterInfoDisplay BuildCharacterInfo(Transform parent, MenuCharacterManager characters)
	{
		CharacterInfoDisplay info = MenuParts.UI<CharacterInfoDisplay>("CharacterInfo", parent);
		GameObject bubble = info.gameObject;
		bubble.AddComponent<Animator>();
		info.characterManager = characters;
		info.charactername = MenuParts.Text("CharacterName", bubble.transform);
		info.description = MenuParts.Text("CharacterDescription", bubble.transform);
		info.selectedTextPanel = Scenes.Add("SelectedText", bubble.transform);
		// The price text and the currency symbol are children of the buy button.
		info.buyCharacterButton = MenuParts.Button("BuyCharacterButton", bubble.transform, info, "HandleOnButtonClick").gameObject;
		info.price = MenuParts.Text("CharacterPrice", info.buyCharacterButton.transform);
		info.priceSymbol = MenuParts.UI<Image>("PriceSymbol", info.buyCharacterButton.transform);
		// Two sprites in the order star icon, then coin icon.
		info.symbols = new Sprite[] { Resources.Load<Sprite>("UI/starIcon"), Resources.Load<Sprite>("UI/coinIcon") };
		// Two minimise icons in the order active, then locked.
		info.minimizeIcons = new GameObject[] { Scenes.Add("MinimizedActive", bubble.transform), Scenes.Add("MinimizedLocked", bubble.transform) };
		MenuParts.Button("CharacterBubbleButton", bubble.transform, info, "OnCharacterClick");
		return info;
	}

	/// <summary>The shop window (StoreMenu) with its scrolled content, the message line and the close button.</summary>
	static GameObject BuildShop(Transform canvas)
	{
		GameObject window = Scenes.Add("ShopWindow", canvas);
		// Switched off before StoreMenu is added, so StoreMenu's Awake and OnEnable wait until the
		// window is first activated; the help, friends and daily prize builders do the same.
		window.SetActive(false);
		StoreMenu store = window.AddComponent<StoreMenu>();
		// The title and header are the content's first children.
		store.content = Scenes.Add<RectTransform>("Content", window.transform);
		Scenes.Add("ShopTitle", store.content);
		Scenes.Add("ShopHeader", store.content);
		store.shopMessage = MenuParts.Text("ShopMessage", window.transform).rectTransform;
		MenuParts.Button("CloseShopButton", window.transform, store, "CloseWindow");
		return window;
	}

	/// <summary>The help window (HelpUI): its main page with the sound, music, link, rate, promo code and language
	/// controls, the help and credits pages, and the login labels.</summary>
	static GameObject BuildHelp(Transform canvas, PromoManager promo)
	{
		GameObject window = Scenes.Add("HelpWindow", canvas);
		window.SetActive(false);
		HelpUI help = window.AddComponent<HelpUI>();
		// The assignment inside the expression stores HelpMain on the HelpUI and keeps its
		// transform as the parent for the main page controls.
		Transform page = (help.mainMenuScreen = Scenes.Add("HelpMain", window.transform)).transform;
		help.helpScreen = Scenes.Add("HelpScreen", window.transform);
		MenuParts.Text("HelpText", help.helpScreen.transform, "Swipe to change lanes, jump and slide. Tap to shoot stars.");
		MenuParts.Button("HelpBackButton", help.helpScreen.transform, help, "OnHelpClose");
		help.creditScreen = Scenes.Add("CreditScreen", window.transform);
		MenuParts.Text("CreditsText", help.creditScreen.transform, "Credits: the studio and friends");
		MenuParts.Button("CreditsBackButton", help.creditScreen.transform, help, "OnCreditsClose");

		help.helpButton = MenuParts.Button("HelpInfoButton", page, help, "OnHelpOpen").gameObject;
		MenuParts.Button("CreditsButton", page, help, "OnCreditsOpen");
		MenuParts.Button("SoundButton", page, help, "ToggleSound");
		// The mute signs are images with their own mute components, separate from the buttons that
		// call ToggleSound and ToggleMusic.
		MenuParts.UI<Image>("SoundMuteSign", page).gameObject.AddComponent<SoundMuteButton>();
		MenuParts.Button("MusicButton", page, help, "ToggleMusic");
		MenuParts.UI<Image>("MusicMuteSign", page).gameObject.AddComponent<MusicMuteButton>();
		MenuParts.Button("FacebookLinkButton", page, help, "GoToFacebookURL");
		MenuParts.Button("TwitterLinkButton", page, help, "GoToTwitterURL");
		MenuParts.Button("StudioLinkButton", page, help, "GoToVallavikURL");
		MenuParts.Button("RateButton", page, help, "OnRate");
		// This button calls PromoManager.OnClick, not a HelpUI handler.
		help.promoCodeButton = MenuParts.Button("PromoCodeButton", page, promo, "OnClick").gameObject;
		// The label is a child of the login button, and the window keeps only the label.
		help.fbLoginLabel = MenuParts.Text("FacebookLoginLabel", MenuParts.Button("FacebookLoginButton", page, help, "ToggleFBLogin").transform);
		help.loginButton = MenuParts.Button("LoginButton", page, help, "ToggleSignIntoGameServices").gameObject;
		help.loginLabel = MenuParts.Text("LoginLabel", help.loginButton.transform);
		help.recoverButton = MenuParts.Button("RestoreButton", page, help, "RestoreGame").gameObject;
		MenuParts.Button("CloseHelpButton", page, help, "CloseWindow");

		LanguageList languages = Scenes.Add<LanguageList>("Languages", page);
		// The language template is a Toggle that starts off, with a flag and a label as children.
		languages.template = MenuParts.UI<Toggle>("LanguageItem", languages.transform).transform;
		languages.template.GetComponent<Toggle>().isOn = false;
		// The ToggleGroup sits on the list's own object, and the template joins it.
		languages.template.GetComponent<Toggle>().group = languages.gameObject.AddComponent<ToggleGroup>();
		MenuParts.UI<Image>("Flag", languages.template);
		MenuParts.Text("LanguageLabel", languages.template);
		return window;
	}

	/// <summary>The friends window (FBHighScores): the join panel (join and login buttons), the high-score panel with
	/// the list that rows of the score item prefab fill and the share, invite and Twitter buttons, the no-connection
	/// panel and the close button.</summary>
	static GameObject BuildFriends(Transform canvas)
	{
		GameObject window = Scenes.Add("FriendsWindow", canvas);
		window.SetActive(false);
		FBHighScores scores = window.AddComponent<FBHighScores>();
		scores.joinScreen = Scenes.Add("JoinScreen", window.transform);
		// The join and login buttons both call FBInit; each has its own text label.
		scores.joinButton = MenuParts.Button("JoinButton", scores.joinScreen.transform, scores, "FBInit").gameObject;
		MenuParts.Text("JoinLabel", scores.joinButton.transform, "Join with Facebook: +5000 stars");
		scores.loginButton = MenuParts.Button("FriendsLoginButton", scores.joinScreen.transform, scores, "FBInit").gameObject;
		MenuParts.Text("FriendsLoginLabel", scores.loginButton.transform, "Log in with Facebook");
		// The assignment stores the high-score panel on FBHighScores and keeps its transform for
		// the list, the trophy and the share, invite and post buttons.
		Transform page = (scores.highScoreScreen = Scenes.Add("HighScoreScreen", window.transform)).transform;
		scores.parent = Scenes.Add<RectTransform>("ScoreList", page);
		scores.trophy = MenuParts.UI<Image>("Trophy", page).transform;
		MenuParts.Button("ShareButton", page, scores, "OnFacebookButtonClicked");
		MenuParts.Button("InviteButton", page, scores, "InviteFriend");
		MenuParts.Button("TwitterButton", page, scores, "PostOnTwitter");
		scores.noConnection = Scenes.Add("NoConnection", window.transform);
		MenuParts.Text("NoConnectionText", scores.noConnection.transform, "No connection to Facebook");
		MenuParts.Button("CloseFriendsButton", window.transform, scores, "CloseWindow");
		// The score row prefab is registered inline here, and its transform is stored as the item
		// template.
		scores.itemPrefab = Assets.Prefab("UI/FBScoreItem", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			FBScoreItem item = go.AddComponent<FBScoreItem>();
			item.userRank = MenuParts.Text("UserRank", go.transform);
			item.userName = MenuParts.Text("UserName", go.transform);
			item.userScore = MenuParts.Text("UserScore", go.transform);
			item.userImage = MenuParts.UI<RawImage>("UserImage", go.transform);
		}).transform;
		return window;
	}

	/// <summary>The friends' progress on the level map (FBFriendProgress) with its bubble template: child 0 the
	/// bubble, whose child 0 shows the friend's picture and child 1 is the pointer.</summary>
	static void BuildFriendProgress()
	{
		FBFriendProgress progress = Scenes.Add<FBFriendProgress>("FriendProgress");
		// The template root is inactive; child 0 is Bubble, with Picture as its child 0 and
		// Pointer as its child 1.
		progress.friendGameObjectTemplate = Assets.Prefab("UI/FriendBubble", go =>
		{
			go.SetActive(false);
			Transform bubble = Scenes.Add("Bubble", go.transform).transform;
			Scenes.Add<SpriteRenderer>("Picture", bubble);
			Scenes.Add<SpriteRenderer>("Pointer", bubble);
		}).transform;
	}

	/// <summary>The daily prize (UIDailyButton, tapped through TouchScript) with its prizes: stars banked in the
	/// game stats, or a shield kept in PlayerPrefs.</summary>
	static GameObject BuildDailyPrize(Transform canvas, CharacterInfoDisplay info)
	{
		GameObject go = Scenes.Add("DailyPrize", canvas);
		go.SetActive(false);
		go.AddComponent<Animator>();
		go.AddComponent<TapGesture>();
		UIDailyButton daily = go.AddComponent<UIDailyButton>();
		daily.fx = go.AddComponent<ParticleSystem>();
		daily.itemRenderer = go.AddComponent<MeshRenderer>();
		daily.itemCollider = go.AddComponent<BoxCollider>();
		daily.characterInfoDisplay = info;
		// The stars prize credits 500 to the "stars" game stat with weight 3. The shield prize
		// credits 1 to PlayerPrefs "Shield" with weight 1.
		daily.items = new SurpriseItem[]
		{
			Prize("Items/dailyStars", DataStorageType.GameStat, "stars", 500, 3),
			Prize("Items/dailyShield", DataStorageType.PlayerPref, "Shield", 1, 1)
		};
		return go;
	}

	/// <summary>
	/// Unlike LevelUI.Prize, the weight is passed in and the description is built from amount and
	/// field.
	/// </summary>
	static SurpriseItem Prize(string prefab, DataStorageType type, string field, float amount, int weight)
	{
		SurpriseItem item = new SurpriseItem();
		item.item = Resources.Load<GameObject>(prefab);
		item.creditType = type;
		item.creditField = field;
		item.creditAmount = amount;
		item.weight = weight;
		// For example, an amount of 500 and the field "stars" give "500 stars".
		item.description = amount + " " + field;
		return item;
	}

	/// <summary>The prefabs and assets that the menu loads from Resources.</summary>
	public static void RegisterPrefabs()
	{
		// The menu prefabs are all defined in MenuPrefabs.
		MenuPrefabs.Register();
	}
}

/*
 * Builds the level scene's UI under one canvas, with every object a RectTransform panel made by
 * Panel, Label or Button. Build creates GameUIManager and fills its menu fields from the start,
 * HUD, pause, revive, replay, end, endless and surprise builders; each builder returns its root
 * object for Build to assign. Buttons call their handler through a persistent listener added by
 * EventWiring, so they behave as inspector-wired buttons. RegisterPrefabs is called on its own and
 * defines the prize models and objective meter under the Resources paths this file loads, plus the
 * "surpriseReady" animation event.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

/// <summary>The level's UI: GameUIManager (tagged "UIManager") and its menus (start, game HUD with the star meter and
/// the stored power-ups, pause with its objectives and the unpause countdown, revive, replay, end with the
/// objectives, endless results, the surprise chest), wired to their handlers as the scene wires them.</summary>
public static class LevelUI
{
	/// <summary>
	/// Builds every menu as a child of GameCanvas. uiCam goes to GameUIManager and to the surprise
	/// chest's manager.
	/// </summary>
	public static void Build(Camera uiCam)
	{
		// A null parent puts the canvas at the scene root, and it gets its RectTransform before
		// the Canvas component is added.
		Transform canvas = Panel("GameCanvas", null).transform;
		canvas.gameObject.AddComponent<Canvas>();

		GameUIManager ui = Scenes.Add<GameUIManager>("GameUI");
		// The tag is set on the manager's own object, the one that Scenes.Add created for it.
		ui.tag = "UIManager";
		ui.uiCam = uiCam;
		// The swipe sensitivity gauge lives on the manager's object rather than on any menu panel.
		ui.sensitivityGauge = ui.gameObject.AddComponent<SwipeSensitivityGauge>();

		ui.startMenu = Panel("StartMenu", canvas);
		Label("StartText", ui.startMenu.transform, "Tap to start");
		// StaminaButtonController holds both start-menu buttons. StartButton calls
		// GameUIManager.StartGame, and GetStaminaButton calls the controller's own GetStamina.
		StaminaButtonController stamina = ui.startMenu.AddComponent<StaminaButtonController>();
		stamina.startButton = Button("StartButton", ui.startMenu.transform, ui, "StartGame").gameObject;
		stamina.staminaButton = Button("GetStaminaButton", ui.startMenu.transform, stamina, "GetStamina").gameObject;
		// The stamina button starts hidden, so only the start button shows at first.
		stamina.staminaButton.SetActive(false);
		// Reuses MenuScene's builder, so this meter has the same StaminaTimer, FullHeart and
		// EmptyHeart children as the main menu's meter.
		MenuScene.BuildStaminaMeter(ui.startMenu.transform);

		ui.gameMenu = Panel("GameMenu", canvas);
		Text stars = Label("Stars", ui.gameMenu.transform, "0");
		// Each display is handed the Text on its own object; "0" is only the starting text.
		stars.gameObject.AddComponent<StarCountDisplay>().uiTextObject = stars;
		Text hudScore = Label("Score", ui.gameMenu.transform, "0");
		hudScore.gameObject.AddComponent<ScoreDisplay>().uiTextObject = hudScore;
		Label("Time", ui.gameMenu.transform).gameObject.AddComponent<TimeDisplay>();
		// The pause button, star meter and power-ups are children of HideOnDead, so switching that
		// one panel off removes them together. Stars, score and time sit directly under GameMenu
		// and stay visible.
		ui.hideOnDead = Panel("HideOnDead", ui.gameMenu.transform);
		Button("PauseButton", ui.hideOnDead.transform, ui, "PauseGameButton");
		ui.speedMeter = StarMeter(ui.hideOnDead.transform);
		ui.powerUps = Panel("PowerUps", ui.hideOnDead.transform);
		// One stored power-up button per ItemType, in this order. Button gets a null target, so no
		// listener is added at first; the button is wired afterwards to the UIPowerUpButton on its
		// own object. Its count label is a child named after the type, for example "ShieldCount".
		foreach (ItemType type in new[] { ItemType.Shield, ItemType.Magnet, ItemType.Multiplier, ItemType.Speed })
		{
			Button b = Button(type + "Button", ui.powerUps.transform, null, null);
			UIPowerUpButton stored = b.gameObject.AddComponent<UIPowerUpButton>();
			stored.powerupType = type;
			stored.countText = Label(type + "Count", b.transform);
			EventWiring.AddPersistentListener(b.onClick, stored, "ActivatePowerup");
		}
		Button boost = Button("SpeedBoostButton", ui.powerUps.transform, null, null);
		// Wired the same way as the power-up buttons, to Execute on a UIPowerUpSpeedButton added
		// to the button's own object.
		EventWiring.AddPersistentListener(boost.onClick, boost.gameObject.AddComponent<UIPowerUpSpeedButton>(), "Execute");
		UIObjectiveMeters meters = Panel("ObjectiveMeters", ui.gameMenu.transform).AddComponent<UIObjectiveMeters>();
		meters.uiManager = ui;
		// Loads the prefab that RegisterPrefabs defines under "UI/ObjectiveMeter": a RectTransform
		// with an enabled UIObjectiveMeter and its four star icons.
		meters.objectiveMeter = Resources.Load<Transform>("UI/ObjectiveMeter");

		ui.pauseMenu = Panel("PauseMenu", canvas);
		Label("PauseText", ui.pauseMenu.transform, "Paused");
		// All four pause buttons call GameUIManager handlers.
		Button("ResumeButton", ui.pauseMenu.transform, ui, "Resume");
		Button("QuitButton", ui.pauseMenu.transform, ui, "QuitGame");
		Button("MusicButton", ui.pauseMenu.transform, ui, "PauseMusic");
		Button("SoundButton", ui.pauseMenu.transform, ui, "PauseSound");
		ObjectivesWindow pauseObjectives = Panel("PauseObjectives", ui.pauseMenu.transform).AddComponent<ObjectivesWindow>();
		// This window is flagged as the pause window. Its item template has a meter, which
		// ObjectiveItem adds but disables.
		pauseObjectives.pauseWindow = true;
		pauseObjectives.objectiveItem = ObjectiveItem(pauseObjectives.transform, true);

		// The countdown panel is a child of the canvas, not of the pause menu, so it can show
		// while the pause menu is off.
		Countdown countdown = Panel("Countdown", canvas).AddComponent<Countdown>();
		// The controller is named "countdown" and has the states idle (added first by Animated),
		// appear and disappear.
		countdown.animator = Animated(countdown.gameObject, "countdown", "appear", "disappear");

		ui.reviveMenu = ReviveMenu(canvas);

		ui.replayMenu = Panel("ReplayMenu", canvas);
		Label("ReplayText", ui.replayMenu.transform, "Try again?");
		Button("ReplayButton", ui.replayMenu.transform, ui, "Replay");
		// HomeButton calls QuitGame, the same handler as the pause menu's QuitButton.
		Button("HomeButton", ui.replayMenu.transform, ui, "QuitGame");

		ui.endMenu = EndMenu(canvas, ui);
		ui.endlessMenu = EndlessMenu(canvas, ui);
		ui.surpriseScreen = SurpriseScreen(canvas, ui, uiCam);
	}

	/// <summary>
	/// Builds the HUD star meter. The Button sits on the meter's own object, so a tap anywhere on
	/// the meter calls UIStarMeter.Activate.
	/// </summary>
	static GameObject StarMeter(Transform parent)
	{
		GameObject go = Panel("StarMeter", parent);
		UIStarMeter meter = go.AddComponent<UIStarMeter>();
		// The level's PowerUpTutorialTrigger plays the meter's tutorial (111) when the meter locks.
		meter.tutorialID = -1;
		meter.button = go.AddComponent<Button>();
		EventWiring.AddPersistentListener(meter.button.onClick, meter, "Activate");
		// Controller "starMeter" with the states idle and pop.
		meter.animator = Animated(go, "starMeter", "pop");
		meter.material = Resources.Load<Material>("Materials/starMeter");
		// The particle object is a child panel of the meter, with its own ParticleSystem.
		meter.particleObject = Panel("StarMeterParticles", go.transform);
		meter.particleObject.AddComponent<ParticleSystem>();
		meter.starIcon = Panel("StarIcon", go.transform).AddComponent<Image>();
		meter.speedIcon = Panel("SpeedIcon", go.transform).AddComponent<Image>();
		return go;
	}

	static GameObject ReviveMenu(Transform canvas)
	{
		GameObject go = Panel("ReviveMenu", canvas);
		UIReviveMenu menu = go.AddComponent<UIReviveMenu>();
		// The four RectTransforms are sibling panels in this order under the menu.
		menu.topOrnaments = Panel("TopOrnaments", go.transform).GetComponent<RectTransform>();
		menu.creditWindow = Panel("CreditWindow", go.transform).GetComponent<RectTransform>();
		menu.midOrnaments = Panel("MidOrnaments", go.transform).GetComponent<RectTransform>();
		menu.reviveWindow = Panel("ReviveWindow", go.transform).GetComponent<RectTransform>();
		// The same RectTransform is used below as the parent for the revive text, the needed
		// count, both buttons and the timer.
		Transform window = menu.reviveWindow;
		Label("ReviveText", window, "Revive?");
		menu.revivesNeededText = Label("RevivesNeeded", window);
		// The count of revives the player has goes into creditWindow, beside the buy button, not
		// into the revive window.
		menu.revivesHaveText = Label("RevivesHave", menu.creditWindow);
		// Only the watch-ad and add-revives buttons are stored on the menu, as GameObjects;
		// ReviveButton is reached only through its listener.
		Button("ReviveButton", window, menu, "Revive");
		menu.watchAdButton = Button("WatchAdButton", window, menu, "WatchAd").gameObject;
		menu.addRevivesButton = Button("AddRevivesButton", menu.creditWindow, menu, "BuyRevives").gameObject;
		Slider slider = Panel("ReviveTimer", window).AddComponent<Slider>();
		// The countdown component sits on the slider's own object and is given that slider and a
		// 5-second value.
		menu.reviveCountdown = slider.gameObject.AddComponent<ReviveCountdown>();
		menu.reviveCountdown.slider = slider;
		menu.reviveCountdown.seconds = 5f;
		return go;
	}

	/// <summary>
	/// Builds the level-complete menu. Its ObjectivesWindow is flagged endWindow and uses an item
	/// template without a meter.
	/// </summary>
	static GameObject EndMenu(Transform canvas, GameUIManager ui)
	{
		GameObject go = Panel("EndMenu", canvas);
		Label("LevelComplete", go.transform, "Level complete");
		ObjectivesWindow window = Panel("Objectives", go.transform).AddComponent<ObjectivesWindow>();
		window.endWindow = true;
		window.objectiveItem = ObjectiveItem(window.transform, false);
		// The stars-collected and bonus panels are children of the menu, not of the window panel,
		// even though the window holds the references.
		window.starsCollected = Panel("StarsCollected", go.transform);
		Label("StarsCollectedCount", window.starsCollected.transform, "0");
		window.bonus = Panel("Bonus", go.transform);
		window.bonusText = Label("BonusText", window.bonus.transform);
		// EndScore carries two displays on one Text: a ScoreDisplay given that Text, and a
		// PlayStatDisplay for the "score" stat, which the window keeps as score.
		Text score = Label("EndScore", go.transform, "0");
		score.gameObject.AddComponent<ScoreDisplay>().uiTextObject = score;
		window.score = score.gameObject.AddComponent<PlayStatDisplay>();
		window.score.stat = "score";
		window.rank = Panel("Rank", go.transform).AddComponent<FBRank>();
		// No states are passed, so controller "levelComplete" has only the default idle state.
		window.levelCompleteAnimator = Animated(Panel("LevelCompleteBadge", go.transform), "levelComplete");
		Button("ContinueButton", go.transform, ui, "EndLevelContinue");
		return go;
	}

	static GameObject EndlessMenu(Transform canvas, GameUIManager ui)
	{
		GameObject go = Panel("EndlessMenu", canvas);
		// Builds the endless-run results. starsCollected gets an animator "endlessStars" with only
		// the idle state.
		UIEndlessLevel results = go.AddComponent<UIEndlessLevel>();
		results.starsCollected = Panel("EndlessStarsCollected", go.transform);
		Animated(results.starsCollected, "endlessStars");
		// Makes a caption label and a value label for each stat, with the first letter
		// capitalised: "distance" gives EndlessDistanceLabel with the text "distance" and
		// EndlessDistance with "0". results.stats keeps the same order as this array.
		string[] stats = { "distance", "stars", "score", "enemies" };
		results.stats = new PlayStatDisplay[stats.Length];
		for (int i = 0; i < stats.Length; i++)
		{
			Label("Endless" + stats[i].Substring(0, 1).ToUpper() + stats[i].Substring(1) + "Label", go.transform, stats[i]);
			results.stats[i] = Label("Endless" + stats[i].Substring(0, 1).ToUpper() + stats[i].Substring(1), go.transform, "0").gameObject.AddComponent<PlayStatDisplay>();
			results.stats[i].stat = stats[i];
		}
		// The same handler as the end menu's ContinueButton.
		Button("EndlessContinueButton", go.transform, ui, "EndLevelContinue");
		return go;
	}

	/// <summary>The chest: three stars to tap (TouchScript buttons), the prizes they may hide, the win screen and the
	/// button that goes on to the next chest or to the results.</summary>
	static GameObject SurpriseScreen(Transform canvas, GameUIManager ui, Camera uiCam)
	{
		GameObject go = Panel("SurpriseScreen", canvas);
		SurpriseItemManager surprise = go.AddComponent<SurpriseItemManager>();
		// The controller has idle, enter and surpriseReady. The transition added next runs from
		// enter to surpriseReady, whose animation event RegisterPrefabs registers.
		RuntimeAnimatorController chest = Animated(go, "surprise", "enter", "surpriseReady").runtimeAnimatorController;
		AnimatorSetup.AddTransition(chest, "enter", "surpriseReady", 0f, 1f);
		surprise.cam = uiCam;
		surprise.chance = 1;
		surprise.buttons = new UISurpriseButton[3];
		// Three stars named SurpriseStar1 to SurpriseStar3. Each has a box collider that starts
		// disabled and an Animation with the pop clip and two idle clips.
		for (int i = 0; i < 3; i++)
		{
			GameObject star = Panel("SurpriseStar" + (i + 1), go.transform);
			star.AddComponent<BoxCollider>().enabled = false;
			star.AddComponent<MeshRenderer>();
			Animation clips = star.AddComponent<Animation>();
			foreach (string clip in new[] { "surpriseStarPop", "surpriseStarIdle1", "surpriseStarIdle2" })
				AnimationSetup.AddClip(clips, AnimationSetup.Clip(clip, 0.5f));
			// The same press, release and pan gestures that MenuParts.TouchButton adds for
			// TouchScript buttons.
			star.AddComponent<PressGesture>();
			star.AddComponent<ReleaseGesture>();
			star.AddComponent<SimplePanGesture>();
			surprise.buttons[i] = star.AddComponent<UISurpriseButton>();
		}
		// Every prize gets weight 1 from Prize. The stars prize credits 100 to the "stars" play
		// stat; the magnet and shield prizes credit 1 each to PlayerPrefs under "Magnet" and
		// "Shield".
		surprise.items = new SurpriseItem[]
		{
			Prize("UI/surpriseStars", "SURPRISESTARS", DataStorageType.PlayStat, "stars", 100),
			Prize("UI/surpriseMagnet", "SURPRISEMAGNET", DataStorageType.PlayerPref, "Magnet", 1),
			Prize("UI/surpriseShield", "SURPRISESHIELD", DataStorageType.PlayerPref, "Shield", 1)
		};
		surprise.winScreen = Panel("WinScreen", go.transform);
		// The win description and the instructions are TextMesh components, not uGUI Text.
		surprise.winDescription = Panel("WinDescription", surprise.winScreen.transform).AddComponent<TextMesh>();
		surprise.instructions = Panel("SurpriseInstructions", go.transform).AddComponent<TextMesh>();
		surprise.instructions.text = "Tap the stars";
		surprise.continueButton = Button("SurpriseContinueButton", go.transform, ui, "EndSurpriseContinue").gameObject;
		// Off in the scene: while it shows, it switches the main camera off.
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Unlike MenuScene.Prize, the description is passed in as a key such as "SURPRISESTARS", and
	/// the weight is always 1.
	/// </summary>
	static SurpriseItem Prize(string path, string description, DataStorageType type, string field, float amount)
	{
		SurpriseItem prize = new SurpriseItem();
		prize.item = Resources.Load<GameObject>(path);
		prize.weight = 1;
		prize.description = description;
		prize.creditType = type;
		prize.creditField = field;
		prize.creditAmount = amount;
		return prize;
	}

	/// <summary>The prizes the chest shows (Resources "UI/surprise..."): a model with its animator; the objective
	/// meter of the HUD; the chest's "enter" animation ends in "surpriseReady", whose event readies the stars.</summary>
	public static void RegisterPrefabs()
	{
		// Each prize prefab gets a child "model" at the origin, whose "prize" animator has idle,
		// surpriseEnter and surpriseShowcase.
		foreach (string name in new[] { "surpriseStars", "surpriseMagnet", "surpriseShield" })
			LevelPrefabs.Prefab("UI/" + name, go => Animated(LevelPrefabs.Child(go, "model", Vector3.zero), "prize", "surpriseEnter", "surpriseShowcase"));
		LevelPrefabs.Prefab("UI/ObjectiveMeter", go =>
		{
			go.AddComponent<RectTransform>();
			// The same Meter that ObjectiveItem uses, but left enabled here.
			Meter(go);
		});
		AnimationEvents.Register("surpriseReady", "SurpriseReady", 0f);
	}

	/// <summary>
	/// Builds an objective item template: a label plus empty and complete icons. With meter true it
	/// also gets a UIObjectiveMeter that is switched off. It returns the RectTransform that Panel
	/// added.
	/// </summary>
	static RectTransform ObjectiveItem(Transform parent, bool meter)
	{
		GameObject go = Panel("ObjectiveItem", parent);
		UIObjectiveItem item = go.AddComponent<UIObjectiveItem>();
		item.label = Label("ObjectiveText", go.transform);
		item.emptyIcon = Panel("EmptyIcon", go.transform).AddComponent<Image>();
		item.completeIcon = Panel("CompleteIcon", go.transform).AddComponent<Image>();
		if (meter)
			Meter(go).enabled = false;
		return go.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Gives the meter four star icons as children, each with a RectTransform and an Image, in the
	/// order empty, full, complete and failed.
	/// </summary>
	static UIObjectiveMeter Meter(GameObject go)
	{
		UIObjectiveMeter meter = go.AddComponent<UIObjectiveMeter>();
		meter.emptyStar = Icon(go, "MeterEmptyStar");
		meter.fullStar = Icon(go, "MeterFullStar");
		meter.completeStar = Icon(go, "MeterCompleteStar");
		meter.failedStar = Icon(go, "MeterFailedStar");
		return meter;
	}

	static GameObject Icon(GameObject parent, string name)
	{
		// Uses LevelPrefabs.Child rather than Panel, so it also works while a prefab from
		// RegisterPrefabs is being built.
		GameObject go = LevelPrefabs.Child(parent, name, Vector3.zero);
		go.AddComponent<RectTransform>();
		go.AddComponent<Image>();
		return go;
	}

	/// <summary>An animator whose controller has the named states (the first the default).</summary>
	static Animator Animated(GameObject go, string controller, params string[] states)
	{
		RuntimeAnimatorController c = AnimatorSetup.Controller(controller);
		// Every controller starts with idle, so a call with no states, such as "levelComplete",
		// yields a controller with one state.
		AnimatorSetup.AddState(c, "idle", 1f, true, true);
		foreach (string s in states)
			AnimatorSetup.AddState(c, s, 1f);
		Animator animator = go.AddComponent<Animator>();
		animator.runtimeAnimatorController = c;
		return animator;
	}

	// ---- shapes ----

	static GameObject Panel(string name, Transform parent)
	{
		// Every UI object here passes through this method, so each has a RectTransform before its
		// uGUI component is added.
		GameObject go = Scenes.Add(name, parent);
		go.AddComponent<RectTransform>();
		return go;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text t = Panel(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>A uGUI button whose onClick calls target.method, as the inspector wires it.</summary>
	static Button Button(string name, Transform parent, Object target, string method)
	{
		Button b = Panel(name, parent).AddComponent<Button>();
		// A null target (the power-up buttons) adds no listener, and the caller wires its own.
		if (target != null)
			EventWiring.AddPersistentListener(b.onClick, target, method);
		return b;
	}
}

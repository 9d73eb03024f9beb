using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

/// <summary>A level scene: GameState in its level role, GameManager, the level builder and managers, the game UI and
/// its menus, the input object and the cameras, with the references they use.</summary>
public static class LevelScene
{
	public static void Build(string levelFile)
	{
		LevelDesign design = LevelDesign.For(levelFile);
		// The project's layer matrix: the runner passes through what a power-up or a hit has switched off; the level's
		// triggers meet the runner, not the stars, shots and effects (default layer) nor the pickups.
		Physics.IgnoreLayerCollision(LevelPrefabs.PlayerLayer, LevelPrefabs.ExplodedLayer);
		foreach (int layer in new[] { 0, LevelPrefabs.PickupLayer, 12 })
			Physics.IgnoreLayerCollision(LevelPrefabs.TriggerLayer, layer);

		CameraController rig = Scenes.Add<CameraController>("CameraRig");
		rig.gameObject.AddComponent<TweenManager>();
		rig.distance = 6f;
		rig.height = 3f;
		// The sky and fog of the level (one setting, its sky box blank), which the light tunnel puts back.
		SkyAndFogManager sky = rig.gameObject.AddComponent<SkyAndFogManager>();
		sky.skyAndFog.Add(new SkyAndFog());
		sky.skyAndFog[0].skyBox = Resources.Load<Transform>("FX/blank");
		sky.selectedIndex = 0;
		Camera main = Scenes.Add<Camera>("Main Camera", rig.transform);
		main.tag = "MainCamera";
		main.gameObject.AddComponent<CameraShake>();
		Scenes.Add<MeshRenderer>("Fog", main.transform);

		Camera uiCam = Scenes.Add<Camera>("UICamera");
		uiCam.tag = "UICamera";
		uiCam.orthographic = true;
		uiCam.depth = 10f;
		uiCam.transform.position = new Vector3(0f, 500f, 0f);
		UICameraMask mask = Scenes.Add<UICameraMask>("CameraTransition", uiCam.transform);
		mask.cover = Scenes.Add("Cover", mask.transform);
		mask.mask = Scenes.Add("Mask", mask.transform);
		mask.start = Vector3.one * 20f;
		mask.end = Vector3.zero;
		mask.gameObject.SetActive(false);

		if (design.tutorials != null)
		{
			TutorialManager tutorials = Scenes.Add<TutorialManager>("TutorialManager");
			tutorials.tag = "TutorialManager";
			tutorials.tutorials = design.tutorials;
			// After the first tutorial passed, the next jump makes a flyer that the runner touches a ride.
			Scenes.Add<ForceSyncMove>("ForceSyncMove");
			// The star meter's tutorial, played when the meter locks and passed once a tap has sped the runner up.
			if (tutorials.GetTutorialByID(111) != null)
			{
				PowerUpTutorialTrigger speed = tutorials.gameObject.AddComponent<PowerUpTutorialTrigger>();
				speed.powerupName = ItemType.Speed.ToString();
				speed.tutorialID = 111;
			}
		}

		GameState state = Scenes.Add<GameState>("GameState");
		state.mainMenuActive = false;
		state.cam = rig;
		state.tutorialActive = design.tutorials != null;

		LevelBuilder builder = Scenes.Add<LevelBuilder>("LevelBuilder");
		LevelModuleSet set = new LevelModuleSet();
		set.modulesOnScreen = 5;
		set.roadModules.Add(Module("road"));
		builder.moduleSets.Add(set);
		builder.modulesOnScreen = set.modulesOnScreen;
		builder.startModule = Module("start");
		builder.endModule = Module("end");
		builder.totalModules = design.totalModules;
		if (design.lightning)
		{
			// Flashes of the fog every few seconds, with thunder; each strikes what a module's lightning strike fells.
			LightningAnimator lightning = builder.gameObject.AddComponent<LightningAnimator>();
			lightning.lightningActive = lightning.strikeObjects = true;
			lightning.frequencyMinMax = new Vector2(3f, 6f);
			lightning.duration = new Vector2(0.2f, 0.4f);
		}
		foreach (KeyValuePair<int, string> m in design.modules)
		{
			builder.milestoneIDs.Add(m.Key);
			builder.milestones.Add(Module(m.Value));
		}

		ObstacleManager obstacles = Manager<ObstacleManager>("ObstacleManager", design.obstacles, "Obstacles/");
		obstacles.maxPerModule = 2;
		PickupItemManager pickups = Manager<PickupItemManager>("PickupItemManager", design.pickups, "Items/");
		pickups.itemBank.Add(Resources.Load<Transform>("Items/star"));
		pickups.maxItemsInARow = 1000;
		pickups.itemOffset = Vector3.zero;
		Manager<PropManager>("PropManager", null, null);
		Manager<PowerUpManager>("PowerUpManager", design.powerUps, "Items/");
		Scenes.Add<RareItemManager>("RareItemManager");
		GameManager game = Scenes.Add<GameManager>("GameManager");
		game.tag = "ProgressManager";
		game.gameEventTriggers = design.events;
		if (design.lookBacks != null)
			Scenes.Add<LookBackGameManager>("LookBackGameManager").lookBackGameplays = design.lookBacks;

		ObjectPreloader preloader = Scenes.Add<ObjectPreloader>("ObjectPreloader");
		preloader.screenCover = Scenes.Add("ScreenCover", preloader.transform).transform;
		preloader.progressIndicator = Scenes.Add<TextMesh>("Progress", preloader.transform);

		ScreenCapture capture = Scenes.Add<ScreenCapture>("ScreenCapture");
		capture.uiCam = uiCam;
		capture.material = Resources.Load<Material>("Materials/screenCapture");
		Music();
		Scenes.Add<EventSystem>("EventSystem");
		Scenes.Add<GameMessageManager>("GameMessageManager").uiCamera = uiCam;

		// The TouchScript object (tagged "UserInputManager"; the UI switches it off to stop touch input) with the area
		// over the whole screen that takes the swipes and taps, and the handler that turns them (and the back key)
		// into the game's notifications.
		GameObject touch = Scenes.Add("TouchScript", uiCam.transform);
		touch.tag = "UserInputManager";
		GameObject screen = Scenes.Add("Screen", touch.transform);
		screen.transform.localPosition = new Vector3(0f, 0f, 10f);
		screen.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
		GameInputHandler handler = Scenes.Add<GameInputHandler>("GameInput");
		handler.swipeGesture = screen.AddComponent<SwipeGesture>();
		handler.tapGesture = screen.AddComponent<TouchScript.Gestures.TapGesture>();

		LevelUI.Build(uiCam);
	}

	/// <summary>MasterAudio with the level's music: the controller the code names, its playlist started on awake (an
	/// intro, the run's songs, the end).</summary>
	static void Music()
	{
		MasterAudio audio = Scenes.Add<MasterAudio>("MasterAudio");
		MasterAudio.Playlist list = new MasterAudio.Playlist();
		list.playlistName = "LevelMusic";
		foreach (string song in new[] { "SGLevelIntro", "SGLevelRun1", "SGLevelRun2", "SGLevelEnd" })
		{
			MusicSetting setting = new MusicSetting();
			setting.songName = song;
			setting.clip = Resources.Load<AudioClip>("Music/" + song);
			list.MusicSettings.Add(setting);
		}
		audio.musicPlaylists.Add(list);
		PlaylistController controller = Scenes.Add<PlaylistController>("MusicPlaylistController");
		controller.startPlaylistName = list.playlistName;
		controller.startPlaylistOnAwake = true;
	}

	static Transform Module(string name)
	{
		return Resources.Load<Transform>("Modules/" + name);
	}

	/// <summary>A manager on its tagged object, with the items it places at fixed module points (milestones).</summary>
	static T Manager<T>(string tag, List<LevelDesign.Placement> placements, string folder) where T : WorldItemManager
	{
		T manager = Scenes.Add<T>(tag);
		manager.tag = tag;
		List<ItemMilestone> milestones = new List<ItemMilestone>();
		if (placements != null)
		{
			foreach (LevelDesign.Placement p in placements)
			{
				ItemMilestone m = new ItemMilestone();
				m.moduleNumber = p.module;
				m.lane = p.lane;
				m.pointIndex = p.point;
				m.item = Resources.Load<Transform>(folder + p.item);
				m.forcePlacement = true;
				milestones.Add(m);
			}
		}
		manager.milestones = milestones.ToArray();
		return manager;
	}

	/// <summary>The prefabs that a level loads from Resources: the player, the modules, obstacles, pickups, props,
	/// power-ups and effects.</summary>
	public static void RegisterPrefabs()
	{
		LevelPrefabs.Register();
		LevelUI.RegisterPrefabs();
	}
}

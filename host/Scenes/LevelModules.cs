using UnityEngine;
using UnityEngine.StandIn;

/// <summary>The level modules (Resources "Modules/..."): the plain road, the start and the end of a level, and one
/// module for each set-piece or hazard trigger of the game, each a road module holding its trigger.</summary>
public static class LevelModules
{
	public static void Register()
	{
		LevelPrefabs.Module("Modules/start", null);
		LevelPrefabs.Module("Modules/road", null);
		LevelPrefabs.Module("Modules/end", End, false, false);
		LevelPrefabs.Module("Modules/cornerRight", CornerRight, false, false, 4);
		SetPieces();
		MoreSetPieces();
		Tutorial("tutorialLeft", 1, new Vector3(0.8f, 0f, 12f), new Vector3(2f * LevelPrefabs.LaneWidth, 3f, 1f));
		Tutorial("tutorialJump", 2, new Vector3(0f, 0f, 7f), new Vector3(3f * LevelPrefabs.LaneWidth + 1f, 0.6f, 0.6f));
		Tutorial("tutorialSlide", 3, new Vector3(0f, 1.2f, 7f), new Vector3(3f * LevelPrefabs.LaneWidth + 1f, 2f, 0.6f));
	}

	/// <summary>The set pieces, one module each: the trigger and what it works on, blank of art.</summary>
	static void SetPieces()
	{
		const float w = 3f * LevelPrefabs.LaneWidth + 1f;
		// A stretch where the jump is the fancy one.
		LevelPrefabs.Module("Modules/jumpFancy", go => LevelPrefabs.LaneTrigger(go, "jumpFancy", 10f, 16f).AddComponent<JumpFancyTrigger>());
		// A pit: no floor from z 9 to 12, and the trigger in it that takes the controls of who falls in.
		LevelPrefabs.Module("Modules/pit", go =>
		{
			LevelPrefabs.Ground(go, "groundBefore", new Vector3(0f, 0f, 4.5f), new Vector3(w + 1f, 1f, 9f));
			LevelPrefabs.Ground(go, "groundAfter", new Vector3(0f, 0f, 16f), new Vector3(w + 1f, 1f, 8f));
			GameObject pit = LevelPrefabs.LaneTrigger(go, "pit", 10.5f, 3f, 3f);
			pit.transform.localPosition = new Vector3(0f, -4f, 10.5f);
			pit.AddComponent<DeathTrigger>();
		}, false, true, LevelPrefabs.PointsPerLane, false);
		// A low bar the runner is made to slide under.
		LevelPrefabs.Module("Modules/dodgeDown", go =>
		{
			LevelPrefabs.LaneTrigger(go, "dodgeDown", 6f).AddComponent<DodgeDownTrigger>();
			LevelPrefabs.Hazard(go, "bar", new Vector3(0f, 1.2f, 7f), new Vector3(w, 2f, 0.5f));
		});
		// A wall to vault: the jump in the trigger zone carries the runner (its capsule drawn up) over it to the target
		// of its lane.
		LevelPrefabs.Module("Modules/vault", go =>
		{
			VaultTrigger vault = LevelPrefabs.LaneTrigger(go, "vault", 5f, 6f).AddComponent<VaultTrigger>();
			vault.targetPoint = new Transform[3];
			for (int lane = -1; lane <= 1; lane++)
				vault.targetPoint[lane + 1] = LevelPrefabs.Child(go, "vaultTarget" + lane, new Vector3(lane * LevelPrefabs.LaneWidth, 0f, 14f)).transform;
			LevelPrefabs.Hazard(go, "wall", new Vector3(0f, 0f, 10f), new Vector3(w, 0.7f, 1f));
		});
		// A hurdle the runner is pushed to jump by the trigger before it.
		LevelPrefabs.Module("Modules/pushOut", go =>
		{
			PushOutTrigger push = LevelPrefabs.LaneTrigger(go, "pushOut", 4f).AddComponent<PushOutTrigger>();
			push.pushOutType = PushOutType.Jump;
			LevelPrefabs.Hazard(go, "hurdle", new Vector3(0f, 0f, 7f), new Vector3(w, 0.6f, 0.6f));
		});
		// The camera closes in, the run credits a collectable, and a shower of stars flies to the runner.
		LevelPrefabs.Module("Modules/showcase", go =>
		{
			CameraMoveTrigger cam = LevelPrefabs.LaneTrigger(go, "cameraMove", 3f).AddComponent<CameraMoveTrigger>();
			cam.height = 2f;
			cam.distance = 4f;
			LevelPrefabs.LaneTrigger(go, "credit", 8f).AddComponent<CreditPlayStatsTrigger>().fieldName = "collectableItems";
			ReleasePickupItems release = LevelPrefabs.LaneTrigger(go, "release", 14f).AddComponent<ReleasePickupItems>();
			release.numberOfItems = 10;
			release.originOffset = new Vector3(0f, 2f, 4f);
		});
		// A head wind that slows the runner into a struggle that taps win (a short boost) and that fails after 6 s.
		LevelPrefabs.Module("Modules/windTunnel", go =>
		{
			GameObject wind = LevelPrefabs.LaneTrigger(go, "wind", 10f, 14f);
			Struggle(wind, 6f, null);
			wind.AddComponent<Wind>();
		});
		// A sinkhole that pulls the runner down (and drains stars) until taps win, or swallows them.
		LevelPrefabs.Module("Modules/sinkHole", go =>
		{
			GameObject sink = LevelPrefabs.LaneTrigger(go, "sink", 6f, 2f);
			Struggle(sink, 0f, LevelPrefabs.Child(go, "sinkBottom", new Vector3(0f, -1.5f, 6f)).transform);
			sink.AddComponent<SinkTrigger>();
		});
		// A rail over a gap that hurts who does not jump it.
		LevelPrefabs.Module("Modules/gapRail", go => LevelPrefabs.LaneTrigger(go, "gapRail", 10f, 2f, 1f).AddComponent<GapRailTrigger>());
		// Past this trigger the swipes no longer steer.
		LevelPrefabs.Module("Modules/suspendSwipe", go => LevelPrefabs.LaneTrigger(go, "suspendSwipe", 4f).AddComponent<SuspendSwipeTrigger>());
	}

	/// <summary>The set pieces of Level04, one module each (and the items that the obstacle manager places on them).</summary>
	static void MoreSetPieces()
	{
		const float w = 3f * LevelPrefabs.LaneWidth + 1f;
		// A wall beside the left lane: from that lane, the jump in the zone carries the runner onto the wall and along it.
		LevelPrefabs.Module("Modules/wallRun", go =>
		{
			go.AddComponent<WallRunModule>();
			WallRunTrigger wall = LevelPrefabs.LaneTrigger(go, "wallRunEnter", 5f, 6f).AddComponent<WallRunTrigger>();
			wall.lane = Lane.Left;
			wall.targetPoints = new Transform[] { Point(go, "wallStart", -1, 1.5f, 12f), Point(go, "wallEnd", -1, 1.5f, 19f) };
		});
		// A bar overhead: the jump in the zone swings the runner up onto it; the trigger past it lands them.
		LevelPrefabs.Module("Modules/barJump", go =>
		{
			BarJumpTrigger up = LevelPrefabs.LaneTrigger(go, "jumpToBar", 4f, 4f).AddComponent<BarJumpTrigger>();
			up.jumpToBar = true;
			up.targetPoint = LanePoints(go, "bar", 2.5f, 10f);
			GameObject land = LevelPrefabs.LaneTrigger(go, "landFromBar", 12f, 2f);
			land.transform.localPosition = new Vector3(0f, 3f, 12f);
			land.GetComponent<BoxCollider>().center = new Vector3(0f, -1.5f, 0f);
			BarJumpTrigger down = land.AddComponent<BarJumpTrigger>();
			down.landFromBar = true;
			down.targetPoint = LanePoints(go, "landing", 0f, 18f);
		});
		// A wall with a gap under it: the jump in the zone before it rolls the runner through.
		LevelPrefabs.Module("Modules/roll", go =>
		{
			RollTrigger roll = LevelPrefabs.LaneTrigger(go, "roll", 6f, 4f).AddComponent<RollTrigger>();
			roll.target = LanePoints(go, "rollTarget", 0f, 14f);
			roll.theWallCollider = LevelPrefabs.Hazard(go, "wall", new Vector3(0f, 0f, 10f), new Vector3(w, 3f, 1f)).GetComponent<Collider>();
		});
		// A laser beam across the lanes at head height, its length and turn computed from its ends: slide under it.
		LevelPrefabs.Module("Modules/laserBeam", go => Beam(LevelPrefabs.Child(go, "laserBeam", new Vector3(0f, 1.3f, 12f))));
		// A column of three lasers over the lanes (low, at head height, high) of which one or two shine, the lit ones
		// moving up and down the column: jump the low one, slide under the others.
		Transform beamPrefab = Assets.Prefab("FX/laserBeam", Beam).transform;
		Transform filler = Assets.Prefab("FX/laserFiller", f => f.AddComponent<MeshRenderer>()).transform;
		LevelPrefabs.Module("Modules/multiLaser", go =>
		{
			MultiLaserBeam lasers = LevelPrefabs.Child(go, "multiLaserBeam", new Vector3(0f, 0f, 12f)).AddComponent<MultiLaserBeam>();
			lasers.laserBeam = beamPrefab;
			lasers.laserFiller = filler;
			// Each beam is at the runner's height and above its step, so a lit one is hit.
			lasers.start = new Vector3(0f, 0.6f, 0f);
			lasers.offset = new Vector3(0f, 0.6f, 0f);
			lasers.alternateTime = 1.5f;
			lasers.fadeInAnimCuve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		});
		Assets.Prefab("FX/laserHitFlashFX", go => { });
		// The module that the obstacle manager places the laser gun on.
		LevelPrefabs.Module("Modules/laserGun", null);
		// A laser gun that the runner passes: it turns to the runner's lane and fires along it for 3 s.
		Placed("Obstacles/laserGun", go =>
		{
			GameObject group = LevelPrefabs.Child(go, "laserGroup", Vector3.zero);
			RaycastEveryFrame ray = go.AddComponent<RaycastEveryFrame>();
			ray.layers = 1 << LevelPrefabs.PlayerLayer;
			ray.positionOffset = Vector3.up;
			go.AddComponent<Animator>();
			LaserGunTrigger gun = go.AddComponent<LaserGunTrigger>();
			gun.laserGroup = group.transform;
			gun.laserGlow = LevelPrefabs.Child(group, "glow", Vector3.up);
			gun.laserBeam = LevelPrefabs.Child(group, "beam", Vector3.up);
			gun.laserBeam.AddComponent<MeshFilter>();
			gun.laserBeam.AddComponent<LaserBeamBuilder>();
		});
		// Lightning that shows in the runner's lane behind them, then strikes forward along it.
		Placed("Obstacles/lightning", go =>
		{
			GameObject bolt = LevelPrefabs.Child(go, "lightningGroup", Vector3.zero);
			LevelPrefabs.Trigger<BoxCollider>(bolt).size = new Vector3(1f, 3f, 1f);
			bolt.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0.5f);
			bolt.tag = "DeathCollider";
			go.AddComponent<LightningTrigger>().lightningGroup = bolt;
		});
		// The trigger of the module's lightning strike, which fells a chimney into the left lane.
		Placed("Obstacles/lightningStrike", go => go.AddComponent<LightningStrikeTrigger>());
		LevelPrefabs.Module("Modules/lightning", go =>
		{
			LightningStrike strike = go.AddComponent<LightningStrike>();
			strike.objsToHide = new GameObject[] { LevelPrefabs.Child(go, "chimney", new Vector3(-w, 0f, 16f)) };
			strike.objsToShow = new GameObject[] { LevelPrefabs.Hazard(go, "chimneyFallen", new Vector3(-LevelPrefabs.LaneWidth, 0f, 16f), new Vector3(1f, 1f, 3f)) };
			strike.pointsToCheck = strike.pointsToCheckWhenReversed = new Point[0];
		});
		// A trigger that, a moment after the runner enters it, tells them to swipe over to another lane (unless they
		// already did).
		LevelPrefabs.Module("Modules/multiLaneTutorial", go => LevelPrefabs.LaneTrigger(go, "multiLaneTutorial", 4f).AddComponent<MultiLaneTutorialTrigger>().triggerDelay = 0.3f);
		// The museum: the window of its entrance (shattered by a run through it when closed, with the break-through
		// move), security doors that close over the centre lane unless the runner smashes their console, and the
		// windows of the exit, shattered from a side lane.
		Assets.Prefab("FX/shatteredWindow", go => { });
		LevelPrefabs.Module("Modules/museum", go =>
		{
			MuseumEnterTrigger enter = Windows(go, "museumEnter", 3f, 1);
			LevelPrefabs.LaneTrigger(go, "windowBreak", 1f).AddComponent<WindowBreakAnimTrigger>().museumEnterTrigger = enter;
			GameObject doorway = LevelPrefabs.Child(go, "securityDoors", new Vector3(0f, 0f, 12f));
			MuseumSecurityDoors doors = doorway.AddComponent<MuseumSecurityDoors>();
			doors.obstacle = doorway.AddComponent<Obstacle>();
			doors.distanceTrigger = doorway.GetComponent<PlayerDistanceTrigger>();
			doors.distanceTrigger.triggerSecondsEarlier = 1.5f;
			doors.closingDuration = 0.6f;
			doors.leftDoors = new Transform[] { Door(doorway, -1) };
			doors.rightDoors = new Transform[] { Door(doorway, 1) };
			doors.console = LevelPrefabs.Child(doorway, "console", new Vector3(0f, 0f, -3f));
			doors.activeConsole = LevelPrefabs.Child(doorway, "activeConsole", new Vector3(0f, 0f, -3f));
			GameObject console = LevelPrefabs.LaneTrigger(doorway, "consoleTrigger", -3f);
			console.GetComponent<BoxCollider>().size = new Vector3(LevelPrefabs.LaneWidth, 3f, 1f);
			console.AddComponent<MuseumSecurityDoorConsole>().securityDoors = doors;
			Windows(go, "museumExit", 18f, 2).exitTrigger = true;
		});
		// A chain of crystals falling ahead in the runner's lane, and a crystal that falls into the left lane.
		Assets.Prefab("FX/crystal", go => { });
		Transform set = Assets.Prefab("FX/fallingCrystalSet", go =>
		{
			go.layer = LevelPrefabs.TriggerLayer;
			FallingCrystalSet crystals = go.AddComponent<FallingCrystalSet>();
			crystals.theCollider = LevelPrefabs.Trigger<BoxCollider>(go);
			crystals.theCollider.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
			crystals.fx = LevelPrefabs.Child(go, "fx", Vector3.zero);
			crystals.crystals = new GameObject[] { Resources.Load<GameObject>("FX/crystal") };
		}).transform;
		Placed("Obstacles/crystalChain", go =>
		{
			CrystalChainTrigger chain = go.AddComponent<CrystalChainTrigger>();
			chain.crystalSet = set.GetComponent<FallingCrystalSet>();
			chain.startOffset = 8f;
		});
		LevelPrefabs.Module("Modules/crystals", go =>
		{
			GameObject fall = LevelPrefabs.Child(go, "crystalFall", new Vector3(-LevelPrefabs.LaneWidth, 0f, 14f));
			fall.AddComponent<Obstacle>().variations.Add(LevelPrefabs.Hazard(fall, "crystalSmall", Vector3.zero, new Vector3(1f, 2f, 1f)));
			CrystalFallTrigger falling = fall.AddComponent<CrystalFallTrigger>();
			falling.GetComponent<PlayerDistanceTrigger>().triggerSecondsEarlier = 1f;
			falling.fx = LevelPrefabs.Child(fall, "fx", Vector3.zero);
			falling.turnOnCrystalTime = 0.3f;
		});
		// A stinging star, a trigger that turns the runner to look back, and one that makes a runner in the air drop
		// and slide.
		LevelPrefabs.Module("Modules/hazards", go =>
		{
			GameObject sting = LevelPrefabs.LaneTrigger(go, "damageStar", 4f);
			sting.AddComponent<BreakableObstacle>();
			AnimationSetup.AddClip(sting.AddComponent<Animation>(), AnimationSetup.Clip("damageStarIdle", 1f, WrapMode.Loop), true);
			sting.AddComponent<DamageItem>();
			AnimTrigger look = LevelPrefabs.LaneTrigger(go, "lookBack", 8f).AddComponent<AnimTrigger>();
			look.onEnterInactive = look.onStayActive = look.onStayInactive = look.onExitActive = "";
			look.onEnterActive = "lookbackRight";
			look.onExitInactive = "lookbackRight";
			GameObject land = LevelPrefabs.LaneTrigger(go, "landPlayer", 13f, 2f);
			land.transform.localPosition = new Vector3(0f, 1.5f, 13f);
			land.AddComponent<LandPlayerTrigger>();
		});
		// Two removers of the obstacles placed on this module: rays back along the centre lane, and a trigger over the
		// right lane.
		LevelPrefabs.Module("Modules/obstacleRemovers", go =>
		{
			ObstacleRemoverRaycast rays = LevelPrefabs.Child(go, "removerRays", new Vector3(0f, 0f, 19f)).AddComponent<ObstacleRemoverRaycast>();
			rays.lanes = new Lane[] { Lane.Center };
			rays.distance = 18f;
			rays.delay = 0.5f;
			GameObject remover = LevelPrefabs.LaneTrigger(go, "remover", 11f, 4f);
			remover.GetComponent<BoxCollider>().size = new Vector3(1f, 3f, 4f);
			remover.transform.localPosition = new Vector3(LevelPrefabs.LaneWidth, 0f, 11f);
			LevelPrefabs.Kinematic(remover);
			remover.AddComponent<ObstacleRemover>();
		});
		// The module of a shield to pick up and a barrier that the shield passes (the pass-through on the shield's effect).
		LevelPrefabs.Module("Modules/passThrough", null);
		// The flyer ride: the trigger sends a flyer swooping in under the runner, who rides it on.
		LevelPrefabs.Prefab("Obstacles/Flyer", go =>
		{
			go.tag = "DeathCollider";
			go.layer = LevelPrefabs.ObstacleLayer;
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.6f, 1.5f);
			go.AddComponent<Rigidbody>();
			go.AddComponent<Animator>();
			Obstacle obstacle = go.AddComponent<Obstacle>();
			obstacle.allowedRotationIncrement = 0;
			go.AddComponent<SyncMove>();
			FlyerAnimator flyer = go.AddComponent<FlyerAnimator>();
			flyer.targetMark = LevelPrefabs.Child(go, "targetMark", Vector3.zero).transform;
			flyer.screamSoundName = flyer.rocketSoundName = "";
			obstacle.breakableObstacle = flyer;
		});
		// The end of the flyer's swoop (an animation event) starts the ride.
		AnimationEvents.Register("syncFlyerEnterSwoop", "StartSyncMove", 0.5f);
		LevelPrefabs.Module("Modules/flyerRide", go => LevelPrefabs.LaneTrigger(go, "flyerSyncMove", 4f).AddComponent<FlyerSyncMoveTrigger>().flyer = Resources.Load<Transform>("Obstacles/Flyer"));
		// The light tunnel: the runner hovers in it until they swerve into its right wall, then runs on.
		GameObject tunnel = Assets.Prefab("FX/lightTunnel", go =>
		{
			LightTunnel light = go.AddComponent<LightTunnel>();
			light.playerStartPoint = LevelPrefabs.Child(go, "playerStart", Vector3.zero).transform;
			light.camController = LevelPrefabs.Child(go, "tunnelCam", new Vector3(0f, 2f, -5f)).AddComponent<CameraController>();
			LevelPrefabs.Child(light.camController.gameObject, "camera", Vector3.zero).AddComponent<Camera>();
			LevelPrefabs.Hazard(go, "rightWall", new Vector3(4.8f, 0f, 0f), new Vector3(1f, 3f, 3f));
		});
		LevelPrefabs.Module("Modules/lightTunnel", go =>
		{
			GameObject entrance = LevelPrefabs.LaneTrigger(go, "lightTunnel", 6f);
			entrance.AddComponent<WorldItem>().parentModule = go.transform;
			LightTunnelTrigger light = entrance.AddComponent<LightTunnelTrigger>();
			light.lightTunnel = tunnel;
			light.localPosition = new Vector3(0f, -200f, 0f);
			light.replacement = Resources.Load<Transform>("Items/magnetPowerUp");
		});
	}

	/// <summary>A laser beam across the lanes, its length and turn computed from its ends.</summary>
	static void Beam(GameObject beam)
	{
		const float w = 3f * LevelPrefabs.LaneWidth + 1f;
		LaserBeam laser = beam.AddComponent<LaserBeam>();
		laser.origin = LevelPrefabs.Hazard(beam, "origin", Vector3.zero, new Vector3(1f, 0.2f, 0.2f)).transform;
		laser.origin.GetComponent<BoxCollider>().center = new Vector3(0.5f, 0f, 0f);
		laser.target = LevelPrefabs.Child(beam, "target", Vector3.zero).transform;
		laser.moveOriginTo = new Vector3(-w / 2f, 0f, 0f);
		laser.moveTargetTo = new Vector3(w / 2f, 0f, 0f);
		AimConstraint aim = beam.GetComponent<AimConstraint>();
		aim.constrainedObject = laser.origin;
		aim.targets = new MayaConstraint.Target[] { new MayaConstraint.Target() };
		aim.targets[0].target = laser.target;
	}

	/// <summary>A point at a lane of a module, raised.</summary>
	static Transform Point(GameObject module, string name, int lane, float y, float z)
	{
		return LevelPrefabs.Child(module, name + lane, new Vector3(lane * LevelPrefabs.LaneWidth, y, z)).transform;
	}

	/// <summary>A target in each lane, left to right, as a tween picks it by the runner's lane.</summary>
	static Transform[] LanePoints(GameObject module, string name, float y, float z)
	{
		return new Transform[] { Point(module, name, -1, y, z), Point(module, name, 0, y, z), Point(module, name, 1, y, z) };
	}

	/// <summary>An item the obstacle manager places on a lane point: its Obstacle (turned with the module) and a trigger
	/// across the three lanes that the runner meets.</summary>
	static void Placed(string path, System.Action<GameObject> build)
	{
		LevelPrefabs.Prefab(path, go =>
		{
			go.layer = LevelPrefabs.TriggerLayer;
			BoxCollider box = LevelPrefabs.Trigger<BoxCollider>(go);
			box.size = new Vector3(3f * LevelPrefabs.LaneWidth + 1f, 3f, 1f);
			box.center = new Vector3(0f, 1.5f, 0f);
			Obstacle obstacle = go.AddComponent<Obstacle>();
			obstacle.itemType = ItemType.Obstacle;
			obstacle.allowedRotationIncrement = 0;
			build(go);
		});
	}

	/// <summary>The trigger of a museum window line: a window (and its shattered copy) for each of count lanes.</summary>
	static MuseumEnterTrigger Windows(GameObject module, string name, float z, int count)
	{
		MuseumEnterTrigger windows = LevelPrefabs.LaneTrigger(module, name, z).AddComponent<MuseumEnterTrigger>();
		windows.windows = new Transform[count];
		windows.shatteredWindows = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			windows.windows[i] = LevelPrefabs.Child(windows.gameObject, "window" + i, Vector3.zero).transform;
			windows.shatteredWindows[i] = Resources.Load<Transform>("FX/shatteredWindow");
		}
		return windows;
	}

	/// <summary>A security door on one side of the centre lane, open (at x 0 of its frame) until it slides 1.1 in.</summary>
	static Transform Door(GameObject doorway, int side)
	{
		GameObject frame = LevelPrefabs.Child(doorway, side < 0 ? "leftFrame" : "rightFrame", new Vector3(side * 1.9f, 0f, 0f));
		return LevelPrefabs.Hazard(frame, "door", Vector3.zero, new Vector3(1.6f, 3f, 0.5f)).transform;
	}

	/// <summary>The tap-to-win struggle of a hazard (with the obstacle it counts as): fails after failTime, or at the
	/// bottom it pulls the runner to; stops the run while it lasts when it pulls.</summary>
	static void Struggle(GameObject go, float failTime, Transform bottom)
	{
		StruggleMiniGame struggle = go.AddComponent<StruggleMiniGame>();
		struggle.failTime = failTime;
		struggle.destinationPoint = bottom;
		struggle.failAtDestinationPoint = bottom != null;
		struggle.disableRun = struggle.disableJump = struggle.disableLaneChange = bottom != null;
		Obstacle obstacle = go.AddComponent<Obstacle>();
		obstacle.allowedRotationIncrement = 0;
	}

	/// <summary>A tutorial module: the trigger that plays the tutorial and the hazard it teaches to pass.</summary>
	static void Tutorial(string name, int tutorialID, Vector3 hazardAt, Vector3 hazardSize)
	{
		LevelPrefabs.Module("Modules/" + name, go =>
		{
			LevelPrefabs.LaneTrigger(go, "tutorialTrigger", 2f).AddComponent<TutorialTrigger>().tutorialID = tutorialID;
			LevelPrefabs.Hazard(go, "hazard", hazardAt, hazardSize);
		}, true);
	}

	/// <summary>The road turns right at z 10: the trigger that readies the turn, the pivot, a wall straight on and the
	/// floor and hook of the way out along +x.</summary>
	static void CornerRight(GameObject go)
	{
		TurnCornerTrigger corner = LevelPrefabs.LaneTrigger(go, "turnCorner", 2f, 2f).AddComponent<TurnCornerTrigger>();
		corner.turnRight = true;
		corner.pivot = LevelPrefabs.Child(go, "pivot", new Vector3(0f, 0f, 10f)).transform;
		LevelPrefabs.Hazard(go, "wall", new Vector3(0f, 0f, 13.5f), new Vector3(8f, 4f, 1f));
		LevelPrefabs.Ground(go, "groundOut", new Vector3(5f, 0f, 10f), new Vector3(14f, 1f, 3f * LevelPrefabs.LaneWidth + 2f));
		Transform hook = LevelPrefabs.Child(go, "hook", new Vector3(10f, 0f, 10f)).transform;
		hook.localRotation = Quaternion.Euler(0f, 90f, 0f);
	}

	/// <summary>The last module: the trigger that moves the level on past its last module (the fall limit far below),
	/// the trigger that ends the level, a star coin, then the trigger that lifts the runner away.</summary>
	static void End(GameObject go)
	{
		LevelPrefabs.LaneTrigger(go, "endOfLevelModule", 1f).AddComponent<EndOfLevelModuleTrigger>();
		LevelPrefabs.LaneTrigger(go, "completeLevel", 4f).AddComponent<CompleteLevelTrigger>();
		ElevatePlayerTrigger elevate = LevelPrefabs.LaneTrigger(go, "elevatePlayer", 12f).AddComponent<ElevatePlayerTrigger>();
		elevate.elevateFX = LevelPrefabs.Child(go, "elevateFX", new Vector3(0f, 0f, 12f));
		elevate.starSpreadFX = LevelPrefabs.Child(go, "starSpreadFX", new Vector3(0f, 0f, 12f));
		elevate.elevateLightFX = LevelPrefabs.Child(elevate.elevateFX, "light", Vector3.zero).AddComponent<ParticleSystem>();
		elevate.starDustFX = LevelPrefabs.Child(elevate.starSpreadFX, "dust", Vector3.zero).AddComponent<ParticleSystem>();
		elevate.finalDestination = LevelPrefabs.Child(go, "finalDestination", new Vector3(0f, 25f, 30f)).transform;
		// A star coin over the centre lane that falls as the runner nears it (or as the level ends) and floats.
		GameObject coin = LevelPrefabs.Child(go, "starCoin", new Vector3(0f, 0f, 8f));
		coin.layer = LevelPrefabs.PickupLayer;
		LevelPrefabs.Trigger<SphereCollider>(coin).center = new Vector3(0f, 0.8f, 0f);
		LevelPrefabs.Kinematic(coin);
		Animation clips = coin.AddComponent<Animation>();
		AnimationSetup.AddClip(clips, AnimationSetup.Clip("starCoinFalling", 0.5f));
		AnimationSetup.AddClip(clips, AnimationSetup.Clip("starCoinFloat", 1f, WrapMode.Loop));
		StarCoinFallAnimTrigger fall = coin.AddComponent<StarCoinFallAnimTrigger>();
		fall.anim = clips;
		fall.playerDistanceTrigger = coin.GetComponent<PlayerDistanceTrigger>();
		fall.playerDistanceTrigger.triggerSecondsEarlier = 1f;
		fall.pickupItem = coin.AddComponent<PickupItem>();
		fall.pickupItem.pointsWorth = 5;
		fall.dustFX = LevelPrefabs.Child(coin, "dust", Vector3.zero).AddComponent<ParticleSystem>();
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>The prefabs a level loads from Resources, blank of art: the runners (Characters/&lt;name&gt;) with the
/// power-ups they carry, the level modules with their lane points, and the obstacles, pickups and power-up items
/// the managers place on those points.</summary>
public static class LevelPrefabs
{
	public const float ModuleLength = 20f;
	public const int PointsPerLane = 10;
	public const float LaneWidth = 1.6f;
	public const int GroundLayer = 8, PlayerLayer = 9, PickupLayer = 10, ObstacleLayer = 11, TriggerLayer = 13, ExplodedLayer = 16;

	static readonly Lane[] lanes = { Lane.Left, Lane.Center, Lane.Right };

	public static void Register()
	{
		Transform fx = Prefab("FX/blank", go => { }).transform;
		Prefab("FX/starSplashFX", go => go.AddComponent<ParticleSystem>());
		Transform projectile = Prefab("Items/projectileStar", go =>
		{
			SphereCollider sphere = Trigger<SphereCollider>(go);
			sphere.radius = 0.3f;
			Kinematic(go);
			go.AddComponent<Projectile>();
			WeaponTrigger weapon = go.AddComponent<WeaponTrigger>();
			weapon.weaponType = WeaponType.Star;
			weapon.theCollider = sphere;
		}).transform;

		PowerUp[] powerUps = PowerUps();
		RuntimeAnimatorController controller = PlayerAnimator();
		AnimationEvents.Register("runnerSpawn", "PlayerLanded", 0.4f);
		AnimationEvents.Register("runnerSpawn", "ActivateStartMenu", 1f);
		foreach (string name in new[] { "player00", "player01" })
			Player(name, controller, powerUps, projectile, fx);

		RegisterItems();
		LevelModules.Register();
	}

	// ---- the runner ----

	static void Player(string name, RuntimeAnimatorController controller, PowerUp[] powerUps, Transform projectile, Transform fx)
	{
		Prefab("Characters/" + name, go =>
		{
			go.layer = PlayerLayer;
			CharacterController body = go.AddComponent<CharacterController>();
			body.center = new Vector3(0f, 1f, 0f);
			body.height = 2f;
			body.radius = 0.4f;
			go.AddComponent<Animator>().runtimeAnimatorController = controller;
			go.AddComponent<TweenManager>();
			RaycastEveryFrame ray = go.AddComponent<RaycastEveryFrame>();
			ray.layers = 1 << ObstacleLayer;
			PowerUpper powerUpper = go.AddComponent<PowerUpper>();
			powerUpper.powerUps = (PowerUp[])powerUps.Clone();
			powerUpper.attachTo = new Transform[powerUps.Length];
			for (int i = 0; i < powerUps.Length; i++)
				powerUpper.attachTo[i] = go.transform;
			FXHandler fxHandler = go.AddComponent<FXHandler>();
			for (int i = 0; i < 8; i++)
			{
				FXHandler.CharacterFX entry = new FXHandler.CharacterFX();
				entry.fx = fx;
				fxHandler.fxList.Add(entry);
			}
			ShootingManager shooter = go.AddComponent<ShootingManager>();
			shooter.projectileObject = projectile;
			shooter.ignoreColliders = new Collider[] { body };
			shooter.poolCount = 3;

			Transform cameraTarget = Child(go, "cameraTarget", new Vector3(0f, 2f, 0f)).transform;
			Child(go, "listener", Vector3.up).AddComponent<AudioListener>().enabled = false;
			GameObject weaponObject = Child(go, "weapon", Vector3.up);
			SphereCollider weaponSphere = Trigger<SphereCollider>(weaponObject);
			weaponSphere.radius = 0.6f;
			weaponSphere.enabled = false;
			Kinematic(weaponObject);
			WeaponTrigger weapon = weaponObject.AddComponent<WeaponTrigger>();
			weapon.theCollider = weaponSphere;

			CharacterMotor motor = go.AddComponent<CharacterMotor>();
			motor.cameraTarget = cameraTarget;
			motor.weaponTrigger = weapon;
			motor.shadow = Child(go, "shadow", Vector3.zero);
			motor.levelSetSettings = new PlayerLevelSpecifics[] { new PlayerLevelSpecifics() };
			motor.speedTurnTriggerDistance = 0.5f;
			PlayerState s = motor.state;
			s.jumpEnabled = s.dodgeDownEnabled = s.laneChangeEnabled = s.vaultEnabled = s.wallRunEnabled = true;
			s.barJumpEnabled = s.quickVaultEnabled = s.standingUp = true;

			// The hair, blown back by a head wind.
			WindReaction wind = go.AddComponent<WindReaction>();
			wind.hairDynamicBone = Child(go, "hair", new Vector3(0f, 1.8f, 0f)).AddComponent<DynamicBone>();
			wind.minForce = 0.001f;
			wind.maxForce = 0.005f;
			wind.axis = -Vector3.forward;
			// The second runner, fast on his feet, warps (hidden and untouchable for a moment) as he changes lane,
			// jumps, drops and slides.
			if (name == "player01")
			{
				WarpController warp = go.AddComponent<WarpController>();
				warp.playerMotor = motor;
				warp.objectToHide = new Renderer[] { Child(go, "body", Vector3.zero).AddComponent<SkinnedMeshRenderer>() };
				warp.fx = Child(go, "warpFX", Vector3.zero).AddComponent<ParticleSystem>();
				warp.sound = "warp";
			}
		});
	}

	/// <summary>The states the code plays or waits for, and the ones its flags lead to; "runnerSpawn" carries the
	/// animation events that end the spawn (the landing shake, then the start menu).</summary>
	static RuntimeAnimatorController PlayerAnimator()
	{
		RuntimeAnimatorController c = AnimatorSetup.Controller("runner");
		AnimatorSetup.AddState(c, "idle", 1f, true, true);
		AnimatorSetup.AddState(c, "runnerSpawn", 1.2f);
		AnimatorSetup.AddState(c, "navRun", 0.7f, true);
		AnimatorSetup.AddState(c, "navJump", 0.6f);
		AnimatorSetup.AddState(c, "navDodgeDown", 0.87f);
		AnimatorSetup.AddState(c, "navHover", 0.7f, true);
		AnimatorSetup.AddState(c, "inAirMoves", 0.8f, false, false, "inAirMoves");
		AnimatorSetup.AddState(c, "stomp", 0.6f);
		AnimatorSetup.AddState(c, "die", 1.5f);
		AnimatorSetup.AddState(c, "vault", 0.8f);
		AnimatorSetup.AddState(c, "roll", 0.6f);
		AnimatorSetup.AddState(c, "jumpBig", 1f);
		AnimatorSetup.AddState(c, "jumpFancy", 0.8f);
		AnimatorSetup.AddState(c, "landFromBar", 0.5f);
		AnimatorSetup.AddTransition(c, null, "runnerSpawn", 0f, -1f, "spawn");
		AnimatorSetup.AddTransition(c, null, "die", 0.1f, -1f, "fail");
		AnimatorSetup.AddTransition(c, "runnerSpawn", "navRun", 0.1f, -1f, "running");
		AnimatorSetup.AddTransition(c, "navRun", "navJump", 0.1f, -1f, "jumping");
		AnimatorSetup.AddTransition(c, "navJump", "navRun", 0.1f, -1f, "!jumping", "isGrounded");
		AnimatorSetup.AddTransition(c, "navRun", "navDodgeDown", 0.1f, -1f, "dodgeDown");
		AnimatorSetup.AddTransition(c, "navDodgeDown", "navRun", 0.1f, -1f, "!dodgeDown");
		AnimatorSetup.AddTransition(c, "navRun", "navHover", 0.2f, -1f, "hover");
		foreach (string move in new[] { "vault", "roll", "jumpFancy" })
		{
			AnimatorSetup.AddTransition(c, null, move, 0.1f, -1f, move);
			AnimatorSetup.AddTransition(c, move, "navRun", 0.1f, -1f, "!" + move);
		}
		AnimatorSetup.AddTransition(c, null, "landFromBar", 0.1f, -1f, "landFromBar");
		AnimatorSetup.AddTransition(c, "landFromBar", "navRun", 0.1f, 1f);
		AnimatorSetup.AddTransition(c, null, "jumpBig", 0.1f, -1f, "jumpingBig");
		AnimatorSetup.AddTransition(c, "jumpBig", "navRun", 0.1f, -1f, "!jumpingBig");
		AnimatorSetup.AddTransition(c, "navHover", "navRun", 0.2f, -1f, "!hover");
		return c;
	}

	/// <summary>The player's power-ups (PowerUpper instantiates one of each): their durations, trigger spheres and
	/// effects as PowerUp and its kinds look them up.</summary>
	static PowerUp[] PowerUps()
	{
		List<PowerUp> list = new List<PowerUp>();
		list.Add(PowerUpPrefab<PowerUpMagnet>(ItemType.Magnet, 8f, null));
		list.Add(PowerUpPrefab<PowerUpMultiplier>(ItemType.Multiplier, 8f, null));
		// The shield, and on its effect (shown while it lasts) the trigger that lets it pass a death collider once.
		list.Add(PowerUpPrefab<PowerUpShield>(ItemType.Shield, 8f, go =>
		{
			Trigger<SphereCollider>(go).radius = 1.2f;
			GameObject fx = go.GetComponent<PowerUp>().fx;
			Trigger<SphereCollider>(fx).radius = 0.6f;
			Kinematic(fx);
			fx.AddComponent<PassThroughTrigger>();
		}));
		list.Add(PowerUpPrefab<PowerUpSpeed>(ItemType.Speed, 5f, go => Trigger<SphereCollider>(go).radius = 1.2f));
		list.Add(PowerUpPrefab<PowerUpLeap>(ItemType.Leap, 2.5f, null));
		list.Add(PowerUpPrefab<PowerUpStomp>(ItemType.Stomp, 1f, go =>
		{
			PowerUpStomp stomp = go.GetComponent<PowerUpStomp>();
			stomp.variations = new GameObject[] { Child(go, "shockwave", Vector3.zero), Child(go, "shockwaveBig", Vector3.zero) };
			foreach (GameObject v in stomp.variations)
				v.AddComponent<Animator>();
			stomp.preStompFX = Child(go, "preStomp", Vector3.zero);
		}));
		list.Add(PowerUpPrefab<PowerUpFlythrough>(ItemType.Flythrough, 5f, null));
		return list.ToArray();
	}

	static PowerUp PowerUpPrefab<T>(ItemType type, float duration, Action<GameObject> extra) where T : PowerUp
	{
		GameObject prefab = Prefab("PowerUps/" + type, go =>
		{
			T p = go.AddComponent<T>();
			p.type = type;
			p.defaultDuration = duration;
			p.fx = Child(go, "fx", Vector3.up);
			p.fx.AddComponent<MeshRenderer>();
			if (extra != null)
				extra(go);
		});
		return prefab.GetComponent<T>();
	}

	// ---- what the managers place ----

	static void RegisterItems()
	{
		// A star: a kinematic body, as its flight to the runner (magnet, released stars) moves it.
		Prefab("Items/star", go =>
		{
			Trigger<SphereCollider>(go).center = new Vector3(0f, 0.8f, 0f);
			go.AddComponent<PickupItem>().pointsWorth = 1;
			Kinematic(go);
			go.AddComponent<MoveToCharacter>().enabled = false;
		});
		Prefab("Items/surpriseGift", go =>
		{
			PickupItem item = go.AddComponent<PickupItem>();
			item.pointsWorth = 5;
			item.useManagerPitch = false;
			GameObject gift = Child(go, "gift", Vector3.zero);
			Trigger<SphereCollider>(gift).center = new Vector3(0f, 0.8f, 0f);
			AnimationSetup.AddClip(gift.AddComponent<Animation>(), AnimationSetup.Clip("surpriseBounce", 1f, WrapMode.Loop), true);
			gift.AddComponent<SurpriseTrigger>();
		});
		foreach (ItemType type in new[] { ItemType.Magnet, ItemType.Multiplier, ItemType.Shield, ItemType.Speed, ItemType.Leap, ItemType.Stomp, ItemType.Flythrough })
		{
			ItemType t = type;
			Prefab("Items/" + t.ToString().ToLower() + "PowerUp", go =>
			{
				Trigger<SphereCollider>(go).center = new Vector3(0f, 1f, 0f);
				go.AddComponent<PowerUpItem>().itemType = t;
			});
		}
		Obstacle("Obstacles/barrier", new Vector3(1f, 1f, 1f), null);
		Obstacle("Obstacles/guard", new Vector3(1f, 2f, 1f), go =>
		{
			BreakableObstacle enemy = go.AddComponent<BreakableObstacle>();
			enemy.weaponTypes = WeaponType.Feet | WeaponType.Flyer | WeaponType.Star;
			enemy.playStatCredit = "guards";
			enemy.scorePoints = 50;
			go.GetComponent<Obstacle>().breakableObstacle = enemy;
		});
	}

	/// <summary>An obstacle the ObstacleManager places on a lane point: its DeathCollider box on the obstacle layer.</summary>
	static void Obstacle(string path, Vector3 size, Action<GameObject> extra)
	{
		Prefab(path, go =>
		{
			go.layer = ObstacleLayer;
			go.tag = "DeathCollider";
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.center = new Vector3(0f, size.y / 2f, 0f);
			Obstacle obstacle = go.AddComponent<Obstacle>();
			obstacle.dimensions = size;
			obstacle.allowedRotationIncrement = 0;
			obstacle.itemType = ItemType.Obstacle;
			if (extra != null)
				extra(go);
		});
	}

	// ---- shapes ----

	/// <summary>A prefab; a world item's own references (its inspector fills them, and the placing code reads them on
	/// the prefab) point at it.</summary>
	public static GameObject Prefab(string path, Action<GameObject> build)
	{
		GameObject go = Assets.Prefab(path, build);
		WorldItem item = go.GetComponent<WorldItem>();
		if (item != null)
		{
			item.go = go;
			item.transform = go.transform;
		}
		return go;
	}

	public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static T Trigger<T>(GameObject go) where T : Collider
	{
		T c = go.AddComponent<T>();
		c.isTrigger = true;
		return c;
	}

	/// <summary>A kinematic body, so that a trigger that moves with its object meets the still ones.</summary>
	public static void Kinematic(GameObject go)
	{
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
	}

	/// <summary>A module: its ground, its hook at the far end and three lanes of linked points along it.</summary>
	public static GameObject Module(string path, Action<GameObject> extra, bool obstacle = false, bool hook = true, int pointCount = PointsPerLane, bool ground = true)
	{
		return Prefab(path, go =>
		{
			if (ground)
				Ground(go, "ground", new Vector3(0f, 0f, ModuleLength / 2f), new Vector3(3f * LaneWidth + 2f, 1f, ModuleLength));
			if (hook)
				Child(go, "hook", new Vector3(0f, 0f, ModuleLength));
			Point[,] points = new Point[3, pointCount];
			for (int l = 0; l < 3; l++)
			{
				string lane = lanes[l].ToString().ToLower();
				GameObject set = Child(Child(go, lane + "Points", Vector3.zero), lane + "GenericPoints", Vector3.zero);
				for (int i = 0; i < pointCount; i++)
					points[l, i] = Child(set, "p" + i, new Vector3((int)lanes[l] * LaneWidth, 0f, 1f + 2f * i)).AddComponent<Point>();
			}
			for (int l = 0; l < 3; l++)
			{
				for (int i = 0; i < pointCount; i++)
				{
					Point p = points[l, i];
					if (i > 0)
						Link(ref p.previousPoint, ref p.previousTransform, points[l, i - 1]);
					if (i < pointCount - 1)
						Link(ref p.nextPoint, ref p.nextTransform, points[l, i + 1]);
					if (l > 0)
						Link(ref p.leftPoint, ref p.leftTransform, points[l - 1, i]);
					if (l < 2)
						Link(ref p.rightPoint, ref p.rightTransform, points[l + 1, i]);
				}
			}
			LevelModule module = go.AddComponent<LevelModule>();
			module.obstacle = obstacle;
			if (extra != null)
				extra(go);
		});
	}

	/// <summary>A floor box whose top is at y 0, centred at the given place.</summary>
	public static GameObject Ground(GameObject module, string name, Vector3 centre, Vector3 size)
	{
		GameObject ground = Child(module, name, centre);
		ground.tag = "GroundCollider";
		ground.layer = GroundLayer;
		BoxCollider box = ground.AddComponent<BoxCollider>();
		box.size = size;
		box.center = new Vector3(0f, -size.y / 2f, 0f);
		return ground;
	}

	/// <summary>A box that kills the runner who meets it (DeathCollider on the obstacle layer).</summary>
	public static GameObject Hazard(GameObject module, string name, Vector3 position, Vector3 size)
	{
		GameObject go = Child(module, name, position);
		go.tag = "DeathCollider";
		go.layer = ObstacleLayer;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = new Vector3(0f, size.y / 2f, 0f);
		return go;
	}

	static void Link(ref Point point, ref Transform transform, Point to)
	{
		point = to;
		transform = to.transform;
	}

	/// <summary>A trigger box across the three lanes at z along the module, on the layer that only the runner meets.</summary>
	public static GameObject LaneTrigger(GameObject module, string name, float z, float depth = 1f, float height = 3f)
	{
		GameObject go = Child(module, name, new Vector3(0f, 0f, z));
		go.layer = TriggerLayer;
		BoxCollider box = Trigger<BoxCollider>(go);
		box.size = new Vector3(3f * LaneWidth + 1f, height, depth);
		box.center = new Vector3(0f, height / 2f, 0f);
		return go;
	}
}

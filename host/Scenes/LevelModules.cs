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

	/// <summary>The last module: the trigger that ends the level, then the one that lifts the runner away.</summary>
	static void End(GameObject go)
	{
		LevelPrefabs.LaneTrigger(go, "completeLevel", 4f).AddComponent<CompleteLevelTrigger>();
		ElevatePlayerTrigger elevate = LevelPrefabs.LaneTrigger(go, "elevatePlayer", 12f).AddComponent<ElevatePlayerTrigger>();
		elevate.elevateFX = LevelPrefabs.Child(go, "elevateFX", new Vector3(0f, 0f, 12f));
		elevate.starSpreadFX = LevelPrefabs.Child(go, "starSpreadFX", new Vector3(0f, 0f, 12f));
		elevate.elevateLightFX = LevelPrefabs.Child(elevate.elevateFX, "light", Vector3.zero).AddComponent<ParticleSystem>();
		elevate.starDustFX = LevelPrefabs.Child(elevate.starSpreadFX, "dust", Vector3.zero).AddComponent<ParticleSystem>();
		elevate.finalDestination = LevelPrefabs.Child(go, "finalDestination", new Vector3(0f, 25f, 30f)).transform;
	}
}

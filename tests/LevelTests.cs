using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Run;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>The jobs of a level scene, each from the start of the game with the level loaded by name (as the menu's
/// level tap loads it): Level01 is short and ends, Level02 has the tutorials, Level03 is endless.</summary>
public class LevelTests
{
	/// <summary>Boots to the intro, lets the caller set what the player did before (and with fromMenu runs to the
	/// menu), then loads the level and waits until the runner has spawned and the start menu shows.</summary>
	static Run Level(string level, Action before = null, bool online = false, bool fromMenu = false)
	{
		Run run = new Run(online);
		run.WaitForScene("Intro", 10f);
		if (before != null)
			before();
		if (fromMenu)
			run.WaitForScene("Menu", 20f);
		Engine.LoadScene(level);
		run.Wait(3f);
		return run;
	}

	static GameState State
	{
		get { return Singlet<GameState>.Instance; }
	}

	static CharacterMotor Runner
	{
		get { return State.playerMotor; }
	}

	/// <summary>Runs frames until the condition holds, or fails after the limit.</summary>
	static void Until(Run run, Func<bool> condition, float limitSeconds, string what)
	{
		for (float t = 0f; !condition(); t += 0.1f)
		{
			Assert.True(t < limitSeconds, "no " + what + " within " + limitSeconds + " s");
			run.Wait(0.1f);
		}
	}

	static void UntilZ(Run run, float z)
	{
		Until(run, () => Runner.transform.position.z >= z, 10f, "z " + z);
	}


	[Fact]
	public void TheStartMenuShowsAfterTheSpawnAndItsTapStartsTheRun()
	{
		using (Run run = Level("Level01"))
		{
			Assert.Contains("StartText: Tap to start", run.host.Screen());
			Assert.False(State.gameStarted);
			run.Do("tap StartButton", "wait 2");
			Assert.True(State.gameStarted);
			Assert.True(Runner.state.running);
			Assert.InRange(State.playStats.distance, 15f, 25f);
			Assert.DoesNotContain("Tap to start", run.host.Screen());
		}
	}

	[Fact]
	public void SwipesChangeLaneJumpSlideAndTurnTheCornerAndTheBackKeyPauses()
	{
		// The second runner, who warps as he changes lane.
		using (Run run = Level("Level03", () => PlayerPrefs.SetString("selectedCharacter", "player01")))
		{
			run.Do("tap StartButton", "wait 1", "swipe right");
			Assert.True(Runner.GetComponent<WarpController>().warping);
			Assert.Contains("[audio] play warp", run.log);
			run.Do("wait 0.5");
			Assert.False(Runner.GetComponent<WarpController>().warping);
			Assert.Equal(1, Runner.currentLane);
			Assert.Equal(LevelPrefabs.LaneWidth, Runner.transform.position.x, 2);
			run.Do("swipe left", "wait 0.4", "swipe left", "wait 0.4");
			Assert.Equal(-LevelPrefabs.LaneWidth, Runner.transform.position.x, 2);
			run.Do("swipe up");
			Assert.True(Runner.transform.position.y > 0.3f);
			run.Do("wait 1", "swipe down");
			Assert.True(Runner.state.dodgeDownActive);
			// The corner of module 2 turns right at z 50: its trigger readies the turn that the swipe makes.
			run.Do("wait 0.7", "swipe right", "wait 1");
			Assert.Equal(Vector3.right, Runner.moveDirection);
			Assert.Equal(50f + LevelPrefabs.LaneWidth, Runner.transform.position.z, 1);
			Assert.False(Runner.state.dead);
			run.Do("key Escape");
			Assert.True(State.gamePaused);
			Assert.Equal(0f, Time.timeScale);
			run.Do("key Escape", "wait 2");
			Assert.False(State.gamePaused);
			PlayStats s = State.playStats;
			Assert.Equal(new[] { 2, 2, 1, 1 }, new int[] { s.swipeRight, s.swipeLeft, s.swipeUp, s.swipeDown });
		}
	}

	[Fact]
	public void StarsAndScoreCountOnTheHudAndTheStreakLocksTheStarMeter()
	{
		using (Run run = Level("Level01"))
		{
			run.Do("tap StartButton", "wait 11");
			PlayStats s = State.playStats;
			Assert.InRange(s.stars, 50, 70);
			Assert.True(s.score >= s.stars + (int)s.distance - 1);
			string screen = run.host.Screen();
			Assert.Contains("Stars: " + s.stars, screen);
			Assert.Contains("Score: " + s.score, screen);
			Assert.True(State.starStreakLock >= 0);
			Assert.True(GameObject.Find("StarMeter").GetComponent<UnityEngine.UI.Button>().interactable);
		}
	}

	[Fact]
	public void PauseShowsTheMenuResumeCountsDownAndQuitBanksTheScoreInTheMenu()
	{
		using (Run run = Level("Level01"))
		{
			run.Do("tap StartButton", "wait 2", "tap PauseButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("ObjectiveText: Collect 10 stars", run.host.Screen());
			run.Do("tap ResumeButton", "wait 1");
			Assert.True(State.gamePaused);
			run.Do("wait 1");
			Assert.False(State.gamePaused);
			Assert.Equal(1f, Time.timeScale);
			// Back from another app, the running level is paused.
			run.Do("focus lost", "focus back");
			Assert.Equal(0f, Time.timeScale);
			run.Do("tap QuitButton");
			int score = State.playStats.score;
			Assert.True(score > 0);
			run.WaitForScene("Menu", 5f);
			Assert.Equal(score, PlayerPrefs.GetInt("score"));
			Assert.Equal(0, PlayerPrefs.GetInt("stars"));
		}
	}

	[Fact]
	public void DeathOpensTheReviveMenuWhereRevivesOrAWatchedAdRevive()
	{
		// The menu sets up the rewarded videos once a level is completed.
		using (Run run = Level("Level01", () => { PlayerPrefs.SetBool("introPlayed", true); Sql("UPDATE Levels SET LevelCompleted = 1 WHERE LevelOrder = 1"); }, true, true))
		{
			// The barrier stands in the left lane at z 51.
			run.Do("tap StartButton", "wait 3", "swipe left", "wait 3");
			Assert.True(Runner.state.dead);
			string screen = run.host.Screen();
			Assert.Contains("RevivesNeeded: 1", screen);
			Assert.Contains("RevivesHave: 30", screen);
			run.Do("tap ReviveButton", "wait 2");
			Assert.Equal(29, PlayerPrefs.GetInt("playerRevives"));
			Assert.True(Runner.state.running);
			// The guard stands in the right lane at z 73; the second revive costs 2, and the ad pays it.
			while (Runner.transform.position.z < 64f)
				run.Wait(0.1f);
			run.Do("swipe right", "wait 2");
			Assert.True(Runner.state.dead);
			Assert.Contains("RevivesNeeded: 2", run.host.Screen());
			run.Do("tap WatchAdButton", "wait 2");
			Assert.Equal(29, PlayerPrefs.GetInt("playerRevives"));
			Assert.Equal(2, State.playStats.revives);
			Assert.True(Runner.state.running);
		}
	}

	[Fact]
	public void WithoutRevivesTheBuyIsRefusedAndTheTimerRunsOutToTheReplayMenuWhoseReplayRestarts()
	{
		using (Run run = Level("Level01", () => PlayerPrefs.SetInt("playerRevives", 0), true))
		{
			run.Do("tap StartButton", "wait 3", "swipe left", "wait 3", "tap ReviveButton");
			Assert.Contains(run.log, l => l.StartsWith("[dialog] You have 0 revives. Use 3 Revives of them to continue? $0.99"));
			run.Do("tap YES", "wait 2");
			Assert.Equal(0, PlayerPrefs.GetInt("playerRevives"));
			Assert.False(LoadingScreen.Instance.screen.activeSelf);
			Assert.True(Runner.state.dead);
			run.Do("wait 4");
			Assert.Contains("ReplayText: Try again?", run.host.Screen());
			Assert.False(State.gameStarted);
			Assert.Equal(0f, Time.timeScale);
			run.Do("tap ReplayButton", "wait 3");
			Assert.Equal("Level01", Application.loadedLevelName);
			Assert.Equal(1, PlayerPrefs.GetInt("lifetimeReplayCount"));
			Assert.Equal(1, State.playStats.replays);
			Assert.Contains("StartText: Tap to start", run.host.Screen());
		}
	}


	[Fact]
	public void TheEndMarksTheLevelCompletedOpensTheChestShowsTheObjectivesAndGoesOnToTheMenu()
	{
		using (Run run = Level("Level01"))
		{
			run.Do("tap StartButton", "wait 25");
			Assert.Equal(1, Scalar("SELECT LevelCompleted FROM Levels WHERE LevelFile = 'Level01'"));
			// The chest of the gift picked up on module 4: every star tapped shows the prize.
			int stars = State.playStats.stars;
			run.Do("tap SurpriseStar1", "tap SurpriseStar2", "tap SurpriseStar3", "wait 5");
			string screen = run.host.Screen();
			if (screen.Contains("WinDescription: 100 stars!"))
				Assert.Equal(stars + 100, State.playStats.stars);
			else if (screen.Contains("WinDescription: A magnet!"))
				Assert.Equal(1, PlayerPrefs.GetInt("Magnet"));
			else
			{
				Assert.Contains("WinDescription: A shield!", screen);
				Assert.Equal(1, PlayerPrefs.GetInt("Shield"));
			}
			run.Do("tap SurpriseContinueButton", "wait 5");
			screen = run.host.Screen();
			Assert.Contains("ObjectiveText: Collect 10 stars", screen);
			Assert.Contains("ObjectiveText: Score 500 points", screen);
			Assert.Contains("StarsCollectedCount: " + State.playStats.stars, screen);
			// The star coin of the last module fell and floats.
			Assert.True(Find("starCoin").GetComponent<Animation>().IsPlaying("starCoinFloat"));
			Assert.Equal(1, Scalar("SELECT ObjectiveComplete FROM LevelObjectives WHERE ObjectiveID = 1"));
			Assert.Equal(0, Scalar("SELECT ObjectiveComplete FROM LevelObjectives WHERE ObjectiveID = 2"));
			Assert.Equal(2000, State.playStats.bonusScore);
			Assert.Equal(State.playStats.stars, PlayerPrefs.GetInt("stars"));
			Assert.Equal(State.playStats.score, PlayerPrefs.GetInt("score"));
			run.Do("tap ContinueButton");
			run.WaitForScene("Menu", 5f);
		}
	}

	[Fact]
	public void AnEndlessRunEndsWhenTheReviveTimerRunsOutWithItsResults()
	{
		using (Run run = Level("Level03"))
		{
			// No turn at the corner of module 2: its wall ends the run.
			run.Do("tap StartButton", "wait 7");
			Assert.True(Runner.state.dead);
			run.Do("wait 12");
			PlayStats s = State.playStats;
			string screen = run.host.Screen();
			Assert.Contains("EndlessDistance: " + (int)s.distance, screen);
			Assert.Contains("EndlessStars: " + s.stars, screen);
			Assert.Contains("EndlessScore: " + s.score, screen);
			Assert.Equal(s.stars, PlayerPrefs.GetInt("stars"));
			Assert.Equal(0, Scalar("SELECT LevelCompleted FROM Levels WHERE LevelFile = 'Level03'"));
			run.Do("tap EndlessContinueButton");
			run.WaitForScene("Menu", 5f);
		}
	}

	[Fact]
	public void EachPowerUpPickedUpOnTheWayWorks()
	{
		using (Run run = Level("Level03"))
		{
			run.Do("tap StartButton", "wait 4.4", "swipe right");
			PowerUpper powers = Runner.powerUpper;
			foreach (ItemType type in new[] { ItemType.Magnet, ItemType.Multiplier, ItemType.Shield, ItemType.Leap, ItemType.Stomp, ItemType.Flythrough, ItemType.Speed })
			{
				Until(run, () => powers.IsPowerActive(type), 15f, type + " power-up");
				if (type == ItemType.Multiplier)
					Assert.Equal(2, State.starMultiplier);
				if (type == ItemType.Leap)
					Until(run, () => Runner.transform.position.y > 5f, 1f, "leap");
				if (type == ItemType.Speed)
					Assert.Equal(2f, Runner.speedMultiplier);
			}
			PlayStats s = State.playStats;
			Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new int[] { s.magnets, s.multipliers, s.shields, s.rocketBoosts, s.stomps, s.starSpeed });
			Assert.False(Runner.state.dead);
		}
	}

	[Fact]
	public void AtCharacterLevelSixATapShootsAStarThatTakesTheGuardDown()
	{
		// Six levels of score multiplier make a character of level 6, who shoots.
		using (Run run = Level("Level01", () => PlayerPrefs.SetInt("scoreMultiplier", 6)))
		{
			Assert.Equal(6, State.characterLevel);
			run.Do("tap StartButton");
			Until(run, () => Runner.transform.position.z > 60f, 10f, "guard in range");
			run.Do("tap Screen", "wait 0.5");
			Assert.Equal(1, State.playStats.guards);
			Assert.Equal(1, State.playStats.enemies);
			run.Do("swipe right", "wait 2");
			Assert.False(Runner.state.dead);
		}
	}

	[Fact]
	public void AtCharacterLevelNineADropFromTheLeapStompsAnEnemyAndAShotTakesDownTheOther()
	{
		// Nine levels of score multiplier make a character of level 9, who stomps from high up.
		using (Run run = Level("Level03", () => PlayerPrefs.SetInt("scoreMultiplier", 9)))
		{
			run.Do("tap StartButton", "wait 4.4", "swipe right");
			Until(run, () => Runner.powerUpper.IsPowerActive(ItemType.Leap), 30f, "leap");
			// The enemies stand at x 241 and 261 past the corner.
			Until(run, () => Runner.transform.position.x >= 235f, 3f, "over the first enemy");
			Assert.True(Runner.transform.position.y > 4f);
			run.Do("swipe down");
			Until(run, () => State.playStats.enemies == 1, 2f, "stomp takedown");
			Assert.True(Runner.powerUpper.IsPowerActive(ItemType.Stomp));
			Until(run, () => Runner.transform.position.x >= 249f, 3f, "second enemy in range");
			run.Do("tap Screen", "wait 0.5");
			Assert.Equal(2, State.playStats.enemies);
			Assert.False(Runner.state.dead);
		}
	}

	[Fact]
	public void TheHudButtonsUseTheStoredPowerUpsAndTheFullStarMeterGivesABoost()
	{
		using (Run run = Level("Level01", () => { PlayerPrefs.SetInt("Shield", 1); PlayerPrefs.SetInt("Speed", 1); }))
		{
			run.Do("tap StartButton", "wait 1");
			Assert.Contains("ShieldCount: 1", run.host.Screen());
			run.Do("tap ShieldButton");
			Assert.True(Runner.powerUpper.IsPowerActive(ItemType.Shield));
			Assert.Equal(0, PlayerPrefs.GetInt("Shield"));
			Assert.DoesNotContain("ShieldCount", run.host.Screen());
			Until(run, () => State.starStreakLock >= 0, 12f, "star meter lock");
			run.Do("tap StarMeter");
			Assert.True(Runner.powerUpper.IsSpeedActive());
			Assert.Equal(1, State.playStats.starSpeed);
			run.Do("tap SpeedBoostButton");
			Assert.Equal(0, PlayerPrefs.GetInt("Speed"));
			Assert.Equal(2, State.playStats.starSpeed);
		}
	}

	[Fact]
	public void AnEmptySpeedStockGivesNoBoost()
	{
		using (Run run = Level("Level01"))
		{
			run.Do("tap StartButton", "wait 1", "tap SpeedBoostButton", "wait 0.5");
			Assert.False(Runner.powerUpper.IsSpeedActive());
			Assert.Equal(1f, Runner.speedMultiplier);
		}
	}

	[Fact]
	public void TheObjectiveMetersFillDuringTheRunAndOpenThePauseWindowWithTheObjectives()
	{
		using (Run run = Level("Level01"))
		{
			run.Do("tap StartButton", "wait 0.5");
			Transform hud = GameObject.Find("ObjectiveMeters").transform;
			UIObjectiveMeter stars = hud.GetChild(0).GetComponent<UIObjectiveMeter>();
			UIObjectiveMeter score = hud.GetChild(1).GetComponent<UIObjectiveMeter>();
			Assert.False(stars.completeStar.activeSelf);
			Until(run, () => State.playStats.stars >= 10, 5f, "10 stars");
			run.Do("wait 0.1");
			Assert.True(stars.completeStar.activeSelf);
			Assert.False(score.completeStar.activeSelf);
			run.Do("tap objectivesButton");
			Assert.True(State.gamePaused);
			string screen = run.host.Screen();
			Assert.Contains("ObjectiveText: Collect 10 stars", screen);
			Assert.Contains("ObjectiveText: Score 500 points", screen);
		}
	}

	[Fact]
	public void TheTutorialsSlowTheGameUntilTheirSwipeAndTheGaugeMeasuresUntilTheStart()
	{
		using (Run run = Level("Level02"))
		{
			SwipeGesture swipe = UnityEngine.Object.FindObjectOfType<GameInputHandler>().swipeGesture;
			Assert.True(UnityEngine.Object.FindObjectOfType<SwipeSensitivityGauge>().gauging);
			run.Do("tap StartButton");
			Assert.False(UnityEngine.Object.FindObjectOfType<SwipeSensitivityGauge>().gauging);
			Assert.Equal(GameParameters.Instance.swipeTime, swipe.SwipeTime);
			TutorialManager tutorials = State.tutorial;
			foreach (string input in new[] { "left", "up", "down" })
			{
				Until(run, () => tutorials.playing, 12f, "tutorial " + input);
				Assert.Equal(0.1f, Time.timeScale, 3);
				Assert.Contains("textObject: Swipe " + input, run.host.Screen());
				run.Do("swipe " + input);
				Assert.False(tutorials.playing);
				Assert.Equal(1f, Time.timeScale);
			}
			Assert.True(tutorials.tutorials.FindAll(t => t.type != TutorialType.Tap).TrueForAll(t => t.completed));
			run.Do("wait 3");
			Assert.False(Runner.state.dead);
		}
	}

	[Fact]
	public void TheSetPiecesOfTheCourseWorkOnTheRunner()
	{
		using (Run run = Level("Level02"))
		{
			run.Do("tap StartButton");
			foreach (string input in new[] { "left", "up", "down" })
			{
				Until(run, () => State.tutorial.playing, 12f, "tutorial");
				run.Do("swipe " + input);
			}
			// Module 6 (z 120): the jump is the fancy one.
			UntilZ(run, 124f);
			run.Do("swipe up");
			Assert.True(Runner.animator.GetBool(HashIDs.jumpFancy));
			// 7: a pit from z 149 to 152 to jump; 8: the trigger at z 166 makes the runner slide under the bar.
			UntilZ(run, 147f);
			run.Do("swipe up");
			UntilZ(run, 166.5f);
			Assert.True(Runner.state.dodgeDownActive);
			// 9: the jump in the vault zone carries the runner over the wall at z 190.
			UntilZ(run, 184f);
			run.Do("swipe up");
			Assert.True(Runner.animator.GetBool(HashIDs.vault));
			Assert.True(Runner.tweenManager.tweening);
			// 10: the trigger at z 204 makes the runner jump the hurdle.
			UntilZ(run, 205f);
			Assert.True(Runner.transform.position.y > 0.5f);
			// 11: the camera closes in, a collectable is credited and ten released stars fly to the runner.
			UntilZ(run, 229f);
			Assert.Equal(2f, Runner.cameraController.height);
			Assert.Equal(1, State.playStats.collectableItems);
			int stars = State.playStats.stars;
			UntilZ(run, 240f);
			Assert.True(State.playStats.stars >= stars + 10);
			// 12: a head wind slows the runner into a struggle that taps win, with a boost.
			UntilZ(run, 244f);
			Assert.True(Runner.state.strugglingWind);
			Assert.Contains("textObject: Tap fast to break free", run.host.Screen());
			DynamicBone hair = Runner.GetComponentInChildren<DynamicBone>();
			Assert.NotEqual(Vector3.zero, hair.m_Force);
			for (int i = 0; i < 10; i++)
				run.Do("tap Screen");
			Assert.False(Runner.state.strugglingWind);
			Assert.True(State.tutorial.GetTutorialByID(0).completed);
			Assert.Equal(Vector3.zero, hair.m_Force);
			Assert.Equal(1, State.playStats.starSpeed);
			// 13: the rail at z 270 (passed boosted); 14: the sinkhole at z 286 holds the runner until taps win.
			UntilZ(run, 285.5f);
			run.Do("wait 0.5");
			Assert.True(Runner.state.sinking);
			for (int i = 0; i < 12; i++)
				run.Do("tap Screen");
			Assert.False(Runner.state.sinking);
			Assert.Equal(2, State.playStats.starSpeed);
			// 15: past z 304 the swipes no longer steer.
			UntilZ(run, 306f);
			int lane = Runner.currentLane;
			run.Do("swipe right", "wait 0.5");
			Assert.Equal(lane, Runner.currentLane);
			Assert.False(Runner.state.dead);
		}
	}

	[Fact]
	public void ALaserGunThatIsChargingWhenTheRunnerDiesFiresNoBeam()
	{
		using (Run run = Level("Level04"))
		{
			// Boosted past the first set pieces, then a slide under the laser beam at z 112; the gun at z 121 appears.
			run.Do("tap StartButton", "wait 0.5");
			Runner.powerUpper.Activate(ItemType.Speed, 6f, false);
			UntilZ(run, 108f);
			run.Do("swipe down");
			LaserGunTrigger gun = null;
			Until(run, () => (gun = UnityEngine.Object.FindObjectOfType<LaserGunTrigger>()) != null && gun.animator.GetBool(HashIDs.appear), 5f, "laser gun");
			Runner.PlayerDead("wall", 0f);
			run.Do("wait 1");
			Assert.False(gun.laserBeam.activeSelf);
		}
	}

	static GameObject Find(string name)
	{
		foreach (GameObject root in Engine.RootObjects())
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				if (t.name == name)
					return t.gameObject;
		return null;
	}

	[Fact]
	public void TheSetPiecesOfTheSecondCourseWorkOnTheRunner()
	{
		// A runner of level 6 (six score-multiplier levels), who can ride flyers.
		using (Run run = Level("Level04", () => PlayerPrefs.SetInt("scoreMultiplier", 6)))
		{
			PlayStats s = State.playStats;
			float start = Time.time;
			run.Do("tap StartButton");
			// Module 2 (z 40): from the left lane, the jump in the zone carries the runner onto the wall, and along it.
			UntilZ(run, 36f);
			run.Do("swipe left");
			UntilZ(run, 45f);
			run.Do("swipe up");
			UntilZ(run, 54f);
			Assert.True(Runner.state.wallRunActive && Runner.animator.GetBool(HashIDs.wallRunLeft));
			Assert.Equal(1.5f, Runner.transform.position.y, 1);
			// 3: the jump in the zone at z 62 swings the runner up onto the bar at z 70; the trigger at z 72 lands them.
			UntilZ(run, 61f);
			run.Do("swipe right");
			Until(run, () => Runner.state.barJumpActive, 1f, "bar ahead");
			run.Do("swipe up");
			UntilZ(run, 68f);
			Assert.Equal("barJump", Runner.tweenManager.GetTween(0).tweenName);
			Assert.True(Runner.transform.position.y > 1f);
			UntilZ(run, 74f);
			Assert.False(Runner.state.barJumpActive);
			Assert.Equal("landFromBar", Runner.tweenManager.GetTween(0).tweenName);
			// 4: the jump before the wall at z 90 rolls the runner through under it; 5: a slide under the laser beam
			// (5.8 long, across the lanes) at z 112.
			UntilZ(run, 86f);
			run.Do("swipe up");
			Assert.True(Runner.animator.GetBool(HashIDs.roll));
			UntilZ(run, 108f);
			run.Do("swipe down");
			UntilZ(run, 115f);
			Assert.Equal(5.8f, Find("origin").transform.localScale.x, 1);
			Assert.False(Runner.state.dead);
			// 6: the laser gun at z 121 turns to the runner's lane and fires along it; a revive goes on.
			Until(run, () => Runner.state.dead, 3f, "laser shot");
			Assert.Equal(1, s.failByLaser);
			run.Do("wait 1.5", "tap ReviveButton", "wait 2");
			// 7: lightning shows behind the runner (who looks back), then strikes along the lane: swerve. The strike
			// of the module fells a chimney into the left lane.
			UntilZ(run, 146f);
			Assert.True(Find("lightningGroup").activeSelf);
			Assert.True(Runner.animator.GetBool(HashIDs.lookbackLeft) || Runner.animator.GetBool(HashIDs.lookbackRight));
			run.Do("swipe right");
			UntilZ(run, 152f);
			Assert.True(Find("chimneyFallen").activeSelf);
			// 8: a moment past the trigger at z 164, still in the right lane, the runner is told to swipe over.
			Until(run, () => State.tutorial.playing, 3f, "multi-lane tutorial");
			Assert.Contains("textObject: Swipe to change lane", run.host.Screen());
			run.Do("swipe left");
			// 9: the museum: its security doors at z 192 shut, the console at z 189 that the runner smashes opens them;
			// the exit window at z 198 shatters from the right lane, for 100 points.
			Collider door = Find("door").GetComponent<Collider>();
			Until(run, () => door.enabled, 10f, "doors shut");
			UntilZ(run, 191f);
			Assert.False(door.enabled);
			run.Do("swipe right");
			int score = s.score;
			UntilZ(run, 204f);
			Assert.Contains("[audio] play windowShatterSmall", run.log);
			Assert.True(s.score >= score + 100);
			// 10: crystals fall ahead in the runner's lane (swerve), and one into the left lane.
			UntilZ(run, 206f);
			run.Do("swipe left");
			UntilZ(run, 216f);
			Assert.True(Find("crystalSmall").activeSelf);
			Assert.False(Runner.state.dead);
			// 11: a stinging star (z 224), a look back (z 228), and a jump through the trigger at z 233 drops the runner
			// into a slide.
			UntilZ(run, 229f);
			Assert.Equal(1, s.stung);
			Assert.Contains("lookBack - lookbackRight : true on enter", run.log);
			run.Do("swipe up");
			// (The first jump after a tutorial passed makes a flyer that the runner touches a ride.)
			Assert.True(Runner.forceSyncStartOnContact);
			UntilZ(run, 235f);
			Assert.True(Runner.state.dodgeDownActive);
			// 12: the barriers placed at z 251 are removed, by rays in the centre lane and a trigger in the right one;
			// 13: the shield picked up at z 263 passes the barrier at z 275 and ends.
			UntilZ(run, 266f);
			Assert.Contains(run.log, l => l.StartsWith("Removing: barrier(Clone)"));
			Assert.True(Runner.powerUpper.IsPowerActive(ItemType.Shield));
			UntilZ(run, 281f);
			Assert.False(Runner.powerUpper.IsPowerActive(ItemType.Shield));
			// 14: the trigger at z 284 sends a flyer swooping in under the runner, who rides it on.
			Until(run, () => Runner.state.syncMoveActive, 3f, "flyer ride");
			Assert.Equal(1, s.flyerRides);
			Assert.False(Runner.forceSyncStartOnContact);
			// 16: the ride takes down the enemy at z 331.
			Until(run, () => s.syncedTakeDowns == 1, 6f, "ride takedown");
			Assert.Equal(1, s.guards);
			// 18: the light tunnel (z 366) ends the ride; the runner hovers in it until they swerve into its wall.
			Until(run, () => Runner.state.runningInPlace, 10f, "light tunnel");
			Assert.False(Runner.state.syncMoveActive);
			Assert.Equal(1, s.portal);
			run.Do("wait 0.5", "swipe right");
			Until(run, () => Runner.state.running, 6f, "run after the tunnel");
			Assert.True(s.portalTime > 0f, "portal time " + s.portalTime);
			// 21 to 24: the look-back stretch mirrors the swipes.
			Until(run, () => State.mirrorControls, 15f, "look-back stretch");
			run.Do("swipe left", "wait 0.5");
			Assert.Equal(1, Runner.currentLane);
			Until(run, () => !State.mirrorControls, 15f, "end of the look-back stretch");
			Assert.False(Runner.state.dead);
			// 25: of the column of three lasers ahead, one or two shine; thunder has rolled on the way.
			int lit = 0;
			foreach (LaserBeam beam in UnityEngine.Object.FindObjectOfType<MultiLaserBeam>().GetComponentsInChildren<LaserBeam>())
				lit++;
			Assert.InRange(lit, 1, 2);
			Assert.Contains("[audio] play thunderBG", run.log);
			// Thunder rolls once a flash, and flashes are at least 3 s apart (the level loaded 3 s before the start).
			Assert.InRange(run.log.FindAll(l => l.StartsWith("[audio] play thunderBG")).Count, 1, (int)((Time.time - start + 3f) / 3f) + 1);
			// Past the column (a revive goes on when a lit beam hit), the end records the takedown objective.
			Until(run, () => Runner.state.dead || Runner.transform.position.z > 513f, 5f, "laser column");
			if (Runner.state.dead)
				run.Do("wait 1.5", "tap ReviveButton");
			Until(run, () => run.host.Screen().Contains("ObjectiveText: Take down an enemy"), 20f, "end window");
			run.Do("wait 2");
			Assert.Equal(1, Scalar("SELECT ObjectiveComplete FROM LevelObjectives WHERE ObjectiveID = 4"));
			// Two tutorials were played: the multi-lane one, and the star meter's, once, when the meter locked.
			Assert.True(State.starStreakLock >= 0);
			Assert.Equal(2, s.tutorials);
		}
	}
}

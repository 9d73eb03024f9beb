using System.Collections.Generic;

/// <summary>What each level scene holds, as its inspector would: the number of modules (0: endless), the set-piece
/// modules at fixed places, the items placed at fixed points, the game events and the tutorials.
/// Level01: a short level with stars, a power-up, an obstacle, an enemy, a surprise gift and the end.
/// Level02: the tutorials, then a course of the set pieces. Level03: endless, with a corner, each power-up and a game
/// event that speeds the runner up, and two enemies under the leap. Level04: the other set pieces and hazards, then a
/// look-back stretch, with lightning in the sky.</summary>
public class LevelDesign
{
	public class Placement
	{
		public int module;
		public Lane lane;
		public int point;
		public string item;
	}

	public int totalModules;
	public readonly List<KeyValuePair<int, string>> modules = new List<KeyValuePair<int, string>>();
	public readonly List<Placement> obstacles = new List<Placement>();
	public readonly List<Placement> pickups = new List<Placement>();
	public readonly List<Placement> powerUps = new List<Placement>();
	public List<GameEventTrigger> events = new List<GameEventTrigger>();
	public List<Tutorial> tutorials;
	public LookBackGameplay[] lookBacks;
	public bool lightning;

	public static LevelDesign For(string levelFile)
	{
		LevelDesign d = new LevelDesign();
		switch (levelFile)
		{
			case "Level01":
				d.totalModules = 6;
				Place(d.powerUps, 1, Lane.Center, 5, "magnetPowerUp");
				Place(d.obstacles, 2, Lane.Left, 5, "barrier");
				Place(d.obstacles, 3, Lane.Right, 6, "guard");
				Place(d.pickups, 4, Lane.Center, 3, "surpriseGift");
				break;
			case "Level02":
				d.totalModules = 17;
				string[] course = { "jumpFancy", "pit", "dodgeDown", "vault", "pushOut", "showcase", "windTunnel", "gapRail", "sinkHole", "suspendSwipe" };
				for (int i = 0; i < course.Length; i++)
					d.modules.Add(new KeyValuePair<int, string>(6 + i, course[i]));
				d.tutorials = new List<Tutorial>();
				Teach(d, 2, "tutorialLeft", 1, TutorialType.SwipeLeft, "Swipe left to dodge");
				Teach(d, 3, "tutorialJump", 2, TutorialType.SwipeUp, "Swipe up to jump");
				Teach(d, 4, "tutorialSlide", 3, TutorialType.SwipeDown, "Swipe down to slide");
				// The struggles' tutorial (while the star meter is not locked): tap.
				Lesson(d, 0, TutorialType.Tap, "Tap fast to break free");
				break;
			case "Level04":
				// From module 2 a set piece each, the light tunnel at 18, the look-back stretch from 21 to 24 and the lasers at
				// 25; the items
				// that set pieces are made of, placed by the managers.
				d.totalModules = 27;
				string[] pieces = { "wallRun", "barJump", "roll", "laserBeam", "laserGun", "lightning", "multiLaneTutorial", "museum", "crystals", "hazards", "obstacleRemovers", "passThrough", "flyerRide" };
				for (int i = 0; i < pieces.Length; i++)
					d.modules.Add(new KeyValuePair<int, string>(2 + i, pieces[i]));
				d.modules.Add(new KeyValuePair<int, string>(18, "lightTunnel"));
				d.modules.Add(new KeyValuePair<int, string>(25, "multiLaser"));
				d.lightning = true;
				Place(d.obstacles, 6, Lane.Center, 0, "laserGun");
				Place(d.obstacles, 7, Lane.Center, 0, "lightning");
				Place(d.obstacles, 7, Lane.Right, 2, "lightningStrike");
				Place(d.obstacles, 10, Lane.Center, 2, "crystalChain");
				Place(d.obstacles, 12, Lane.Center, 5, "barrier");
				Place(d.obstacles, 12, Lane.Right, 5, "barrier");
				Place(d.obstacles, 13, Lane.Center, 7, "barrier");
				Place(d.powerUps, 13, Lane.Center, 1, "shieldPowerUp");
				// An enemy on the way of the flyer ride, which the ride takes down, for the level's objective.
				Place(d.obstacles, 16, Lane.Center, 5, "guard");
				// The tutorial that the multi-lane trigger plays: a swipe back towards the centre.
				d.tutorials = new List<Tutorial>();
				Lesson(d, 999, TutorialType.SwipeLeft, "Swipe to change lane");
				// The star meter's tutorial, below the centre where the meter is: a tap on it when it locks, passed once
				// the runner is sped up.
				Lesson(d, 111, TutorialType.Tap, "Tap the star meter to speed up");
				Tutorial meter = d.tutorials[d.tutorials.Count - 1];
				meter.offsetFromCenter = new UnityEngine.Vector2(0f, -0.4f);
				meter.inputRadius = 0.1f;
				meter.deactivateManually = true;
				meter.suspendOtherInputs = false;
				meter.timeScale = 1f;
				LookBackGameplay lookBack = new LookBackGameplay();
				lookBack.startModuleNumber = 21;
				lookBack.endModuleNumber = 24;
				d.lookBacks = new LookBackGameplay[] { lookBack };
				break;
			default:
				d.totalModules = 0;
				d.modules.Add(new KeyValuePair<int, string>(2, "cornerRight"));
				// One of each power-up, four modules apart, so each runs out before the next (the speed last: it refuses
				// some of the others while it runs).
				string[] items = { "magnetPowerUp", "multiplierPowerUp", "shieldPowerUp", "leapPowerUp", "stompPowerUp", "flythroughPowerUp", "speedPowerUp" };
				for (int i = 0; i < items.Length; i++)
					Place(d.powerUps, 1 + 4 * i, Lane.Center, 5, items[i]);
				// Two enemies under the leap's flight, for a stomp and a shot.
				Place(d.obstacles, 14, Lane.Center, 5, "guard");
				Place(d.obstacles, 15, Lane.Center, 5, "guard");
				GameEventTrigger faster = new GameEventTrigger();
				faster.trigger = GameTriggerType.Distance;
				faster.value = "300";
				GameEvent speedUp = new GameEvent();
				speedUp.type = GameEventType.IncreaseCharacterSpeed;
				speedUp.inputValue = "1";
				faster.gameEvents = new GameEvent[] { speedUp };
				d.events.Add(faster);
				break;
		}
		return d;
	}

	/// <summary>A tutorial module at a place in the level and the tutorial its trigger plays.</summary>
	static void Teach(LevelDesign d, int module, string name, int id, TutorialType type, string text)
	{
		d.modules.Add(new KeyValuePair<int, string>(module, name));
		Lesson(d, id, type, text);
	}

	/// <summary>A tutorial: the game slowed down with the message, until the input it asks for.</summary>
	static void Lesson(LevelDesign d, int id, TutorialType type, string text)
	{
		Tutorial t = new Tutorial();
		t.tutorialID = id;
		t.type = type;
		t.tutorialText = text;
		t.suspendOtherInputs = true;
		t.duration = 4f;
		t.timeScale = 0.1f;
		d.tutorials.Add(t);
	}

	static void Place(List<Placement> list, int module, Lane lane, int point, string item)
	{
		Placement p = new Placement();
		p.module = module;
		p.lane = lane;
		p.point = point;
		p.item = item;
		list.Add(p);
	}
}

/*
 * These tests boot the game to its menu through a Run harness, then check what taps, swipes, keys
 * and typed text do to saved state and to the scene: PlayerPrefs, SQL rows, the loaded level,
 * on-screen text and open URLs. Each test can pass a setup action. Boot runs it once the Intro
 * scene is up, so earlier progress is written before the menu reads it. Restart stops and starts
 * the host and boots again on the same Run, and tests expect prefs and rows written before it to
 * still be read after it. The helpers set progress and look objects up by name.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Run;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>The menu's jobs, each from the start of the game: the level map, the daily prize, the characters, the
/// store, the prompts, the help window's settings, the promo codes, stamina and the resolution check.</summary>
public class MenuTests
{
	/// <summary>Boots to the menu, with the intro already seen (so the menu's buttons take taps at once) and what
	/// the player did before (PlayerPrefs, DB) set while the intro plays.</summary>
	static void Boot(Run run, Action atIntro)
	{
		run.WaitForScene("Intro", 10f);
		// Written before the menu loads, so the menu starts as if the intro had already been
		// watched.
		PlayerPrefs.SetBool("introPlayed", true);
		if (atIntro != null)
			atIntro();
		run.WaitForScene("Menu", 20f);
		// Tests only tap or read the menu after this pause following the Menu scene load.
		run.Wait(1.5f);
	}

	static Run Menu(Action atIntro = null, bool online = false)
	{
		// The online flag goes straight to Run; the store listing and rate prompt tests pass true.
		Run run = new Run(online);
		Boot(run, atIntro);
		return run;
	}

	static void Restart(Run run, Action atIntro = null)
	{
		// The host is stopped and started again, and Boot then waits for Intro, so atIntro runs at
		// the same point as on the first boot.
		run.host.Stop();
		run.host.Start();
		Boot(run, atIntro);
	}



	/// <summary>Levels up to this LevelOrder completed, and the character's level-up for them already seen.</summary>
	static void Completed(int levels)
	{
		// @p0 is bound to levels. For example, Completed(2) marks LevelOrder 1 and 2 and stores
		// lastLevelUpPlayed 3, so the menu has no level-up left to play for either.
		Sql("UPDATE Levels SET LevelCompleted = 1 WHERE LevelOrder <= @p0", levels);
		PlayerPrefs.SetInt("lastLevelUpPlayed", levels + 1);
	}

	static string TextOf(string name)
	{
		// GameObject.Find returns null when no active object has the name, so a missing or hidden
		// object makes this throw and fail the test.
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	static bool Active(string name)
	{
		GameObject go = GameObject.Find(name);
		// Unlike TextOf, a missing object gives false instead of throwing.
		return go != null && go.activeInHierarchy;
	}

	[Fact]
	public void TappingALevelOnTheMapLoadsItsScene()
	{
		using (Run run = Menu(() => Completed(2)))
		{
			// With levels 1 and 2 done, this map point is expected to load Level03.
			run.Do("tap LevelPoint(Clone)#3", "wait 5");
			Assert.Equal("Level03", Application.loadedLevelName);
			Assert.Equal((int)GameFlowAction.ToLevel, PlayerPrefs.GetInt("lastGameFlowAction"));
		}
	}

	[Fact]
	public void TheMapPansAndUnlocksTheNextConstellation()
	{
		using (Run run = Menu(() =>
		{
			Completed(2);
			Sql("UPDATE LevelObjectives SET ObjectiveComplete = 1 WHERE ObjectiveID = 1");
			PlayerPrefs.SetInt("levelCompleted", 1);
			PlayerPrefs.SetInt("lastCompletedLevelID", 2);
		}))
		{
			// levelCompleted and lastCompletedLevelID tell the menu a level was just finished; the
			// long wait comes before the next constellation is checked.
			run.Wait(12f);
			Assert.True(Active("Cassiopeia"));
			Transform cam = Camera.main.transform;
			float x = cam.position.x;
			run.host.Run("swipe right");
			// A right swipe must move the camera left by more than 0.1 units.
			Assert.True(cam.position.x < x - 0.1f, "the map camera moved " + (cam.position.x - x));
			float size = Camera.main.orthographicSize;
			run.host.Run("pinch out");
			// A smaller orthographic size means the view zoomed in.
			Assert.True(Camera.main.orthographicSize < size, "the map zoomed to " + Camera.main.orthographicSize);
		}
	}

	[Fact]
	public void TheDailyPrizeIsPickedUpOncePerDay()
	{
		// The last pickup is set to yesterday, so a prize is due today.
		using (Run run = Menu(() => PlayerPrefs.SetString("dailyPrizeLastPickupDate", DateTime.Now.AddDays(-1).ToShortDateString())))
		{
			run.Wait(3f);
			// Its collider is off once tapped, so the second tap does not reach it.
			run.Do("tap DailyPrize", "tap DailyPrize");
			// The prize flies in for about 4.3 s, then stars count up over 2 s.
			run.Wait(8f);
			Assert.Equal(DateTime.Now.ToShortDateString(), PlayerPrefs.GetString("dailyPrizeLastPickupDate"));
			// XOR: exactly one of the two rewards was granted, either 500 stars or one Shield,
			// never both or neither.
			Assert.True(PlayerPrefs.GetInt("stars") == 500 ^ PlayerPrefs.GetInt("Shield") == 1);
		}
	}

	[Fact]
	public void ACharacterIsUnlockedWithStarsAndRefusedWhenTheyAreShort()
	{
		using (Run run = Menu(() => PlayerPrefs.SetInt("stars", 4000)))
		{
			run.host.Run("tap player01HiRes(Clone)");
			run.Wait(2f);
			Assert.Equal("Orion", TextOf("CharacterName"));
			// The price of 5,000 is above the 4,000 stars set at boot, so the purchase below is
			// refused.
			Assert.Equal("5,000", TextOf("CharacterPrice"));
			run.host.Run("tap BuyCharacterButton");
			Assert.Equal("Not enough stars.", TextOf("Message"));
			Assert.Equal(0, Scalar("SELECT CharacterActive FROM Characters WHERE Character = 'player01'"));

			// With 6,000 stars the purchase goes through and leaves 6,000 − 5,000 = 1,000.
			Restart(run, () => PlayerPrefs.SetInt("stars", 6000));
			run.host.Run("tap player01HiRes(Clone)");
			run.Wait(2f);
			run.host.Run("tap BuyCharacterButton");
			run.Wait(1f);
			Assert.Equal(1, Scalar("SELECT CharacterActive FROM Characters WHERE Character = 'player01'"));
			Assert.Equal("player01", PlayerPrefs.GetString("selectedCharacter"));
			Assert.Equal(1000, PlayerPrefs.GetInt("stars"));
		}
	}

	[Fact]
	public void CompletingALevelLevelsTheCharacterUpInTheMenu()
	{
		// Level 1 is completed without setting lastLevelUpPlayed, so the menu still has that
		// level-up to play.
		using (Run run = Menu(() => Sql("UPDATE Levels SET LevelCompleted = 1 WHERE LevelOrder = 1")))
		{
			run.Wait(6f);
			Assert.Equal(2, PlayerPrefs.GetInt("lastLevelUpPlayed"));
			// CharacterLevel is a TextMesh, not a UI Text, so TextOf cannot read it.
			Assert.Equal("2", GameObject.Find("CharacterLevel").GetComponent<TextMesh>().text);
		}
	}

	[Fact]
	public void AnUpgradeIsBoughtWithStarsInTheStore()
	{
		using (Run run = Menu(() =>
		{
			Completed(2);
			PlayerPrefs.SetInt("stars", 600);
		}))
		{
			// Offline, each visit lists the upgrades alone.
			run.Do("tap ShopButton", "tap CloseShopButton", "tap ShopButton");
			Assert.Equal("Connect to internet to see available items.", TextOf("ShopMessage"));
			run.host.Run("tap BuyUpgradeButton");
			Assert.Equal(1, Scalar("SELECT Upgraded FROM Upgrades WHERE UpgradeID = 1"));
			// 600 − 100 left means the first tier cost 500.
			Assert.Equal(100, PlayerPrefs.GetInt("stars"));
			run.Wait(1f);
			// The next tier costs 1,000: refused.
			run.host.Run("tap BuyUpgradeButton");
			Assert.Equal(0, Scalar("SELECT Upgraded FROM Upgrades WHERE UpgradeID = 2"));
			Assert.Equal("Not enough stars.", TextOf("Message"));
			// With the stars, the last tier is bought and the item shows the upgrade maxed.
			Restart(run, () => PlayerPrefs.SetInt("stars", 1000));
			run.Do("tap ShopButton", "tap BuyUpgradeButton", "wait 1");
			Assert.Equal(1, Scalar("SELECT Upgraded FROM Upgrades WHERE UpgradeID = 2"));
			Assert.Equal("MAX", TextOf("Price"));
			// Once maxed, the buy button is kept but can no longer be pressed.
			Assert.False(GameObject.Find("BuyUpgradeButton").GetComponent<Button>().interactable);
		}
	}

	[Fact]
	public void PowerUpsAndRevivesAreBoughtWithStarsInTheStore()
	{
		using (Run run = Menu(() =>
		{
			Completed(2);
			PlayerPrefs.SetInt("stars", 1000);
		}, online: true))
		{
			// The store opens on the first visit; its items are listed from the next one.
			run.host.Run("tap ShopButton");
			run.host.Run("tap CloseShopButton");
			run.host.Run("tap ShopButton");
			run.host.Run("tap BuyPowerupButton");
			run.host.Run("tap BuyOtherButton");
			run.Wait(1f);
			// Starting from 1,000 stars, the power-up and the other item together cost 1,000 − 300
			// = 700.
			Assert.Equal(3, PlayerPrefs.GetInt("Shield"));
			Assert.Equal("3", TextOf("HaveCount"));
			Assert.Equal(35, PlayerPrefs.GetInt("playerRevives"));
			Assert.Equal(300, PlayerPrefs.GetInt("stars"));
			run.host.Run("tap CloseShopButton");
			// The menu's revive count shows the new total once the store is closed.
			Assert.Equal("35", TextOf("ReviveCount"));
		}
	}

	[Fact]
	public void TheMenuAsksToRateTheGameOnceTheLevelIsReached()
	{
		using (Run run = Menu(() =>
		{
			Completed(1);
			// The prompt threshold equals the one completed level, so the prompt is due at boot.
			PlayerPrefs.SetInt("ratePopUpLevel", 1);
		}, online: true))
		{
			run.Wait(3f);
			Assert.Equal("Enjoying the game? Please rate it!", TextOf("Message"));
			run.host.Run("tap YES");
			Assert.True(PlayerPrefs.GetBool("ratedGame", false));
			// Answering yes raises the threshold to 10000, far past any level reached here.
			Assert.Equal(10000, PlayerPrefs.GetInt("ratePopUpLevel"));
			// The last URL opened must be a store page.
			Assert.StartsWith("market://details?id=", Application.openedUrls[Application.openedUrls.Count - 1]);
		}
	}

	[Fact]
	public void SoundAndMusicStayMutedAcrossARestart()
	{
		using (Run run = Menu())
		{
			run.host.Run("tap HelpButton");
			run.host.Run("tap SoundButton");
			run.host.Run("tap MusicButton");
			Assert.True(PlayerPrefs.GetBool("soundMuted", false));
			Assert.True(PlayerPrefs.GetBool("musicMuted", false));
			// Muting takes effect on a sound bus at once. After the restart, the saved flags alone
			// must mute the PlayerSounds bus.
			Assert.Contains("EventSounds", Sounds.MutedBuses);

			Restart(run);
			Assert.True(GameState.Instance.soundMuted);
			Assert.True(GameState.Instance.musicMuted);
			Assert.Contains("PlayerSounds", Sounds.MutedBuses);
		}
	}

	[Fact]
	public void TheLanguageFollowsTheDeviceAndCanBeChosenInTheHelpWindow()
	{
		// The device language is set before boot. The finally block puts English back, so the
		// tests that follow are not affected.
		Application.systemLanguage = SystemLanguage.French;
		try
		{
			using (Run run = Menu())
			{
				Assert.Equal("La première coureuse.", TextOf("CharacterDescription"));
				// The list's items: English, then French (on, the language in use).
				run.Do("tap HelpButton", "tap LanguageItem(Clone)", "wait 0.5");
				Assert.Equal("Passer en English ?", TextOf("Message"));
				run.Do("tap YES");
				// The choice is saved as a language code.
				Assert.Equal("en", PlayerPrefs.GetString("systemLanguage"));
				// The menu is loaded anew in the chosen language, and French, picked there, turns English off.
				run.Do("wait 2");
				Assert.Equal("The first runner.", TextOf("CharacterDescription"));
				run.Do("tap HelpButton", "tap LanguageItem(Clone)#2", "wait 0.5", "tap YES", "wait 2");
				Assert.Equal("La première coureuse.", TextOf("CharacterDescription"));
			}
		}
		finally
		{
			Application.systemLanguage = SystemLanguage.English;
		}
	}

	[Fact]
	public void HelpCreditsAndLinksOpenAndTheBackKeyLeavesTheGame()
	{
		using (Run run = Menu())
		{
			run.host.Run("tap HelpButton");
			run.host.Run("tap CreditsButton");
			Assert.True(Active("CreditsText"));
			run.host.Run("tap CreditsBackButton");
			run.host.Run("tap FacebookLinkButton");
			Assert.Contains("https://www.facebook.example/game", Application.openedUrls);
			// The first Escape closes the help window. The second asks to leave, and OK records a
			// quit request.
			run.host.Run("key Escape");
			Assert.False(Active("HelpWindow"));
			run.host.Run("key Escape");
			Assert.Equal("Leave the game?", TextOf("Message"));
			run.host.Run("tap OK");
			Assert.True(Application.quitRequested);
		}
	}

	[Fact]
	public void AGoodPromoCodeUnlocksACharacterAndAWrongOneIsRefused()
	{
		using (Run run = Menu())
		{
			run.host.Run("tap HelpButton");
			run.host.Run("tap PromoCodeButton");
			// The typed code comes back upper-cased in the refusal message.
			KeyboardFeed.Type("nosuchcode");
			run.Wait(0.2f);
			Assert.Equal("The code NOSUCHCODE is not valid.", TextOf("Message"));
			run.host.Run("tap OK");
			run.host.Run("tap PromoCodeButton");
			KeyboardFeed.Type("orionfree");
			run.Wait(0.2f);
			Assert.Equal(1, Scalar("SELECT CharacterActive FROM Characters WHERE Character = 'player01'"));
			Assert.Equal("You got Orion unlocked!", TextOf("Message"));
			run.host.Run("tap OK");
			Restart(run);
			// The same code, entered again after a restart, is refused as already used.
			run.Do("tap HelpButton", "tap PromoCodeButton", "type orionfree");
			Assert.Equal("This code has already been used.", TextOf("Message"));
		}
	}

	[Fact]
	public void StaminaRechargesOverTimeOnTheMenusMeterAndASpentPointStaysSpentAfterARestart()
	{
		using (Run run = Menu(() =>
		{
			PlayerPrefs.SetInt("stamina", 2);
			// Two points plus a charge begun 45 minutes ago. The hearts below show one point
			// credited: 3 full and 2 empty.
			PlayerPrefs.SetLong("staminaChargeStartTime", DateTime.UtcNow.AddMinutes(-45).Ticks);
		}))
		{
			Assert.Equal(3, Count("FullHeart(Clone)"));
			Assert.Equal(2, Count("EmptyHeart(Clone)"));
			run.Wait(1.5f);
			// If a point takes half an hour, as the later stamina test has it, 45 − 30 = 15
			// minutes of the next charge are used, so the timer reads about a quarter hour left.
			Assert.StartsWith("0:1", TextOf("StaminaTimer"));
			// A point spent after the credit stays spent at the next start: the credit is not counted again.
			run.Do("tap LevelPoint(Clone)", "wait 10", "tap StartButton", "wait 1");
			Restart(run);
			// Three points minus the one spent leaves 2 full hearts.
			Assert.Equal(2, Count("FullHeart(Clone)"));
		}
	}

	[Fact]
	public void AnUnplayedLevelSpendsStaminaAndWithNoneItsStartMenuOffersEnergyUntilAPointRechargesThatIsKept()
	{
		using (Run run = Menu(() =>
		{
			Completed(1);
			PlayerPrefs.SetInt("stamina", 1);
			// The charge starts now, so no point comes due while the test runs.
			PlayerPrefs.SetLong("staminaChargeStartTime", DateTime.UtcNow.Ticks);
		}))
		{
			// Level 1 is already completed, so starting and quitting it leaves stamina at 1.
			run.Do("tap LevelPoint(Clone)", "wait 10", "tap StartButton", "wait 1", "tap PauseButton", "tap QuitButton", "wait 10");
			Assert.Equal(1, PlayerPrefs.GetInt("stamina"));
			// Level 2 has not been played yet, so starting it spends the last point.
			run.Do("tap LevelPoint(Clone)#2", "wait 10", "tap StartButton", "wait 1");
			Assert.Equal(0, PlayerPrefs.GetInt("stamina"));
			run.Do("tap PauseButton", "tap QuitButton", "wait 10", "tap LevelPoint(Clone)#2", "wait 10");
			// With no stamina the start menu has no StartButton, only GetStaminaButton.
			Assert.False(Active("StartButton"));
			// NO keeps the Level02 scene; YES takes the player back to the Menu scene.
			run.Do("tap GetStaminaButton", "tap NO", "wait 1");
			Assert.Equal("Level02", Application.loadedLevelName);
			run.Do("tap GetStaminaButton", "tap YES", "wait 10");
			Assert.Equal("Menu", Application.loadedLevelName);
			run.Do("tap LevelPoint(Clone)#2", "wait 10");
			Assert.True(Active("GetStaminaButton"));
			// Half an hour passes: the charge is taken as started that long ago, and the meter finds the point.
			PlayerPrefs.SetLong("staminaChargeStartTime", DateTime.UtcNow.AddMinutes(-31).Ticks);
			Singlet<StaminaManager>.Instance.GetLastChargeStartTime();
			run.Wait(1.5f);
			Assert.True(Active("StartButton"));
			Assert.False(Active("GetStaminaButton"));
			Restart(run);
			// The recharged point is still there after a restart.
			Assert.Equal(1, Count("FullHeart(Clone)"));
		}
	}

	static int Count(string name)
	{
		int n = 0;
		// Only active Images whose name matches exactly are counted, so only instantiated hearts
		// that are shown count.
		foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
		{
			if (image.name == name && image.gameObject.activeInHierarchy)
				n++;
		}
		return n;
	}

	[Fact]
	public void TheFrameRateMeasuredOnStartingALevelSetsTheResolution()
	{
		using (Run run = Menu())
		{
			// No multiplier is stored before any level has been started.
			Assert.False(PlayerPrefs.HasKey("screenResMultiplier"));
			run.host.Run("tap LevelPoint(Clone)");
			run.Wait(3.5f);
			// The 0f default tells a missing key apart from the expected 1.
			Assert.Equal(1f, PlayerPrefs.GetFloat("screenResMultiplier", 0f));
		}
	}
}

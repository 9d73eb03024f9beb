using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Run;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>The online jobs: the game servers' stand-in (updates, cloud saves) and the outside services.</summary>
public class ServiceTests
{
	/// <summary>A copy of the host's update folder whose version file names the given app version.</summary>
	static string UpdatesWithVersion(string version)
	{
		string from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updates");
		string to = Path.Combine(Path.GetTempPath(), "game-tests", "updates-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(to, file.Substring(from.Length + 1));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		File.WriteAllText(Path.Combine(to, "sc", "Android", "versionFile.txt"), version + "\n");
		return to;
	}

	/// <summary>Starts the run's game again on a fresh data folder (the game server and its saves stay).</summary>
	static void Restart(Run run, string updateDir = null)
	{
		run.host.Stop();
		run.host.quit = false;
		Directory.Delete(run.host.settings.dataDir, true);
		run.host.settings.dataDir += "-b";
		if (updateDir != null)
			run.host.settings.updateDir = updateDir;
		run.host.Start();
	}

	/// <summary>Runs to the menu with the intro already seen, so that the menu's buttons take taps at once, and the
	/// first levels completed before (with the character's level-up for them seen).</summary>
	static void WaitForMenu(Run run, int levelsCompleted = 0)
	{
		run.WaitForScene("Intro", 10f);
		PlayerPrefs.SetBool("introPlayed", true);
		if (levelsCompleted > 0)
		{
			Sql("UPDATE Levels SET LevelCompleted = 1 WHERE LevelOrder <= @p0", levelsCompleted);
			PlayerPrefs.SetInt("lastLevelUpPlayed", levelsCompleted + 1);
		}
		run.WaitForScene("Menu", 20f);
		run.Wait(1.5f);
	}


	/// <summary>From the menu: a run of the first level quit at once (the ad manager comes with the first level and
	/// sets its ads up from the next scene on), then a run that hits a barrier and lets the revive timer run out, to
	/// the replay menu; then the replay.</summary>
	static void DieAndReplay(Run run)
	{
		run.Do("tap LevelPoint(Clone)", "wait 8", "tap StartButton", "tap PauseButton", "tap QuitButton", "wait 8");
		run.Do("tap LevelPoint(Clone)", "wait 8", "tap StartButton", "wait 3", "swipe left", "wait 11");
		Assert.Contains("ReplayText: Try again?", run.host.Screen());
		run.Do("tap ReplayButton", "wait 3");
	}


	[Fact]
	public void Job01_BootOnlineTakesTheDatabaseUpdateFromTheServerThenLoadsTheIntro()
	{
		using (Run run = new Run(online: true))
		{
			run.WaitForScene("Intro", 10f);
			Assert.Equal(2, Scalar("PRAGMA user_version"));
			Assert.Equal(1, Scalar("SELECT COUNT(TipID) FROM Tips WHERE TipID = 3"));
			Assert.Equal(1, PlayerPrefs.GetInt("dbUpdatesVersion"));
		}
	}

	[Fact]
	public void Job02_ANewerAppVersionOnTheServerAsksToInstallIt_NoGoesOn_YesOpensTheMarketAndQuits()
	{
		string updates = UpdatesWithVersion("1.1.0");
		using (Run run = new Run(online: true))
		{
			Restart(run, updates);
			run.Wait(2);
			Assert.Equal(GameStrings.Get("DOWNLOADUPDATE"), UnityEngine.Object.FindObjectOfType<DialogWindow>().message);
			run.host.Run("tap NO");
			run.WaitForScene("Intro", 10f);

			Restart(run);
			run.Wait(2);
			int opened = Application.openedUrls.Count;
			run.host.Run("tap YES");
			run.Wait(1);
			Assert.StartsWith("market://details?id=", Application.openedUrls[opened]);
			Assert.True(run.host.quit);
			Assert.Equal("Boot", Application.loadedLevelName);
		}
		Directory.Delete(updates, true);
	}

	[Fact]
	public void Job01_AnUpdateListWithNoEntriesStillLoadsTheIntro()
	{
		string updates = UpdatesWithVersion("1.0.0");
		File.WriteAllText(Path.Combine(updates, "sc", "Android", "updateList.txt"), "\n");
		using (Run run = new Run(online: true))
		{
			Restart(run, updates);
			run.WaitForScene("Intro", 10f);
		}
		Directory.Delete(updates, true);
	}

	[Fact]
	public void Job35_ProgressSavedToTheCloudIsRestoredOnAFreshDataFolder()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			// Joined from the friends window; then levels 1-2 from a promo code, whose menu reload saves to the cloud.
			run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5", "tap CloseFriendsButton");
			run.Do("wait 0.5", "tap HelpButton", "tap PromoCodeButton", "type skiptwo", "tap OK", "wait 3");
			Assert.Equal(1, Singlet<SavedGameManager>.Instance.info.userId);

			Restart(run);
			WaitForMenu(run, 1);
			Assert.Equal(1, Scalar("SELECT COUNT(LevelID) FROM Levels WHERE LevelCompleted > 0"));
			run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5", "tap CloseFriendsButton");
			run.Do("wait 0.5", "tap HelpButton", "tap RestoreButton", "tap YES", "wait 1");
			Assert.Equal(GameStrings.Get("RESTORESUCCESSFUL"), UnityEngine.Object.FindObjectOfType<DialogWindow>().message);
			run.Do("tap OK", "wait 3");
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.Equal(2, Scalar("SELECT COUNT(LevelID) FROM Levels WHERE LevelCompleted > 0"));
		}
	}

	[Fact]
	public void Job35_ARestoreWithNoCloudSaveYetLiftsTheLoadingScreenAndSavesTheProgress()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5", "tap CloseFriendsButton");
			run.Do("wait 0.5", "tap HelpButton", "tap RestoreButton", "tap YES", "wait 2");
			Assert.False(Singlet<LoadingScreen>.Instance.showingLoadingScreen);
			Assert.Equal(1, Singlet<SavedGameManager>.Instance.info.userId);
		}
	}

	[Fact]
	public void Job35_WithTheSaveServerDownARestoreFailsAndNoFirstSaveIsMade()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			WebSettings.hostMap[HostSettings.saveServerHost] = "http://127.0.0.1:1";
			run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5", "tap CloseFriendsButton");
			run.Do("wait 0.5", "tap HelpButton", "tap RestoreButton", "tap YES", "wait 2");
			Assert.Contains("Restore Failed due to no info.", run.log);
			Assert.DoesNotContain(run.log, l => l.StartsWith("Saving Data to server"));
		}
	}

	[Fact]
	public void Job26_ARealMoneyPurchaseIsRefusedUnpaid_APaidOneCreditsTheBundle()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 2);
			// The store opens on the first visit; its items are listed from the next one.
			run.Do("tap ShopButton", "tap CloseShopButton", "tap ShopButton", "tap BuyBundleButton", "wait 1");
			Assert.Equal(0, PlayerPrefs.GetInt("stars"));
			Assert.Equal(30, Singlet<GameState>.Instance.playerRevives);
			Assert.False(LoadingScreen.Instance.screen.activeSelf);

			Billing.approveNextPurchase = true;
			run.Do("tap BuyBundleButton", "wait 1");
			Assert.Equal(5000, PlayerPrefs.GetInt("stars"));
			Assert.Equal(35, Singlet<GameState>.Instance.playerRevives);
			Assert.Equal(1, Scalar("SELECT COUNT(TransactionID) FROM Transactions"));
			// Paid, the doubler doubles the stars of each run from now on, and the ad removal turns the ads off.
			Billing.approveNextPurchase = true;
			run.Do("tap BuyOtherButton#4", "wait 1");
			Assert.Equal(2, PlayerPrefs.GetInt("starMultiplier", 1));
			// The doubler, limited to one purchase, has left the list.
			Billing.approveNextPurchase = true;
			run.Do("tap BuyOtherButton#4", "wait 1");
			Assert.False(PlayerPrefs.GetBool("showAds", true));
			run.host.Run("tap CloseShopButton");
			Assert.Contains("StarCount: 5000", run.host.Screen());
			Assert.Contains("ReviveCount: 35", run.host.Screen());
			// In a run, the first star picked up counts two.
			run.Do("tap LevelPoint(Clone)", "wait 10", "tap StartButton");
			PlayStats stats = Singlet<GameState>.Instance.playStats;
			for (int frame = 0; frame < 120 && stats.stars == 0; frame++)
				run.Wait(1f / 60f);
			Assert.Equal(2, stats.stars);
		}
	}

	[Fact]
	public void Job34_PlayGamesSignsInAtTheMenuAndGetsTheAchievements_TheHelpWindowSignsOut()
	{
		using (Run run = new Run(online: true))
		{
			Param("m_googleGameCenterActive", true);
			WaitForMenu(run, 1);
			Assert.True(Singlet<GameServices>.Instance.isAuthenticated);
			Assert.Equal(100.0, SocialAchievements.progress["complete_first_level"]);
			Assert.Equal(10.0, SocialAchievements.progress["complete_10_levels"]);
			run.host.Run("tap HelpButton");
			Assert.Contains("LoginLabel: " + GameStrings.Get("LOGOUT"), run.host.Screen());
			run.host.Run("tap LoginButton");
			Assert.False(Singlet<GameServices>.Instance.isAuthenticated);
			Assert.Equal(GameStrings.Get("LOGGEDOUTOFPLAYSERVICES"), UnityEngine.Object.FindObjectOfType<DialogWindow>().message);
			Assert.False(PlayerPrefs.GetBool("initGameServices", true));
		}
	}

	[Fact]
	public void Job34_TheHelpWindowSignsInAgainAfterASignOut()
	{
		using (Run run = new Run(online: true))
		{
			Param("m_googleGameCenterActive", true);
			WaitForMenu(run, 1);
			run.Do("tap HelpButton", "tap LoginButton", "tap OK", "tap LoginButton", "wait 0.5");
			Assert.True(Singlet<GameServices>.Instance.isAuthenticated);
			Assert.Equal(GameStrings.Get("LOGGEDINTOPLAYSERVICES"), UnityEngine.Object.FindObjectOfType<DialogWindow>().message);
		}
	}

	[Fact]
	public void Job40_TheGamesAnalyticsEventsAreKept()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			run.Do("tap HelpButton", "tap CloseHelpButton", "tap LevelPoint(Clone)");
			run.WaitForScene("Level01", 10f);
			Assert.Contains(Analytics.lines, l => l.StartsWith("[analytics] Enter_Help ended after"));
			Assert.Contains(Analytics.lines, l => l.StartsWith("[analytics] Main_Menu ended after"));
			Assert.Contains(Analytics.lines, l => l.StartsWith("[analytics] Level_Started {Level: Level01, Times Level Completed: 0, Character: player00}"));
		}
	}

	[Fact]
	public void Job39_TheReplayMenuShowsABannerAndTheReplayAnInterstitial_NoneAfterAPurchase()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 2);
			int from = run.log.Count;
			DieAndReplay(run);
			Assert.Contains("[ads] admob banner shown", run.log.GetRange(from, run.log.Count - from));
			Assert.Contains(run.log.GetRange(from, run.log.Count - from), l => l.StartsWith("[ads] admob interstitial") && l.EndsWith(" shown"));

			run.Do("wait 5", "tap StartButton", "tap PauseButton", "tap QuitButton", "wait 8", "tap ShopButton", "tap CloseShopButton", "tap ShopButton");
			Billing.approveNextPurchase = true;
			run.Do("tap BuyBundleButton", "wait 1");
			run.host.Stop();
			run.host.Start();
			WaitForMenu(run);
			from = run.log.Count;
			DieAndReplay(run);
			Assert.DoesNotContain(run.log.GetRange(from, run.log.Count - from), l => l.StartsWith("[ads] admob"));
		}
	}

	[Fact]
	public void Job31_TheFriendsWindowLogsInAndListsTheScores_SharesInvitesForARevive_TheStarGiftComesOnce()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			SocialSettings.AddFriend("f1", "Ann", 1200);
			run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5");
			string screen = run.host.Screen();
			Assert.Contains("UserName: Ann\n  UserScore: 1200\n  UserRank: 2\n  UserName: " + SocialSettings.playerName + "\n  UserScore: 0", screen);
			Assert.Equal(5000, PlayerPrefs.GetInt("stars"));
			// Reopened after Ann's score rose, her row keeps her and shows the new score.
			SocialRecord.scores["f1"] = 1500;
			run.Do("tap CloseFriendsButton", "tap FriendsButton", "wait 0.5");
			Assert.Contains("UserName: Ann\n  UserScore: 1500", run.host.Screen());

			run.Do("tap ShareButton", "tap InviteButton", "wait 0.5");
			Assert.Contains(SocialRecord.posts, p => p.StartsWith("[social] facebook feed"));
			Assert.Equal(31, Singlet<GameState>.Instance.playerRevives);

			// Logged out and in again from the help window: no second gift.
			run.Do("tap CloseFriendsButton", "tap HelpButton", "tap FacebookLoginButton", "tap OK", "tap FacebookLoginButton", "wait 0.5");
			Assert.True(FB.IsLoggedIn);
			Assert.Equal(5000, PlayerPrefs.GetInt("stars"));
		}
	}

	/// <summary>Starts again as that Facebook user with the first levels completed, joins from the friends window,
	/// and starts once more: the menu signs in by itself and saves the progress to the cloud.</summary>
	static void JoinAndSave(Run run, string id, string name, int levelsCompleted)
	{
		run.host.settings.playerId = id;
		run.host.settings.playerName = name;
		Restart(run);
		WaitForMenu(run, levelsCompleted);
		run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5");
		run.host.Stop();
		run.host.Start();
		WaitForMenu(run);
	}

	[Fact]
	public void Job32_AFriendWithACloudSaveHasABubbleAtTheirNextLevelOnTheMap()
	{
		using (Run run = new Run(online: true))
		{
			JoinAndSave(run, "f1", "Ann", 2);
			HostSettings.Friend ann = new HostSettings.Friend();
			ann.id = "f1";
			ann.name = "Ann";
			ann.score = 1200;
			run.host.settings.friends.Add(ann);
			JoinAndSave(run, "p1", "Pat", 1);
			FBFriendProgress progress = Singlet<FBFriendProgress>.Instance;
			Assert.Single(progress.friendInfo);
			Transform bubble = progress.friendInfo[0].transform;
			LevelMap map = Singlet<LevelMap>.Instance;
			Assert.Equal((Vector2)(map.levelMapPoints[map.GetLevelMapPointIndex(3)].point.position + progress.placementOffset), (Vector2)bubble.position);
			Assert.True(bubble.gameObject.activeInHierarchy);
		}
	}

	[Fact]
	public void Job33_TheFriendsWindowSharesOnTwitter()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			run.Do("tap FriendsButton", "tap JoinButton", "wait 0.5", "tap TwitterButton", "wait 0.5");
			Assert.Contains(SocialRecord.posts, p => p.StartsWith("[social] share intent (twi)") && p.Contains(BundleVersionInfo.BundleId));
		}
	}

	[Fact]
	public void Job38_PushRegistersOnResume_AGrantGivesFiftyRevives_ARateRequestOpensThePrompt()
	{
		using (Run run = new Run(online: true))
		{
			WaitForMenu(run, 1);
			Assert.False(Push.registered);
			run.Do("focus lost", "focus back", "wait 0.5");
			Assert.True(Push.registered);

			Push.Deliver("Free revives", new Dictionary<string, object> { { "grantRevives", 1 } });
			Assert.Equal(80, Singlet<GameState>.Instance.playerRevives);
			Push.Deliver("Rate us", new Dictionary<string, object> { { "rateTheGame", 1 } });
			run.Wait(0.5f);
			Assert.Equal(GameStrings.Get("RATETEXT"), UnityEngine.Object.FindObjectOfType<DialogWindow>().message);
		}
	}
}

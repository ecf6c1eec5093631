/*
 * Tests run the game scene against a PlayFab client and a purchasing store, covering first and
 * returning logins, the Google and device-ID paths, weekly score resets, leaderboard display and
 * the remove-ads purchase. Each test starts from the fresh scene built by the base class, lets it
 * run with Scene.Wait, then checks game state and the captured log. The helpers call
 * PlayFabClientAPI directly and read a value that its callback assigns, so they return a real
 * answer only when the callback has run before the call returns. PlayFabClientAPI.testFailingCall
 * names one API call to fail, and UnityPurchasing.testStorePays decides whether purchases are
 * paid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PlayFabTests : SceneTest
{
	// What the title holds for the signed-in player, read as another PlayFab client would.
	static int MyScore ()
	{
		// The callback sets the score and it is read right after the call, so -1 comes back when
		// the request fails or no answer has arrived.
		int score = -1;
		// The board is centred on the player with one row, so Single throws if any other number of
		// rows comes back.
		PlayFabClientAPI.GetLeaderboardAroundPlayer (new GetLeaderboardAroundPlayerRequest { StatisticName = "leaderboard_score", MaxResultsCount = 1 },
			result => score = result.Leaderboard.Single ().StatValue, error => { });
		return score;
	}

	static string WinData ()
	{
		// A missing key gives null through ?.Value, so "unread" is kept apart from "absent".
		string value = "unread";
		PlayFabClientAPI.GetUserData (new GetUserDataRequest (), result => value = result.Data.GetValueOrDefault ("leaderboard_win")?.Value, error => { });
		return value;
	}

	static void SetWinData (string value)
	{
		// Errors are ignored; the next login and WinData show whether the write landed.
		PlayFabClientAPI.UpdateUserData (new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "leaderboard_win", value } } }, result => { }, error => { });
	}

	static void LogInAgain ()
	{
		// This repeats the whole login chain on the scene already loaded, and Wait(1) lets it
		// finish before anything is checked.
		Scene.playFab.PlayFabLogIn ();
		Scene.Wait (1);
	}

	[Fact]
	public void FirstLaunchMakesANewAccountAndFinishesInitializing ()
	{
		// Both scores read 1 after the first launch, so a new account replaces whatever was held
		// locally.
		Scores.BestScore = 250;
		Scores.CurrentScore = 40;
		Scene.Wait (1);

		Assert.True (Scene.playFab.isFinishedInitializingPlayFab);
		// "Star", then a digit from 1 to 8, then five more digits.
		Assert.Matches ("^Star[1-8][0-9]{5}$", PlayfabDataStore.displayName);
		// A new account starts with the win flag "false" and a board score of 1.
		Assert.Equal (("false", 1), (WinData (), MyScore ()));
		Assert.Equal ((1, 1), (Scores.BestScore, Scores.CurrentScore));
		Assert.Equal ("remove_ads", Assert.Single (PlayfabDataStore.catalogItems).ItemId);
		Assert.Contains (">PURCHASER: OnInitialized PASS", log.ToString ());
		Assert.Contains (">PLAYFAB DATA: displayName: Star", log.ToString ());
	}

	[Fact]
	public void SignedInFirstLaunchLogsInWithGoogleAndTakesTheUserName ()
	{
		// Setting a social user makes the scene sign in as Ada.
		Environment.SetEnvironmentVariable ("UNITY_SOCIAL_USER", "Ada");
		Scene.Wait (1);

		Assert.True (Scene.playFab.isFinishedInitializingPlayFab);
		Assert.Equal ("Ada", PlayfabDataStore.displayName);
		Assert.DoesNotContain ("Android Device ID", log.ToString ());
	}

	[Fact]
	public void RefusedGoogleLogInFallsBackToTheDeviceID ()
	{
		Environment.SetEnvironmentVariable ("UNITY_SOCIAL_USER", "Ada");
		Scene.Wait (1);
		// The log is cleared so only the second login is checked.
		log.GetStringBuilder ().Clear ();
		// An empty server auth code makes the Google login fail.
		PlayfabDataStore.playStoreServerAuthCode = "";
		LogInAgain ();

		Assert.Contains ("Invalid Google server auth code", log.ToString ());
		Assert.Contains (">PLAYFAB: Logged in with Android Device ID", log.ToString ());
		Assert.Contains (">PLAYFAB DATA: playFabID", log.ToString ());
	}

	[Fact]
	public void ReturningLaunchSubmitsTheBestScoreOrResetsItByTheWinFlagAndVersion ()
	{
		Scene.Wait (1);
		Scores.BestScore = 300;
		LogInAgain ();
		// At login, the locally held best score is sent to the board.
		Assert.Equal ((300, 300), (MyScore (), Scores.BestScore));

		SetWinData ("true");
		LogInAgain ();
		// With the win flag "true", the board score drops back to 1.
		Assert.Equal (1, MyScore ());

		// The first launch after the weekly reset sends none of last week's best to the new board.
		SetWinData ("false");
		PlayerPrefs.SetInt ("LeaderboardVersion", 0);
		LogInAgain ();
		Assert.Equal ((1, 1), (MyScore (), Scores.BestScore));
	}

	[Theory]
	[InlineData ("LoginWithAndroidDeviceID")]
	[InlineData ("GetAccountInfo")]
	[InlineData ("ExecuteCloudScript")]
	public void AFailedLogInStepLeavesNoLogInWaitingSoTheNextRunsOnce (string failingCall)
	{
		Scene.Wait (1);
		// Only this named call fails, and it is cleared before the second login.
		PlayFabClientAPI.testFailingCall = failingCall;
		LogInAgain ();
		PlayFabClientAPI.testFailingCall = null;
		log.GetStringBuilder ().Clear ();
		LogInAgain ();

		// If a half-finished login were still waiting, a second playFabID line would appear.
		Assert.Single (Regex.Matches (log.ToString (), ">PLAYFAB DATA: playFabID"));
	}

	[Fact]
	public void ReinstallKeepsTheAccountAndMissingWinDataIsSetFalseAtTheNextLogIn ()
	{
		// Creating the account before the scene's login mimics a reinstall that finds an existing
		// account.
		PlayFabClientAPI.LoginWithAndroidDeviceID (new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true }, result => { }, error => { });
		PlayFabClientAPI.UpdateUserTitleDisplayName (new UpdateUserTitleDisplayNameRequest { DisplayName = "Old" }, result => { }, error => { });
		Scene.Wait (1);
		Assert.Equal ("Old", PlayfabDataStore.displayName);
		// Null here means the key is absent, not unread.
		Assert.Null (WinData ());

		LogInAgain ();
		Assert.Equal ("false", WinData ());
	}

	[Fact]
	public void LeaderboardRefreshFillsBothBoardsTheOwnRowsAndTheCountdown ()
	{
		Scene.Wait (1);
		Scene.playFab.InitiateLeaderboardRefreshProcess ();
		Scene.Wait (1);

		Assert.False (Scene.playFab.isRefreshingLeaderboards);
		string[] current = Scene.currentRows.Select (row => row.text).Where (text => text != "").ToArray ();
		string[] lastWeek = Scene.lastWeekRows.Select (row => row.text).Where (text => text != "").ToArray ();
		// Empty rows are dropped first: the current board has six ranked rows and last week's has
		// five.
		Assert.Equal ((6, 5), (current.Length, lastWeek.Length));
		foreach (var rows in new[] { current, lastWeek }) {
			// The last word of each row is its score.
			int[] scores = rows.Select (row => int.Parse (row.Split (' ').Last ())).ToArray ();
			Assert.Equal (scores.OrderByDescending (score => score), scores);
			Assert.All (rows, (row, i) => Assert.StartsWith ((i + 1) + ". ", row));
		}
		// The player, with score 1, is sixth on the current board.
		Assert.Equal ("6. " + PlayfabDataStore.displayName + " 1", Scene.playerCurrentEntry.text);
		Assert.Equal ("", Scene.playerLastWeekEntry.text);
		Assert.Matches (@"^\d+d \d\d:\d\d:\d\d$", Scene.countDown.text);

		// A failed fetch ends the refresh.
		PlayFabClientAPI.testFailingCall = "GetLeaderboard";
		Scene.playFab.InitiateLeaderboardRefreshProcess ();
		Scene.Wait (1);
		Assert.False (Scene.playFab.isRefreshingLeaderboards);
	}

	[Fact]
	public void SubmittedScoresReachTheServer ()
	{
		Scene.Wait (1);
		Scene.playFab.PlayFabUpdatePlayerStatisticCloudScript (500);
		Assert.Equal (500, MyScore ());

		Scene.playFab.PlayFabUpdatePlayerStatistic (new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "leaderboard_score", Value = 700 } });
		Assert.Equal (700, MyScore ());
	}

	[Fact]
	public void RemoveAdsPurchaseIsUnpaidUnlessTheStorePays ()
	{
		Scene.Wait (1);
		Purchaser.instance.BuyProductID ("remove_ads");
		// The base class makes the store decline purchases.
		Assert.Contains ("OnPurchaseFailed: remove_ads, PaymentDeclined", log.ToString ());
		Assert.False (Scene.ads.isAdsRemoved);

		UnityPurchasing.testStorePays = true;
		Purchaser.instance.BuyProductID ("remove_ads");
		Assert.Contains (">PLAYFAB: VALIDATED PURCHASE FOR: remove_ads", log.ToString ());
		Assert.True (Scene.ads.isAdsRemoved);
	}

	[Fact]
	public void ReceiptForAProductOutsideTheCatalogueIsRefused ()
	{
		Scene.Wait (1);
		UnityPurchasing.testStorePays = true;
		// The catalogue holds only remove_ads, so this adds a product that PlayFab does not know.
		UnityPurchasing.Initialize (Purchaser.instance, ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ()).AddProduct ("gems_pack", ProductType.Consumable));
		Purchaser.instance.BuyProductID ("gems_pack");

		Assert.Contains ("Validation failed: Item gems_pack not found", log.ToString ());
		Assert.DoesNotContain ("Purchase successful", log.ToString ());
	}
}

// Stand-in for PlayFab's Unity SDK (namespace PlayFab) and the game's PlayFab title. The game's
// server is not rebuilt here: each client call answers at once from a small in-memory title with
// accounts by log-in key, display names, user data, the weekly statistic leaderboard_score (version
// 1 is this week, version 0 last week, a new version opens at each Monday 00:00 UTC), a few other
// players, a catalogue holding remove_ads, the cloud function UpdateStatistic and Google Play
// receipt validation. Calls made before a log-in are refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId = "GAME_TITLE_ID";
	}

	public class PlayFabError
	{
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails;

		public string GenerateErrorReport () { return ErrorMessage; }
	}

	public static class PlayFabClientAPI
	{
		const string StatisticName = "leaderboard_score";

		class Player
		{
			public string PlayFabId = Guid.NewGuid ().ToString ("N").Substring (0, 16).ToUpperInvariant ();
			public string DisplayName;
			public Dictionary<string, string> Data = new Dictionary<string, string> ();
			public Dictionary<int, int> Scores = new Dictionary<int, int> ();
		}

		class Refused : Exception
		{
			public Refused (string message) : base (message) { }
		}

		static readonly List<CatalogItem> catalog = new List<CatalogItem> { new CatalogItem { ItemId = "remove_ads", DisplayName = "Remove Ads" } };
		static Dictionary<string, Player> accounts;
		static List<Player> players;
		static Player current;
		static int version;
		static DateTime nextReset;

		/// <summary>Not PlayFab API: the client call that fails, as with no network, for the tests.</summary>
		public static string testFailingCall;

		static PlayFabClientAPI () { ResetTitle (); }

		/// <summary>Not PlayFab API: the title as it stands before any player of this game, for the tests.</summary>
		public static void ResetTitle ()
		{
			accounts = new Dictionary<string, Player> ();
			players = new List<Player> ();
			current = null;
			testFailingCall = null;
			version = 1;
			DateTime today = DateTime.UtcNow.Date;
			nextReset = today.AddDays (((int)DayOfWeek.Monday - (int)today.DayOfWeek + 6) % 7 + 1);
			string[] names = { "Nova", "Comet", "Orbit", "Pulsar", "Quasar" };
			for (int i = 0; i < names.Length; i++) {
				var player = new Player { DisplayName = names[i] };
				player.Scores[0] = 900 - 150 * i;
				player.Scores[1] = 400 + 170 * ((i * 3) % 5);
				players.Add (player);
			}
		}

		/// <summary>
		/// Both callbacks run inside the call, before it returns, so code right after a request
		/// already sees its result; PlayFab answers later, on a following frame.
		/// </summary>
		static void Answer<TResult> (Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<TResult> answer, bool needsLogIn = true, [CallerMemberName] string call = null)
		{
			for (; DateTime.UtcNow >= nextReset; nextReset = nextReset.AddDays (7)) version++;
			TResult result;
			try {
				if (call == testFailingCall) throw new Refused ("Cannot reach the server");
				if (needsLogIn && current == null) throw new Refused ("Must be logged in to call this method");
				result = answer ();
			} catch (Refused refused) {
				errorCallback (new PlayFabError { ErrorMessage = refused.Message, ErrorDetails = new Dictionary<string, List<string>> () });
				return;
			}
			resultCallback (result);
		}

		static LoginResult LogIn (string key, bool? createAccount)
		{
			bool isNew = !accounts.TryGetValue (key, out current);
			if (isNew) {
				if (createAccount != true) throw new Refused ("User not found");
				accounts[key] = current = new Player ();
				players.Add (current);
			}
			return new LoginResult { PlayFabId = current.PlayFabId, NewlyCreated = isNew };
		}

		static void CheckStatistic (string name)
		{
			if (name != StatisticName) throw new Refused ("Statistic " + name + " not found");
		}

		static List<PlayerLeaderboardEntry> Board (int? boardVersion)
		{
			int v = boardVersion ?? version;
			return players.Where (p => p.Scores.ContainsKey (v)).OrderByDescending (p => p.Scores[v])
				.Select ((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, Position = i, StatValue = p.Scores[v] })
				.ToList ();
		}

		public static void LoginWithCustomID (LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => LogIn ("CustomId:" + request.CustomId, request.CreateAccount), false);
		}

		public static void LoginWithAndroidDeviceID (LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => LogIn ("AndroidDevice:" + request.AndroidDeviceId, request.CreateAccount), false);
		}

		public static void LoginWithGoogleAccount (LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				if (string.IsNullOrEmpty (request.ServerAuthCode)) throw new Refused ("Invalid Google server auth code");
				return LogIn ("Google:" + request.ServerAuthCode, request.CreateAccount);
			}, false);
		}

		public static void GetAccountInfo (GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				var player = request.PlayFabId == null ? current : players.Find (p => p.PlayFabId == request.PlayFabId) ?? throw new Refused ("Account not found");
				return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = player.PlayFabId, TitleInfo = new UserTitleInfo { DisplayName = player.DisplayName } } };
			});
		}

		/// <summary>
		/// Any name is accepted here, including null or one already taken; PlayFab refuses a
		/// display name outside 3 to 25 characters or one already in use in the title.
		/// </summary>
		public static void UpdateUserTitleDisplayName (UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				current.DisplayName = request.DisplayName;
				return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName };
			});
		}

		public static void UpdateUserData (UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				foreach (var pair in request.Data) current.Data[pair.Key] = pair.Value;
				return new UpdateUserDataResult ();
			});
		}

		public static void GetUserData (GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => new GetUserDataResult {
				Data = current.Data.Where (pair => request.Keys == null || request.Keys.Contains (pair.Key))
					.ToDictionary (pair => pair.Key, pair => new UserDataRecord { Value = pair.Value })
			});
		}

		/// <summary>Each value written replaces the player's value on the current version.</summary>
		public static void UpdatePlayerStatistics (UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// Client posts are always taken here, whereas PlayFab accepts UpdatePlayerStatistics
			// from a client only when the title is set to allow clients to post statistics.
			Answer (resultCallback, errorCallback, () => {
				foreach (var update in request.Statistics) CheckStatistic (update.StatisticName);
				foreach (var update in request.Statistics) current.Scores[version] = update.Value;
				return new UpdatePlayerStatisticsResult ();
			});
		}

		public static void GetPlayerStatisticVersions (GetPlayerStatisticVersionsRequest request, Action<GetPlayerStatisticVersionsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				CheckStatistic (request.StatisticName);
				return new GetPlayerStatisticVersionsResult {
					StatisticVersions = Enumerable.Range (0, version + 1).Select (v => new PlayerStatisticVersion { StatisticName = StatisticName, Version = (uint)v }).ToList ()
				};
			});
		}

		/// <summary>
		/// MaxResultsCount has no upper bound here, whereas PlayFab returns at most 100 entries.
		/// </summary>
		public static void GetLeaderboard (GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				CheckStatistic (request.StatisticName);
				return new GetLeaderboardResult {
					Leaderboard = Board (request.Version).Skip (request.StartPosition).Take (request.MaxResultsCount ?? 10).ToList (),
					NextReset = nextReset,
					Version = request.Version ?? version
				};
			});
		}

		/// <summary>The rows around the player's own; none when the player has no value on that version.</summary>
		public static void GetLeaderboardAroundPlayer (GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				CheckStatistic (request.StatisticName);
				var board = Board (request.Version);
				int count = request.MaxResultsCount ?? 10;
				int index = board.FindIndex (entry => entry.PlayFabId == current.PlayFabId);
				return new GetLeaderboardAroundPlayerResult {
					Leaderboard = index < 0 ? new List<PlayerLeaderboardEntry> () : board.Skip (Math.Max (0, index - (count - 1) / 2)).Take (count).ToList (),
					NextReset = nextReset,
					Version = request.Version ?? version
				};
			});
		}

		/// <summary>The title's one cloud function, UpdateStatistic, sets the caller's statistic to its score.</summary>
		public static void ExecuteCloudScript (ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => {
				if (request.FunctionName != "UpdateStatistic") throw new Refused ("Cloud Script function " + request.FunctionName + " not found");
				int score = JsonSerializer.SerializeToElement (request.FunctionParameter).GetProperty ("score").GetInt32 ();
				current.Scores[version] = score;
				return new ExecuteCloudScriptResult {
					FunctionName = request.FunctionName,
					Logs = new List<LogStatement> { new LogStatement { Level = "Info", Message = StatisticName + " set to " + score } }
				};
			});
		}

		public static void GetCatalogItems (GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer (resultCallback, errorCallback, () => new GetCatalogItemsResult { Catalog = catalog.ToList () });
		}

		/// <summary>A receipt is valid when it carries a signature and its product is in the catalogue.</summary>
		public static void ValidateGooglePlayPurchase (ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// The signature is only checked for being present, not verified against the title's
			// Google key as PlayFab does, and no item is granted to the player.
			Answer (resultCallback, errorCallback, () => {
				string productId;
				try {
					productId = JsonDocument.Parse (request.ReceiptJson).RootElement.GetProperty ("productId").GetString ();
				} catch (Exception) {
					throw new Refused ("Invalid receipt");
				}
				if (string.IsNullOrEmpty (request.Signature)) throw new Refused ("Invalid receipt signature");
				if (!catalog.Exists (item => item.ItemId == productId)) throw new Refused ("Item " + productId + " not found in the catalogue");
				return new ValidateGooglePlayPurchaseResult ();
			});
		}
	}
}

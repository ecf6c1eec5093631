// Stand-in for PlayFab's Unity SDK, part two: the client models (PlayFab.ClientModels) with the
// members that the game and the stand-in title use. See PlayFabClientAPI.cs.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
	public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
	public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public bool? CreateAccount; public string TitleId; }
	public class LoginWithGoogleAccountRequest { public string ServerAuthCode; public bool? CreateAccount; public string TitleId; }

	public class GetAccountInfoRequest { public string PlayFabId; }
	public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
	public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo; }
	public class UserTitleInfo { public string DisplayName; }

	public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

	public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
	public class UpdateUserDataResult { }
	public class GetUserDataRequest { public List<string> Keys; }
	public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
	public class UserDataRecord { public string Value; }

	public class StatisticUpdate { public string StatisticName; public int Value; }
	public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
	public class UpdatePlayerStatisticsResult { }
	public class GetPlayerStatisticVersionsRequest { public string StatisticName; }
	public class GetPlayerStatisticVersionsResult { public List<PlayerStatisticVersion> StatisticVersions; }
	public class PlayerStatisticVersion { public string StatisticName; public uint Version; }

	public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; public int? Version; }
	public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; public int Version; }
	public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; public int? Version; }
	public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; public int Version; }
	public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; }

	public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
	/// <summary>
	/// PlayFab's result also carries FunctionResult and Error, the function's return value and any
	/// script error; this stub has neither.
	/// </summary>
	public class ExecuteCloudScriptResult { public string FunctionName; public List<LogStatement> Logs; }
	public class LogStatement { public string Level; public string Message; public object Data; }

	public class GetCatalogItemsRequest { }
	public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
	public class CatalogItem { public string ItemId; public string DisplayName; }

	public class ValidateGooglePlayPurchaseRequest { public string CurrencyCode; public uint? PurchasePrice; public string ReceiptJson; public string Signature; }
	public class ValidateGooglePlayPurchaseResult { }
}

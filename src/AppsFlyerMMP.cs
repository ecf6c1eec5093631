using System.Collections.Generic;
using AppsFlyerSDK;

/// <summary>
/// The AppsFlyer in-app events for the rewarded ads, one event each.
/// </summary>
public static class AppsFlyerMMP
{
	public static void AdWatchedForCurrency ()
	{
		AppsFlyer.sendEvent ("ad_watched_for_currency", new Dictionary<string, string> ());
	}

	public static void AdWatchedForDoubleCurrency ()
	{
		AppsFlyer.sendEvent ("ad_watched_for_double_currency", new Dictionary<string, string> ());
	}

	public static void SaveMe ()
	{
		AppsFlyer.sendEvent ("ad_watched_for_save_me", new Dictionary<string, string> ());
	}
}

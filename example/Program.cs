// The start: loads the scene, then reads one command a line, each calling one public method of the
// game as a button or a collision would. Game time runs at 30 frames a second, during `wait S`
// and `leaderboard` only. See README.md for the commands.
using System;
using System.Globalization;
using UnityEngine.UI;

Scene.Load ();

string line;
while ((line = Console.ReadLine ()) != null) {
	string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) continue;
	string argument = words.Length > 1 ? words[1] : "";
	switch (words[0] + (words[0] == "fire" ? " " + argument : "")) {
		case "wait": Scene.Wait (float.Parse (argument, CultureInfo.InvariantCulture)); break;
		case "currency": Scene.ads.WatchAdForCurrency (); break;
		case "double": Scene.ads.WatchAdToDoubleRoundCurrency (); break;
		case "saveme": Scene.ads.WatchAdToSave (); break;
		case "action": Scene.ads.IncrementCounter (); break;
		case "autoad": Scene.ads.WatchAutoAd (true, "autoAdInterstitial"); break;
		case "banner": Scene.ads.ShowBannerTop (); break;
		case "hidebanner": Scene.ads.HideBannerTop (); break;
		case "fire currency": Scene.ads.FireOnAdForCurrencyFinished (); break;
		case "fire double": Scene.ads.FireOnAdForDoubleRoundCurrencyFinished (); break;
		case "fire saveme": Scene.ads.FireOnAdForSaveMeFinished (); break;
		case "pickup": Scene.Collide (Scene.coin); break;
		case "powerup": Scene.Collide (Scene.powerUpBox); break;
		case "login": PlayfabApiCalls.instance.PlayFabLogIn (); break;
		case "leaderboard": Leaderboard (); break;
		case "submit": PlayfabApiCalls.instance.PlayFabUpdatePlayerStatisticCloudScript (int.Parse (argument)); break;
		case "buy": Purchaser.instance.BuyProductID (argument); break;
		case "quit": return;
		default: Console.WriteLine ("unknown command: " + line); break;
	}
}

// Refreshes the leaderboards, running frames until the refresh is over (10 s of game time at most),
// then prints the leaderboard's Texts.
static void Leaderboard ()
{
	PlayfabApiCalls.instance.InitiateLeaderboardRefreshProcess ();
	for (int frame = 0; frame < 300 && PlayfabApiCalls.instance.isRefreshingLeaderboards; frame++) Scene.Step ();
	Print ("This week", Scene.currentRows, Scene.playerCurrentEntry);
	Print ("Last week", Scene.lastWeekRows, Scene.playerLastWeekEntry);
	Console.WriteLine ("Reset in: " + Scene.countDown.text);
}

static void Print (string title, Text[] rows, Text playerEntry)
{
	Console.WriteLine (title + ":");
	foreach (var row in rows)
		if (row.text != "") Console.WriteLine ("  " + row.text);
	Console.WriteLine ("  You: " + playerEntry.text);
}

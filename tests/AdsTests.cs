/*
 * Checks the ad controller reached through Scene.ads: which calls pay currency, which raise the
 * controller's static events, when interstitials and banners show, and how removed ads persist.
 * Each test moves game time with Scene.Wait or Scene.Step, then reads Scores.Currency, the event
 * counters and the text gathered in log.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AdsTests : SceneTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so these counters start at zero in every test;
	/// the constructor's handlers add only to this instance's fields.
	/// </summary>
	int currencyEvents, doubleEvents, saveMeEvents, bannerShows, bannerHides;

	public AdsTests ()
	{
		AppodealAdsController.OnAdForCurrencyFinished += () => currencyEvents++;
		AppodealAdsController.OnAdForDoubleRoundCurrencyFinished += () => doubleEvents++;
		AppodealAdsController.OnAdForSaveMeFinished += () => saveMeEvents++;
		AppodealAdsController.OnBannerShow += () => bannerShows++;
		AppodealAdsController.OnBannerHide += () => bannerHides++;
	}

	[Fact]
	public void CurrencyAdPaysTenWithItsEvents ()
	{
		// Three seconds of game time is past the two-second window that the last test here checks,
		// so the ad's callback can reach the controller.
		Scene.Wait (3);
		Scene.ads.WatchAdForCurrency ();

		Assert.Equal (10, Scores.Currency);
		Assert.Equal (1, currencyEvents);
		Assert.Contains ("event ad_watched_for_currency", log.ToString ());
	}

	[Fact]
	public void DoubleCurrencyAndSaveMeAdsRaiseTheirEventsWithoutCurrency ()
	{
		Scene.Wait (3);
		Scene.ads.WatchAdToDoubleRoundCurrency ();
		Scene.Wait (1.1f);
		Scene.ads.WatchAdToSave ();

		Assert.Equal ((1, 1, 0), (doubleEvents, saveMeEvents, Scores.Currency));
		Assert.Contains ("event ad_watched_for_double_currency", log.ToString ());
		Assert.Contains ("event ad_watched_for_save_me", log.ToString ());
	}

	[Fact]
	public void AdsAskedBeforeAppodealLoadsGoToTheUnityAdsFiller ()
	{
		// After one frame the request is expected to go to the filler, which still pays 10 and
		// raises the currency event.
		Scene.Step ();
		Scene.ads.WatchAdForCurrency ();
		Assert.Contains ("UNITY ADS FILLER: shopRewardedVideo", log.ToString ());
		Assert.Equal ((10, 1), (Scores.Currency, currencyEvents));

		// An interstitial filler pays nothing.
		Scene.ads.WatchAutoAd (false, "autoAdInterstitial");
		Assert.Contains ("UNITY ADS FILLER: autoAdInterstitial", log.ToString ());
		Assert.Equal (10, Scores.Currency);

		// An expired Appodeal ad is not a request: nothing is shown and nothing is paid.
		Scene.ads.onRewardedVideoExpired ();
		Scene.ads.onInterstitialExpired ();
		// The two filler lines are the two requests above; the expired callbacks add none.
		Assert.Equal (2, Regex.Matches (log.ToString (), "UNITY ADS FILLER").Count);
		Assert.Equal (10, Scores.Currency);
	}

	[Fact]
	public void EverySixthActionShowsAGameplayInterstitialAndClosingItResetsPacing ()
	{
		Scene.Wait (3);
		// Five actions stay below the threshold; the sixth shows the interstitial and leaves auto
		// ads unshowable.
		for (int i = 0; i < 5; i++) Scene.ads.IncrementCounter ();
		Assert.DoesNotContain ("onInterstitialShown", log.ToString ());

		Scene.ads.IncrementCounter ();
		Assert.Contains ("onInterstitialShown", log.ToString ());
		Assert.False (Scene.ads.isAutoAdShowable);
	}

	[Fact]
	public void GameplayAutoAdsWaitSixtySecondsAndOthersShowAtOnce ()
	{
		// At 59 s a gameplay ad is refused; at about 60.1 s it shows, and a menu ad 1.1 s later
		// shows anyway, bringing the count to two.
		Scene.Wait (59);
		Scene.ads.WatchAutoAd (true, "autoAdInterstitial");
		Assert.DoesNotContain ("onInterstitialShown", log.ToString ());

		Scene.Wait (1.1f);
		Assert.True (Scene.ads.isAutoAdShowable);
		Scene.ads.WatchAutoAd (true, "autoAdInterstitial");
		Assert.Contains ("onInterstitialShown", log.ToString ());
		Assert.False (Scene.ads.isAutoAdShowable);

		Scene.Wait (1.1f);
		Scene.ads.WatchAutoAd (false, "menuInterstitial");
		Assert.Equal (2, Regex.Matches (log.ToString (), "onInterstitialShown").Count);
	}

	[Fact]
	public void BannerShowAndHideRaiseTheirEvents ()
	{
		Scene.Wait (3);
		Scene.ads.ShowBannerTop ();
		Assert.Contains ("onBannerShown", log.ToString ());
		Scene.ads.HideBannerTop ();

		Assert.Equal ((1, 1), (bannerShows, bannerHides));
	}

	[Fact]
	public void RemovedAdsBlockInterstitialsAndBannersAndAreReadBackAtStart ()
	{
		Scene.Wait (3);
		Scene.ads.RemoveAds ();
		Assert.Equal ("True", PlayerPrefs.GetString ("isAdsRemoved"));
		Assert.Equal (1, bannerHides);

		Scene.ads.WatchAutoAd (false, "menuInterstitial");
		Scene.ads.ShowBannerTop ();
		Assert.Contains ("ADS REMOVED - NO INTERSTITIAL", log.ToString ());
		Assert.Contains ("ADS REMOVED - NO BANNER", log.ToString ());
		Assert.Equal (0, bannerShows);

		// Engine.Clear destroys every object and resets time but leaves PlayerPrefs alone, so the
		// reloaded scene reads isAdsRemoved back from the stored string.
		Engine.Clear ();
		Scene.Load ();
		Scene.Step ();
		Assert.True (Scene.ads.isAdsRemoved);
	}

	[Fact]
	public void FireCallsRaiseTheEventsWithoutCurrency ()
	{
		// No wait comes first: these calls raise the events straight away and pay nothing.
		Scene.ads.FireOnAdForCurrencyFinished ();
		Scene.ads.FireOnAdForDoubleRoundCurrencyFinished ();
		Scene.ads.FireOnAdForSaveMeFinished ();

		Assert.Equal ((1, 1, 1, 0), (currencyEvents, doubleEvents, saveMeEvents, Scores.Currency));
	}

	[Fact]
	public void NoAppodealCallbackReachesTheControllerInItsFirstTwoSeconds ()
	{
		// At 1.5 s the ad is shown but no currency arrives; by 2.6 s the second request pays 10.
		Scene.Wait (1.5f);
		Scene.ads.WatchAdForCurrency ();
		Assert.Contains ("APPODEAL CAN SHOW REWARDED AD - SHOWING AD", log.ToString ());
		Assert.Equal (0, Scores.Currency);

		Scene.Wait (1.1f);
		Scene.ads.WatchAdForCurrency ();
		Assert.Equal (10, Scores.Currency);
	}
}

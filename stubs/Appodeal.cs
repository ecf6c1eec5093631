// Stand-in for the Appodeal Unity SDK (AppodealAds.Unity.Api and AppodealAds.Unity.Common). The ad
// service is not rebuilt here: an ad of each type given to initialize loads one second of game time
// later, and again one second after each show or cache; show uses the ad and calls the registered
// listener.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 1;
		public const int BANNER = 2;
		public const int REWARDED_VIDEO = 4;

		public enum LogLevel { None, Debug, Verbose }

		static readonly Dictionary<int, float> loadTimes = new Dictionary<int, float> ();
		static IRewardedVideoAdListener rewardedVideoListener;
		static IInterstitialAdListener interstitialListener;
		static IBannerAdListener bannerListener;

		// Every type given to initialize is cached here, so these settings change nothing.
		public static void setAutoCache (int adTypes, bool autoCache) { }
		public static void disableLocationPermissionCheck () { }
		public static void setTesting (bool test) { }
		public static void setLogLevel (LogLevel logLevel) { }

		/// <summary>Starts the SDK afresh: no listeners, and each given type loads a second later.</summary>
		public static void initialize (string appKey, int adTypes, bool hasConsent)
		{
			loadTimes.Clear ();
			rewardedVideoListener = null;
			interstitialListener = null;
			bannerListener = null;
			cache (adTypes);
		}

		/// <summary>Loads each given type again, a second later.</summary>
		public static void cache (int adTypes)
		{
			foreach (int adType in new[] { INTERSTITIAL, BANNER, REWARDED_VIDEO })
				if ((adTypes & adType) != 0) loadTimes[adType] = Time.time + 1;
		}

		public static bool isLoaded (int adType) { return loadTimes.TryGetValue (adType, out float loadTime) && Time.time >= loadTime; }

		public static bool canShow (int adType, string placement) { return isLoaded (adType); }

		public static bool show (int adType) { return show (adType, null); }

		public static bool show (int adType, string placement)
		{
			if (!isLoaded (adType)) return false;
			Debug.Log ("APPODEAL STAND-IN: showing ad type " + adType + " on placement " + placement);
			loadTimes[adType] = Time.time + 1;
			if (adType == REWARDED_VIDEO && rewardedVideoListener != null) {
				rewardedVideoListener.onRewardedVideoShown ();
				rewardedVideoListener.onRewardedVideoFinished (1, placement ?? "default");
				rewardedVideoListener.onRewardedVideoClosed (true);
			} else if (adType == INTERSTITIAL && interstitialListener != null) {
				interstitialListener.onInterstitialShown ();
				interstitialListener.onInterstitialClosed ();
			} else if (adType == BANNER && bannerListener != null) {
				bannerListener.onBannerShown ();
			}
			return true;
		}

		public static void hide (int adType) { Debug.Log ("APPODEAL STAND-IN: hiding ad type " + adType); }

		public static void setRewardedVideoCallbacks (IRewardedVideoAdListener listener) { rewardedVideoListener = listener; }
		public static void setInterstitialCallbacks (IInterstitialAdListener listener) { interstitialListener = listener; }
		public static void setBannerCallbacks (IBannerAdListener listener) { bannerListener = listener; }
	}
}

namespace AppodealAds.Unity.Common
{
	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded (bool precache);
		void onRewardedVideoFailedToLoad ();
		void onRewardedVideoShown ();
		void onRewardedVideoFinished (double amount, string name);
		void onRewardedVideoClosed (bool finished);
		void onRewardedVideoExpired ();
	}

	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded (bool isPrecache);
		void onInterstitialFailedToLoad ();
		void onInterstitialShown ();
		void onInterstitialClosed ();
		void onInterstitialClicked ();
		void onInterstitialExpired ();
	}

	public interface IBannerAdListener
	{
		void onBannerLoaded (bool isPrecache);
		void onBannerFailedToLoad ();
		void onBannerShown ();
		void onBannerClicked ();
		void onBannerExpired ();
	}
}

/*
 * Shows ads through the Appodeal SDK (rewarded video, interstitial and top banner) and falls back
 * to UnityAds.instance.ShowUnityAdFiller when Appodeal has no loaded ad or refuses the placement.
 * For rewarded video, a Watch method stores a rewardType before showing, and the finish callback
 * reads it to raise the matching static event, grant currency and report to AppsFlyerMMP. Gameplay
 * interstitials wait on isAutoAdShowable, which the AdTimer coroutine or IncrementCounter set and
 * which closing an interstitial or starting a rewarded ad clears. Removing ads is saved in
 * PlayerPrefs and blocks banners and interstitials but not rewarded video.
 */
using UnityEngine;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System.Diagnostics;

public class AppodealAdsController : MonoBehaviour, IRewardedVideoAdListener, IInterstitialAdListener, IBannerAdListener
{
	/// <summary>
	/// Set in Start, so it stays null until this component's Start has run.
	/// </summary>
	public static AppodealAdsController instance;

	public RewardType rewardType;

	public int adCounter = 0;

	public bool isAdsRemoved = false;

	public bool isAutoAdShowable = false;

	[SerializeField]
	private float timer;
	/// <summary>
	/// Seconds of unpaused-or-scaled frame time AdTimer must add up before a gameplay interstitial
	/// is allowed.
	/// </summary>
	public int secondsToElapseToShowAutoAd = 60;
	[SerializeField]
	private int currencyRewardAmount = 10;

    public delegate void RewardedAd();
    public static event RewardedAd OnAdForCurrencyFinished;
    public static event RewardedAd OnAdForDoubleRoundCurrencyFinished;
    public static event RewardedAd OnAdForSaveMeFinished;

    public delegate void OnBannerAdEvent();
    public static event OnBannerAdEvent OnBannerShow;
    public static event OnBannerAdEvent OnBannerHide;

    void Start ()
	{
        instance = this;

		// Stored as the string "True" by RemoveAds; any other stored value, or no key, leaves ads
		// on.
		isAdsRemoved = PlayerPrefs.GetString ("isAdsRemoved", "False") == "True";

		ResetAutoAdVariables ();

		string appKey = "YOUR_APPODEAL_APP_KEY";
		Appodeal.setAutoCache (Appodeal.REWARDED_VIDEO | Appodeal.INTERSTITIAL | Appodeal.BANNER, true);
		Appodeal.disableLocationPermissionCheck ();
		Appodeal.setTesting (false);
		Appodeal.setLogLevel (Appodeal.LogLevel.Debug);
		Appodeal.initialize (appKey, Appodeal.REWARDED_VIDEO | Appodeal.INTERSTITIAL | Appodeal.BANNER, true);
		// Callbacks are registered two seconds after initialize; Invoke finds Listen by its name
		// string, so renaming that method silently stops registration.
		Invoke ("Listen", 2.0F);


		StartCoroutine (AdTimer());
	}

	public void Listen ()
	{
		Appodeal.setRewardedVideoCallbacks(this);
		Appodeal.setInterstitialCallbacks(this);
		Appodeal.setBannerCallbacks(this);
	}

	/// <summary>
	/// Not gated by isAdsRemoved. Clears the auto-ad counter and flag, but not the timer, so the
	/// timer resumes from where it was.
	/// </summary>
	public void ShowRewardedAd (string placementName = null)
	{
		UnityEngine.Debug.Log ("PLACEMENT: " + placementName);

		adCounter = 0;
		isAutoAdShowable = false;

		if (Appodeal.isLoaded (Appodeal.REWARDED_VIDEO)) {
			UnityEngine.Debug.Log ("APPODEAL REWARDED VIDEO IS LOADED");

			if (Appodeal.canShow (Appodeal.REWARDED_VIDEO, placementName)) {
				UnityEngine.Debug.Log ("APPODEAL CAN SHOW REWARDED AD - SHOWING AD");
				Appodeal.show (Appodeal.REWARDED_VIDEO, placementName);
			} else {
				UnityEngine.Debug.Log ("APPODEAL CANNOT SHOW REWARDED AD");

				UnityAds.instance.ShowUnityAdFiller (placementName);
			}
		} else {
			UnityEngine.Debug.Log ("Appodeal Rewarded Video NOT loaded");

			UnityAds.instance.ShowUnityAdFiller (placementName);
		}
	}

	/// <summary>
	/// A non-gameplay call skips the isAutoAdShowable gate and shows whenever ads are not removed.
	/// </summary>
	public void ShowAutoAd(bool isGamePlayAutoAd, string placementName = null)
	{
		UnityEngine.Debug.Log ("PLACEMENT: " + placementName);

		if (isAdsRemoved == true) {
			UnityEngine.Debug.Log ("ADS REMOVED - NO INTERSTITIAL");
			return;
		}

		if (isGamePlayAutoAd == true) {
			UnityEngine.Debug.Log ("isGamePlayAutoAd: " + isGamePlayAutoAd);
			if (!isAutoAdShowable) {
				UnityEngine.Debug.Log ("isAutoAdShowable: " + isAutoAdShowable);
				return;
			}
		}

		if (Appodeal.isLoaded (Appodeal.INTERSTITIAL)) {
			UnityEngine.Debug.Log ("APPODEAL INTERSTITIAL IS LOADED");
			if (Appodeal.canShow (Appodeal.INTERSTITIAL, placementName)) {
				UnityEngine.Debug.Log ("APPODEAL CAN SHOW INTERSTITIAL - SHOWING AD");
				Appodeal.show (Appodeal.INTERSTITIAL, placementName);
			} else {
				UnityEngine.Debug.Log ("APPODEAL CANNOT SHOW INTERSTITIAL AD");

				UnityAds.instance.ShowUnityAdFiller (placementName);
			}
		} else {
			UnityEngine.Debug.Log ("Appodeal INTERSTITIAL Video NOT loaded");

			UnityAds.instance.ShowUnityAdFiller (placementName);
		}
	}

	public void ShowBannerTop ()
	{
		if (isAdsRemoved == true) {
			UnityEngine.Debug.Log ("ADS REMOVED - NO BANNER");
			return;
		}

		if (Appodeal.isLoaded (Appodeal.BANNER)) {
			UnityEngine.Debug.Log ("Appodeal Banner Loaded - Showing Banner");
			Appodeal.show (Appodeal.BANNER);

			// OnBannerShow fires only when a loaded banner was shown, while HideBannerTop raises
			// OnBannerHide even if no banner was showing.
			if (OnBannerShow != null) {
				OnBannerShow (); 
			}
		} else {
			UnityEngine.Debug.Log ("Appodeal Banner NOT loaded");
		}
	}

	public void HideBannerTop ()
	{
		Appodeal.hide (Appodeal.BANNER);

		if (OnBannerHide != null) {
			OnBannerHide (); 
		}
	}

	public void RemoveAds ()
	{
		isAdsRemoved = true;

		PlayerPrefs.SetString ("isAdsRemoved", "True");

		// Hides any banner already on screen, which also raises OnBannerHide.
		HideBannerTop ();
	}

	/// <summary>
	/// Tries a gameplay interstitial on each call; it is only allowed after six calls or once
	/// AdTimer has set the flag. For example, calls one to five raise adCounter to 5 and are
	/// blocked unless the timer already fired, and the sixth resets it to 0 and sets the flag.
	/// </summary>
	public void IncrementCounter ()
	{
		adCounter++;
		
		UnityEngine.Debug.Log ("INCREMENTING COUNTER: " + adCounter);

		if (adCounter >= 6) {
			adCounter = 0;
			isAutoAdShowable = true;
		}

		ShowAutoAd (true, "autoAdInterstitial");
	}

	public void WatchAdForCurrency ()
	{
		UnityEngine.Debug.Log ("APPODEAL WatchAdForCurrency");

		// onRewardedVideoFinished reads this field later, so it must be set before each show; it
		// is never cleared and keeps its last value.
		rewardType = RewardType.AdForCurrency;

		ShowRewardedAd ("shopRewardedVideo");
	}

	public void WatchAutoAd (bool isGamePlayAutoAd, string placementName = null)
	{
		UnityEngine.Debug.Log ("APPODEAL WatchAutoAd");

		ShowAutoAd (isGamePlayAutoAd, placementName);
	}

	public void WatchAdToDoubleRoundCurrency()
	{
		UnityEngine.Debug.Log ("APPODEAL WatchAdToDoubleRoundCurrency");

		rewardType = RewardType.AdForDoubleRoundCurrency;
		ShowRewardedAd ("doubleAlieniteRewardedVideo");
	}

	public void WatchAdToSave()
	{
		UnityEngine.Debug.Log ("APPODEAL WatchAdToSave");

		rewardType = RewardType.SaveMe;
		ShowRewardedAd ("saveMeRewardedVideo");
	}

	/// <summary>
	/// Raise the same events as a finished video but without the currency grant or AppsFlyerMMP
	/// report.
	/// </summary>
	public void FireOnAdForDoubleRoundCurrencyFinished ()
	{
		if (OnAdForDoubleRoundCurrencyFinished != null) { OnAdForDoubleRoundCurrencyFinished (); }
	}

	public void FireOnAdForCurrencyFinished ()
	{
		if (OnAdForCurrencyFinished != null) { OnAdForCurrencyFinished (); }
	}

    public void FireOnAdForSaveMeFinished()
    {
        if (OnAdForSaveMeFinished != null) { OnAdForSaveMeFinished(); }
    }

    public void ResetAutoAdVariables ()
	{
		UnityEngine.Debug.Log ("RESETTING AUTO AD VARIABLES");
		timer = 0;
		isAutoAdShowable = false;
		adCounter = 0;
	}

	private IEnumerator AdTimer ()
	{
		// Runs every frame for the component's life; while the flag is already set, time is not
		// counted. At 60 frames per second and the default 60, the flag turns on after about 3600
		// frames.
		while (true) {
			if (!isAutoAdShowable) {
				timer += Time.deltaTime;
				if (timer >= secondsToElapseToShowAutoAd) {
					timer = 0;
					isAutoAdShowable = true;
				}
			} 

			yield return null;
		}
	}
		
	#region Rewarded Video Callback Handlers

	public void onRewardedVideoLoaded(bool precache)
	{
		UnityEngine.Debug.Log("APPODEAL OnRewardedVideoLoaded");
	}
	public void onRewardedVideoFailedToLoad() 
	{
		UnityEngine.Debug.Log("APPODEAL OnRewardedVideoFailedToLoad");
	}
	public void onRewardedVideoShown() 
	{
		UnityEngine.Debug.Log("APPODEAL OnRewardedVideoShown - CACHEING");
	}
	public void onRewardedVideoFinished(double amount, string name) 
	{
		UnityEngine.Debug.Log("APPODEAL OnRewardedVideoFinished");

		// Only one branch runs; a rewardType outside these three values gives no event, currency
		// or report.
		if (rewardType == RewardType.AdForDoubleRoundCurrency) {
			if (OnAdForDoubleRoundCurrencyFinished != null) {
				OnAdForDoubleRoundCurrencyFinished (); 
			}

			AppsFlyerMMP.AdWatchedForDoubleCurrency ();
		} else if (rewardType == RewardType.AdForCurrency) {
			if (OnAdForCurrencyFinished != null) {
				OnAdForCurrencyFinished (); 
			}

			// Only the currency reward grants an amount here; the double and save-me rewards are
			// left to event listeners.
			ScoreCurrencyManager.Instance.IncrementCurrency (currencyRewardAmount, true);
			
			AppsFlyerMMP.AdWatchedForCurrency ();
		} else if (rewardType == RewardType.SaveMe) {
			if (OnAdForSaveMeFinished != null) {
				OnAdForSaveMeFinished (); 
			}

			AppsFlyerMMP.SaveMe ();
		}
	}
	public void onRewardedVideoClosed(bool finished) 
	{
		UnityEngine.Debug.Log("APPODEAL OnRewardedVideoClosed");
	}
	public void onRewardedVideoExpired() 
	{
		UnityEngine.Debug.Log ("APPODEAL OnRewardedVideoExpired");

		// Nobody asked for a video here, so none is shown: the expired one is only loaded again.
		Appodeal.cache (Appodeal.REWARDED_VIDEO);
	}
	#endregion

	#region Interstitial Callback Handlers

	public void onInterstitialLoaded(bool isPrecache) 
	{
		UnityEngine.Debug.Log("APPODEAL onInterstitialLoaded");
	}
	public void onInterstitialFailedToLoad() 
	{
		UnityEngine.Debug.Log("APPODEAL onInterstitialFailedToLoad");
	}
	public void onInterstitialShown() 
	{
		UnityEngine.Debug.Log("APPODEAL onInterstitialShown - CACHEING");
	}

	public void onInterstitialClosed() 
	{
		UnityEngine.Debug.Log("APPODEAL onInterstitialClosed");

		// Restarts the wait so the next gameplay interstitial needs another full timer period or
		// six more counter calls.
		ResetAutoAdVariables ();
	}

	public void onInterstitialClicked() 
	{
		UnityEngine.Debug.Log("APPODEAL onInterstitialClicked");
	}
	public void onInterstitialExpired() 
	{
		UnityEngine.Debug.Log("APPODEAL onInterstitialExpired");

		// Interstitials are re-cached on expiry like rewarded video, while an expired banner below
		// is only logged.
		Appodeal.cache (Appodeal.INTERSTITIAL);
	}
	#endregion

	#region Banner Callback Handlers

	public void onBannerLoaded(bool isPrecache)
	{
		UnityEngine.Debug.Log ("APPODEAL onBannerLoaded");
	}

	public void onBannerFailedToLoad () 
	{
		UnityEngine.Debug.Log ("APPODEAL onBannerFailedToLoad");
	}

	public void onBannerShown() 
	{
		UnityEngine.Debug.Log ("APPODEAL onBannerShown");
	}

	public void onBannerClicked()
	{
		UnityEngine.Debug.Log ("APPODEAL onBannerClicked");
	}

	public void onBannerExpired()
	{
		UnityEngine.Debug.Log ("APPODEAL onBannerExpired");
	}
	#endregion
}

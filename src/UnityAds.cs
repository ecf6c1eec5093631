using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads, the filler for Appodeal. A finished video on a rewarded placement pays the reward
/// through the Appodeal controller, as an Appodeal video would.
/// </summary>
public class UnityAds : MonoBehaviour
{
	public static UnityAds instance;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		string gameId = "YOUR_UNITY_ADS_GAME_ID";
		Advertisement.Initialize (gameId, false);
	}

	public void ShowUnityAdFiller (string placementName)
	{
		Debug.Log ("UNITY ADS FILLER: " + placementName);

		if (Advertisement.IsReady (placementName)) {
			Advertisement.Show (placementName, new ShowOptions { resultCallback = result => HandleShowResult (placementName, result) });
		} else {
			Debug.Log ("UNITY ADS NOT READY");
		}
	}

	private void HandleShowResult (string placementName, ShowResult result)
	{
		Debug.Log ("UNITY ADS RESULT: " + result);

		// Only rewarded placements pay. The interstitial fillers ("autoAdInterstitial" and "") do not.
		if (result == ShowResult.Finished && placementName != null && placementName.EndsWith ("rewardedVideo", StringComparison.OrdinalIgnoreCase)) {
			AppodealAdsController.instance.onRewardedVideoFinished (0, placementName);
		}
	}
}

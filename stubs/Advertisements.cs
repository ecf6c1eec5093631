// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements). The ad service is not rebuilt here:
// placements are ready once Unity Ads is initialised, and a video shown ends with Finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool isInitialized;

		public static void Initialize (string gameId, bool testMode)
		{
			isInitialized = true;
			Debug.Log ("UNITY ADS STAND-IN: initialized");
		}

		public static bool IsReady (string placementId) { return isInitialized; }

		public static void Show (string placementId, ShowOptions showOptions)
		{
			ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log ("UNITY ADS STAND-IN: video on placement " + placementId + ": " + result);
			showOptions?.resultCallback?.Invoke (result);
		}
	}
}

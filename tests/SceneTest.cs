using System;
using System.IO;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine stand-in and the game's singletons are static.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene, loaded as the start loads it, with empty PlayerPrefs, a
/// fresh PlayFab title, nobody signed in and a store that does not pay. The game's log is kept.
/// </summary>
public abstract class SceneTest
{
	protected readonly StringWriter log = new StringWriter ();

	protected SceneTest ()
	{
		Console.SetOut (log);
		Engine.Clear ();
		PlayerPrefs.DeleteAll ();
		PlayFabClientAPI.ResetTitle ();
		UnityPurchasing.testStorePays = false;
		Environment.SetEnvironmentVariable ("UNITY_SOCIAL_USER", null);
		Scene.Load ();
	}

	protected static ScoreCurrencyManager Scores { get { return ScoreCurrencyManager.Instance; } }
}

/*
 * Builds the scene in code and then drives it. Every object comes from Create, which keeps it
 * inactive until Load has added all components and set their fields through Set. Set writes fields
 * by name using reflection. The static fields hold the objects that the command loop and the tests
 * reach later. Step and Wait advance game time in fixed frames, and Load must run before any of
 * them.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, loaded as a scene file would load it: every object made inactive, its
/// components added and their serialized fields set, then all activated, so every Awake runs before
/// the first frame's Starts. The tests load the same scene.
/// </summary>
public static class Scene
{
	/// <summary>
	/// A thirtieth of a second, about 0.0333 s per Step; Wait derives its frame count from the same
	/// rate of 30.
	/// </summary>
	public const float FrameTime = 1f / 30f;

	public static AppodealAdsController ads;
	public static PlayfabApiCalls playFab;
	public static GameObject arrow, trigger, coin, coinTarget, powerUpBox;
	public static GameObject[] powerUps;
	public static ParticleSystem particles;
	public static Text[] currentRows, lastWeekRows;
	public static Text playerCurrentEntry, playerLastWeekEntry, countDown;

	static List<GameObject> loading;

	public static void Load ()
	{
		// The list starts afresh on each Load; Create adds every object it makes, and the last
		// loop activates exactly these.
		loading = new List<GameObject> ();

		ads = Create ("AdsController").AddComponent<AppodealAdsController> ();
		Set (ads, "timer", 0f);
		Set (ads, "currencyRewardAmount", 10);
		Create ("UnityAds").AddComponent<UnityAds> ();
		Create ("ScoreCurrencyManager").AddComponent<ScoreCurrencyManager> ();
		Create ("GoogleManager").AddComponent<GoogleManager> ();
		Create ("Purchaser").AddComponent<Purchaser> ();

		var leaderboardUI = Create ("LeaderboardUI").AddComponent<PlayfabLeaderBoardUIController> ();
		// Twenty-five rows per board, which Texts names "CurrentRow 1" to "CurrentRow 25".
		currentRows = Texts (leaderboardUI, "CurrentRow", 25);
		lastWeekRows = Texts (leaderboardUI, "LastWeekRow", 25);
		// With a count of one, Texts adds no number, so this object is named just
		// "PlayerCurrentEntry".
		playerCurrentEntry = Texts (leaderboardUI, "PlayerCurrentEntry", 1)[0];
		playerLastWeekEntry = Texts (leaderboardUI, "PlayerLastWeekEntry", 1)[0];
		countDown = Texts (leaderboardUI, "CountDown", 1)[0];
		Set (leaderboardUI, "currentLeaderboardRows", currentRows);
		Set (leaderboardUI, "lastWeekLeaderboardRows", lastWeekRows);
		Set (leaderboardUI, "playerCurrentEntryText", playerCurrentEntry);
		Set (leaderboardUI, "playerLastWeekEntryText", playerLastWeekEntry);
		Set (leaderboardUI, "countDownTimerText", countDown);
		playFab = Create ("PlayFab").AddComponent<PlayfabApiCalls> ();
		Set (playFab, "playFabLeaderboardUIController", leaderboardUI);

		arrow = Create ("Arrow", new Vector3 (0, -3, 0));
		arrow.AddComponent<ArrowController> ();

		particles = Create ("PickupParticles").AddComponent<ParticleSystem> ();
		trigger = Create ("TriggerItemPull");
		trigger.AddComponent<AudioSource> ();
		Set (trigger.AddComponent<TriggerItemPull> (), "particleObject", particles);

		// Made before the coin, whose MoveToUITarget takes this object's transform as its target.
		coinTarget = Create ("CurrencyUITarget", new Vector3 (4, 8, 0));
		coin = Create ("Coin", new Vector3 (1, 2, 0));
		coin.AddComponent<Collider2D> ();
		var moveToUITarget = coin.AddComponent<MoveToUITarget> ();
		Set (moveToUITarget, "target", coinTarget.transform);
		Set (moveToUITarget, "speed", 10f);

		powerUpBox = Create ("PowerUpBox", new Vector3 (-1, 4, 0));
		powerUpBox.AddComponent<Collider2D> ();
		// Made with new GameObject rather than Create, so they are not in the list and stay
		// inactive when Load ends; SpawnRandomPowerUp activates one when it runs.
		powerUps = new[] { new GameObject ("ShieldPowerUp"), new GameObject ("MagnetPowerUp"), new GameObject ("SlowMotionPowerUp") };
		foreach (var powerUp in powerUps) powerUp.SetActive (false);
		Set (powerUpBox.AddComponent<SpawnRandomPowerUp> (), "powerUps", powerUps);

		foreach (var gameObject in loading) gameObject.SetActive (true);
	}

	public static void Step ()
	{
		Engine.Step (FrameTime);
	}

	public static void Wait (float seconds)
	{
		// Runs the ceiling of seconds × 30 frames: 0.5 s gives 15 frames, 1.01 s gives 31, and
		// zero or less gives none.
		for (int frame = 0; frame < seconds * 30; frame++) Step ();
	}

	// The physics engine reports an active collider entering the pickup trigger.
	public static void Collide (GameObject other)
	{
		// SendMessage calls OnTriggerEnter2D on the trigger's components, as a collision would,
		// with the Collider2D that Load put on the coin and on the power-up box.
		if (other.activeSelf) trigger.SendMessage ("OnTriggerEnter2D", other.GetComponent<Collider2D> ());
		else System.Console.WriteLine (other.name + " is not active");
	}

	static GameObject Create (string name, Vector3 position = default)
	{
		var gameObject = new GameObject (name);
		// Inactive from creation, so no component's Awake runs before Load has set its fields.
		gameObject.SetActive (false);
		gameObject.transform.position = position;
		loading.Add (gameObject);
		return gameObject;
	}

	static Text[] Texts (Component parent, string name, int count)
	{
		var texts = new Text[count];
		for (int i = 0; i < count; i++) {
			var gameObject = Create (name + (count > 1 ? " " + (i + 1) : ""));
			gameObject.transform.parent = parent.transform;
			texts[i] = gameObject.AddComponent<Text> ();
		}
		return texts;
	}

	// Sets a serialized field, private or public, as the scene file does.
	static void Set (object target, string field, object value)
	{
		// A misspelled field name makes GetField return null, and SetValue then throws; a value of
		// the wrong type makes SetValue throw an ArgumentException.
		target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (target, value);
	}
}

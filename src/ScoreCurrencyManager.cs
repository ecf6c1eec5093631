using UnityEngine;

/// <summary>
/// Singleton for the player's scores and currency. The currency total and the best score are kept in
/// PlayerPrefs; the current score lives for the run.
/// </summary>
public class ScoreCurrencyManager : MonoBehaviour
{
	public static ScoreCurrencyManager Instance;

	public int CurrentScore;

	public int BestScore
	{
		get { return PlayerPrefs.GetInt ("BestScore", 0); }
		set { PlayerPrefs.SetInt ("BestScore", value); }
	}

	public int Currency
	{
		get { return PlayerPrefs.GetInt ("Currency", 0); }
	}

	void Awake ()
	{
		Instance = this;
	}

	public void IncrementCurrency (int amount, bool isAdReward = false)
	{
		PlayerPrefs.SetInt ("Currency", Currency + amount);

		Debug.Log ("CURRENCY +" + amount + (isAdReward ? " FROM AD" : "") + ": " + Currency);
	}
}

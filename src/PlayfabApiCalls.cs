/*
 * Wraps the PlayFab client calls for a Unity game: login by Google, device or custom ID,
 * display-name setup, a versioned leaderboard statistic, a win flag in user data, the catalog, and
 * Google Play receipt validation. Every call is asynchronous. The coroutines chain them by
 * clearing isPlayFabNextCallFinished, sending one request and waiting until its success callback
 * sets the flag again. Results pass between steps through the static PlayfabDataStore and a few
 * private fields, so each step relies on those before it. Most failure callbacks call
 * StopAllCoroutines, which halts the running sequence and leaves its completion flag unset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SocialPlatforms;
using DateTime = System.DateTime;
using Random = UnityEngine.Random;
using UnityEngine.Purchasing;

/// <summary>
/// Lives on one persistent GameObject. Every request method reports back by writing
/// PlayfabDataStore or a private field, then setting isPlayFabNextCallFinished. The coroutines
/// below read those results only after that flag flips.
/// </summary>
public class PlayfabApiCalls : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake. A later copy in a scene destroys its own GameObject and leaves this
	/// reference pointing at the first one.
	/// </summary>
	public static PlayfabApiCalls instance;

	/// <summary>
	/// Set true only as the last step of either login coroutine, after the catalog step succeeds. A
	/// stopped sequence leaves it false.
	/// </summary>
	public bool isFinishedInitializingPlayFab = false;

	/// <summary>
	/// Raised by InitiateLeaderboardRefreshProcess. The leaderboard, around-player and win-data
	/// requests clear it in their error callbacks before stopping coroutines.
	/// </summary>
	public bool isRefreshingLeaderboards = false;

	/// <summary>
	/// Receives the fetched lists, the player's own entries and the reset time, in the order
	/// RefreshLeaderboards calls it.
	/// </summary>
	[SerializeField] PlayfabLeaderBoardUIController playFabLeaderboardUIController;

    //Centralize to any flow
    bool isPlayFabNextCallFinished = false;


    //LEADERBOARD
    private List<PlayerLeaderboardEntry> currentLeaderboardEntries;

    /// <summary>
    /// Replaced by PlayFabGetLeaderboardData(false) with up to 25 entries of the previous version,
    /// then handed to the UI.
    /// </summary>
    private List<PlayerLeaderboardEntry> lastWeekleaderboardEntries;


    /// <summary>
    /// The player's entry in the active version, taken from a one-result around-player request. It
    /// stays null, or keeps the last refresh's entry, when the response is empty.
    /// </summary>
    private PlayerLeaderboardEntry currentLeaderboardEntryAroundPlayer;

    /// <summary>
    /// Same as the current-version entry, but for the previous version code.
    /// </summary>
    private PlayerLeaderboardEntry lastWeekLeaderboardEntryAroundPlayer;

    /// <summary>
    /// One name used by every score write, version query and leaderboard read, so all of them
    /// address the same statistic.
    /// </summary>
    private string playFabStatisticName = "leaderboard_score";



    /// <summary>
    /// The first instance becomes the singleton and survives scene loads, and any other destroys
    /// its own GameObject. Both public flags start false either way.
    /// </summary>
    public void Awake()
	{
		if (instance == null)
		{
			//If I am the first instance, make me the Singleton
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			//If a Singleton already exists and you find
			//another reference in scene, destroy it!
			if (this != instance)
				Destroy(this.gameObject);
		}

        isRefreshingLeaderboards = false;
        isFinishedInitializingPlayFab = false;
    }

    public void Start()
    {
    }

    /////////////////////////////////////////////////// GENERAL PURPOSE ///////////////////////////////////////////////////
    public void PlayFabUpdatePlayerStatisticCloudScript(int score)
    {
        Debug.Log(score);
        Debug.Log(PlayerPrefs.GetInt("itDoesNotMakeSense"));
        // The cloud function gets the score and the int stored under the PlayerPrefs key
        // itDoesNotMakeSense as its arguments. PlayerPrefs.GetInt gives 0 if that key was never
        // set.
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "UpdateStatistic", // Arbitrary function name (must exist in your uploaded cloud.js file)
            FunctionParameter = new { score = score, id = PlayerPrefs.GetInt("itDoesNotMakeSense") },
        };
        // Both callbacks set the flag, so a login sequence waiting on this call always moves on.
        // Only the function's log lines are read from the result.
        PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            Debug.Log(">PLAYFAB: Cloud Script ExecuteCloudScript SUCCESS");

            // Cloud Script returns arbitrary results, so you have to evaluate them one step and one parameter at a time
            foreach (var log in result.Logs)
            {
                Debug.Log(log.Data);
                Debug.Log(log.Level);
                Debug.Log(log.Message);
            }

            isPlayFabNextCallFinished = true;
        },
        error =>
        {
            Debug.Log(">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
            Debug.Log(error.ErrorMessage);
            Debug.Log(error.ErrorDetails);
            // The sequence goes on without this score.
            isPlayFabNextCallFinished = true;
        });
    }

    /// <summary>
    /// Picks the login path by the FirstTimeLaunch preference, which reads as "True" when absent.
    /// It is written "False" before the coroutine starts, so the next launch takes the
    /// returning-user path even if this first sequence fails partway.
    /// </summary>
    public void PlayFabLogIn()
    {
        if (PlayerPrefs.GetString("FirstTimeLaunch", "True") == "True")
        {
            Debug.Log(">PLAYFAB: First Time Launch");

            PlayerPrefs.SetString("FirstTimeLaunch", "False");

            StartCoroutine(PlayFabLogInProcessFirstTime());
        }
        else
        {
            Debug.Log(">PLAYFAB: /////////////// Logging In ///////////////");
            StartCoroutine(PlayFabLogInProcess());
        }
    }

    public void PlayFabGetCatalogItems()
    {
        // An empty request returns the title's catalog.
        var request = new GetCatalogItemsRequest();
        PlayFabClientAPI.GetCatalogItems(request, result =>
        { 
            // The catalog is stored before Purchaser.instance.Initialize runs, and the flag is set
            // only after that call returns. A failure stops the sequence, so
            // isFinishedInitializingPlayFab stays false.
            PlayfabDataStore.catalogItems = result.Catalog;
            foreach (var item in result.Catalog)
            {
                Debug.Log(">PLAYFAB: RETRIEVED ITEM: " + item.DisplayName);
            }
            Purchaser.instance.Initialize();

            isPlayFabNextCallFinished = true;
        }, error => {
            Debug.LogError(error.GenerateErrorReport());
            StopAllCoroutines();
        });
    }

    /// <summary>
    /// Sends the Unity IAP product's currency and price, together with the Google receipt JSON and
    /// signature, for server validation. Purchaser hears of the product id only on success. A
    /// failed validation is only logged.
    /// </summary>
    public void PlayFabValidateGooglePlayPurchase(PurchaseEventArgs args, Purchaser.GooglePurchase googleReceipt)
    {
        var request = new ValidateGooglePlayPurchaseRequest()
        {
            CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode,
            PurchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100),
            ReceiptJson = googleReceipt.PayloadData.json,
            Signature = googleReceipt.PayloadData.signature
        };

        PlayFabClientAPI.ValidateGooglePlayPurchase(request,
            result =>
            {
                Debug.Log(">PLAYFAB: VALIDATED PURCHASE FOR: " + args.purchasedProduct.definition.id);
                Purchaser.instance.PurchaseSuccessful(args.purchasedProduct.definition.id);
            },
            error =>
            {
                Debug.Log("Validation failed: " + error.GenerateErrorReport());
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
            });
    }

    public void PlayFabUpdatePlayerStatistic(List<StatisticUpdate> statisticUpdate)
    {
        // All updates go out in one request. Both login sequences use this to write the value 1
        // for the board statistic.
        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = statisticUpdate
        };

        PlayFabClientAPI.UpdatePlayerStatistics(request,
            result =>
            {
                Debug.Log(">PLAYFAB: Statistic Updated");

                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                // The sequence goes on without this score.
                isPlayFabNextCallFinished = true;
            });
    }


    /////////////////////////////////////////////////// LEADERBOARD ///////////////////////////////////////////////////
    public void InitiateLeaderboardRefreshProcess()
    {
        // This flag stays true until the whole refresh coroutine has finished, including the final
        // win-data read, or one of its requests has failed.
        isRefreshingLeaderboards = true;
        StartCoroutine(RefreshLeaderboards());
    }

    //Initial login
    void PlayFabCustomIDLogIn()
    {
        // Logs in with a fixed custom ID, creating the account if it is absent. It stores the
        // returned PlayFab id the way the other logins do.
        var request = new LoginWithCustomIDRequest { CustomId = "test11", CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request,
            result =>
            {
                Debug.Log(">PLAYFAB: Logged in with Custom ID");
                PlayfabDataStore.playFabID = result.PlayFabId;
                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabAndroidDeviceLogIn()
    {
        // Uses Unity's device identifier as the Android device id and the configured title id, and
        // creates the account on first use. PlayFabGetAccountInfo later reads the stored PlayFab
        // id.
        var request = new LoginWithAndroidDeviceIDRequest() { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true, TitleId = PlayFabSettings.TitleId };
        PlayFabClientAPI.LoginWithAndroidDeviceID(request,
            result =>
            {
                Debug.Log(">PLAYFAB: Logged in with Android Device ID");
                PlayfabDataStore.playFabID = result.PlayFabId;
                isPlayFabNextCallFinished = true;

            },
            error =>
            {
                Debug.Log("Android Device Login Fail");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabGoogleSignIn(string serverAuthCode)
    {
        // Trades the Google server auth code saved in PlayfabDataStore for a PlayFab login,
        // creating the account if needed.
        var request = new LoginWithGoogleAccountRequest()
        {
            TitleId = PlayFabSettings.TitleId,
            ServerAuthCode = serverAuthCode,
            CreateAccount = true
        };
        PlayFabClientAPI.LoginWithGoogleAccount(request,
            result =>
            {
                PlayfabDataStore.playFabID = result.PlayFabId;
                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                // Instead of stopping, a failed Google login falls back to device login. That
                // call's success sets the flag, so the waiting sequence goes on with the device
                // account, and its failure stops the sequence.
                PlayFabAndroidDeviceLogIn();
            });
    }

    /// <summary>
    /// Reads the statistic's version list and treats the last entry as the active version. The int
    /// returned is always 0; callers read the codes from PlayfabDataStore once the flag is set.
    /// </summary>
    int PlayFabGetLeaderBoardVersionCodes()
    {
        var request = new GetPlayerStatisticVersionsRequest
        {
            StatisticName = playFabStatisticName
        };
        PlayFabClientAPI.GetPlayerStatisticVersions(request,
            result =>
            {
                // Example: versions 0, 1, 2 and 3 give an active code of 3, and the next line
                // derives a last-week code of 2.
                PlayfabDataStore.currentlyActiveLeaderboardVersionCode = (int)result.StatisticVersions[result.StatisticVersions.Count - 1].Version;
                // With an active code of 0 there is no earlier version, so the last-week code
                // keeps whatever value it already held.
                if (PlayfabDataStore.currentlyActiveLeaderboardVersionCode != 0)
                {
                    PlayfabDataStore.lastWeekLeaderboardVersionCode = PlayfabDataStore.currentlyActiveLeaderboardVersionCode - 1;
                }
                Debug.Log(">PLAYFAB: Current Active Leaderboard Version Number: " + PlayfabDataStore.currentlyActiveLeaderboardVersionCode);
                Debug.Log(">PLAYFAB: Last Week Leaderboard Version Number: " + PlayfabDataStore.lastWeekLeaderboardVersionCode);
                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
        return 0;
    }

    void PlayFabUpdateUserTitleDisplayName()
    {
        // A player whose GoogleManager reports a login gets the social user name. Anyone else gets
        // "Star" plus a number from 100000 to 899999, because the int Range excludes its upper
        // bound, as in "Star482031".
        var name = (GoogleManager.instance.isLoggedIn == false) ? "Star" + Random.Range(100000, 900000).ToString() : Social.localUser.userName;
        var request = new UpdateUserTitleDisplayNameRequest() { DisplayName = name };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request,
            result =>
            {
                if (GoogleManager.instance.isLoggedIn)
                {
                    Debug.Log(">PLAYFAB: Updated User Name with Social");
                }
                else
                {
                    Debug.Log(">PLAYFAB: Updated User Name with Random");
                }

                // Stores the name the server returns, so a later null check on displayName sees
                // the account as named.
                PlayfabDataStore.displayName = result.DisplayName;
                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabGetAccountInfo()
    {
        // Asks by the PlayFab id stored at login, so a login step must have succeeded first.
        var request = new GetAccountInfoRequest { PlayFabId = PlayfabDataStore.playFabID };
        PlayFabClientAPI.GetAccountInfo(request,
            result =>
            {
                // A null title display name is what both login sequences treat as an account that
                // was never set up.
                PlayfabDataStore.displayName = result.AccountInfo.TitleInfo.DisplayName;
                Debug.Log(">PLAYFAB: Get Account Info");

                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabGetLeaderboardAroundPlayerData(bool isGettingCurrentLeaderBoard)
    {
        // One around-player entry is requested for either the active or the previous version code,
        // chosen by the argument.
        var request = new GetLeaderboardAroundPlayerRequest()
        {
            StatisticName = playFabStatisticName,
            Version = (isGettingCurrentLeaderBoard) ? PlayfabDataStore.currentlyActiveLeaderboardVersionCode : PlayfabDataStore.lastWeekLeaderboardVersionCode,
            MaxResultsCount = 1
        };
        PlayFabClientAPI.GetLeaderboardAroundPlayer(request,
            result =>
            {
                if (isGettingCurrentLeaderBoard)
                {
                    // An empty response leaves the stored entry and the placement and score in
                    // PlayfabDataStore as they were.
                    if (result.Leaderboard.Count == 0)
                    {
                        Debug.Log(">PLAYFAB: EMPTY CURRENT LEADER BOARD");
                    }
                    else
                    {
                        currentLeaderboardEntryAroundPlayer = result.Leaderboard[0];
                        PlayfabDataStore.currentLeaderboardPlacement = currentLeaderboardEntryAroundPlayer.Position;
                        PlayfabDataStore.currentLeaderboardScore = currentLeaderboardEntryAroundPlayer.StatValue;

                        Debug.Log(">PLAYFAB AROUND PLAYER: " + currentLeaderboardEntryAroundPlayer.DisplayName);
                        Debug.Log(">PLAYFAB AROUND PLAYER: " + currentLeaderboardEntryAroundPlayer.StatValue);
                    }
                }
                else
                {
                    if (result.Leaderboard.Count == 0)
                    {
                        Debug.Log(">PLAYFAB: EMPTY LAST WEEK LEADER BOARD");
                    }
                    else
                    {
                        lastWeekLeaderboardEntryAroundPlayer = result.Leaderboard[0];
                        PlayfabDataStore.lastWeekLeaderboardPlacement = lastWeekLeaderboardEntryAroundPlayer.Position;
                        PlayfabDataStore.lastWeekLeaderboardScore = lastWeekLeaderboardEntryAroundPlayer.StatValue;
                        
                        Debug.Log(">PLAYFAB AROUND PLAYER: " + lastWeekLeaderboardEntryAroundPlayer.DisplayName);
                        Debug.Log(">PLAYFAB AROUND PLAYER: " + lastWeekLeaderboardEntryAroundPlayer.StatValue);

                    }
                }


                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                // The refresh flag is cleared before coroutines stop, so anything polling
                // isRefreshingLeaderboards sees the refresh end.
                isRefreshingLeaderboards = false;
                StopAllCoroutines();
            });
    }

    void PlayFabGetLeaderboardData(bool isGettingCurrentLeaderBoard)
    {
        // Reads the first 25 positions, starting at 0, of the active or previous version,
        // depending on the argument.
        var request = new GetLeaderboardRequest
        {
            MaxResultsCount = 25,
            StartPosition = 0,
            StatisticName = playFabStatisticName,
            Version = (isGettingCurrentLeaderBoard) ? PlayfabDataStore.currentlyActiveLeaderboardVersionCode : PlayfabDataStore.lastWeekLeaderboardVersionCode
        };
        PlayFabClientAPI.GetLeaderboard(request,
            result =>
            {
                Debug.Log(">PLAYFAB: " + ((isGettingCurrentLeaderBoard) ? "Current" : "Last week") + " Leaderboard Data");

                if(isGettingCurrentLeaderBoard)
                {
                    // The reset time is taken only from the active version's response.
                    // SetCountDownTimer reads it from PlayfabDataStore at the end of the refresh.
                    PlayfabDataStore.nextBoardResetDateTime = result.NextReset.Value;
                    Debug.Log(PlayfabDataStore.nextBoardResetDateTime);

                    // The list is replaced even when empty, so the UI gets an empty list rather
                    // than an earlier result.
                    currentLeaderboardEntries = result.Leaderboard;

                    if (currentLeaderboardEntries.Count == 0)
                    {
                        Debug.Log(">PLAYFAB: EMPTY CURRENT LEADER BOARD");
                    }
                } 
                else
                {
                    // The previous version's list is replaced the same way, so an empty week
                    // reaches the UI as an empty list.
                    lastWeekleaderboardEntries = result.Leaderboard;

                    if(lastWeekleaderboardEntries.Count == 0)
                    {
                        Debug.Log(">PLAYFAB: EMPTY LAST WEEK LEADER BOARD");
                    }
                }

                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(isGettingCurrentLeaderBoard);
                Debug.Log(error.ErrorDetails);
                isRefreshingLeaderboards = false;
                StopAllCoroutines();
            });
    }

    void PlayFabUpdatePlayerClaimedRewardData(bool value)
    {
        // Any true argument is stored as "true" and false as "false", as text under
        // leaderboard_win. The returning-user sequence compares that exact string when it picks
        // its score step.
        var data = new Dictionary<string, string>() { { "leaderboard_win", value == false ? "false" : "true" } };

        var request = new UpdateUserDataRequest()
        {
            Data = data
        };

        PlayFabClientAPI.UpdateUserData(request,
            result =>
            {
                Debug.Log(">PLAYFAB: 'leaderboard_win' SET TO 'false'");
                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabGetLeaderboardWinData()
    {
        // Only this key is requested. When nothing comes back the stored value becomes null, which
        // the returning-user sequence answers by writing "false".
        var keys = new List<string> { "leaderboard_win" };

        var request = new GetUserDataRequest
        {
            Keys = keys
        };

        PlayFabClientAPI.GetUserData(request,
            result =>
            {
                if(result.Data.Count == 0)
                {
                    PlayfabDataStore.leaderboardWinValue = null;
                }
                else
                {
                    PlayfabDataStore.leaderboardWinValue = result.Data["leaderboard_win"].Value;
                }

                Debug.Log(">PLAYFAB: Get Leaderboard Win Data");

                isPlayFabNextCallFinished = true;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                isRefreshingLeaderboards = false;
                StopAllCoroutines();
            });
    }


    /// <summary>
    /// Raised when a test-account chain starts and cleared only when its statistic write succeeds.
    /// CreateTestAccounts polls it before starting the next account.
    /// </summary>
    bool isMakingTestAccount;

    /// <summary>
    /// This chain creates one test account per index and runs its steps in sequence. It logs in as
    /// "test2" followed by the index, sets a name, sets the win flag to false, and writes a random
    /// score. isMakingTestAccount stays true until the statistic write succeeds; a failed step
    /// stops the chain.
    /// </summary>
    void PlayFabCustomIDLogInTESTACCOUNTLOOPS(int i)
    {
        // Set before the request goes out, so the coroutine's next poll already sees this chain as
        // busy.
        isMakingTestAccount = true;
        // The index is appended to "test2" as text: index 1 gives "test21", and index 25 gives
        // "test225".
        var request = new LoginWithCustomIDRequest { CustomId = "test2" + i, CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request,
            result =>
            {
                Debug.Log("CREATE ACCOUNT " + i);

                // Each step of the chain starts from the previous step's success callback: name,
                // then win flag, then score.
                PlayFabUpdateUserTitleDisplayNameTESTACCOUNTLOOP(i);
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabUpdateUserTitleDisplayNameTESTACCOUNTLOOP(int i)
    {
        // Every test account gets the same social user name, whatever the index.
        var request = new UpdateUserTitleDisplayNameRequest() { DisplayName = Social.localUser.userName };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request,
            result =>
            {
                Debug.Log("UPDATE NAME TEST " + i);
                Debug.Log(result.DisplayName);
                PlayFabUpdatePlayerClaimedRewardDataTESTACCOUNTLOOP(false, i);
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    void PlayFabUpdatePlayerClaimedRewardDataTESTACCOUNTLOOP(bool value, int i)
    {
        var data = new Dictionary<string, string>() { { "leaderboard_win", value == false ? "false" : "true" } };

        var request = new UpdateUserDataRequest()
        {
            Data = data
        };

        PlayFabClientAPI.UpdateUserData(request,
            result =>
            {
                Debug.Log("SET PLAYER DATA: " + i);


                // Each account gets a random score from 200 to 999, written into the first element
                // of the shared list before it is sent.
                teststatisticUpdateList[0].Value = UnityEngine.Random.Range(200, 1000);
                Debug.Log(teststatisticUpdateList[0].Value);
                PlayFabUpdatePlayerStatisticTESTACCOUNT(teststatisticUpdateList);
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }
    

    /// <summary>
    /// Shared by all test accounts. Each chain overwrites the Value of its first element, so the
    /// list must hold at least one update before a chain reaches its score step.
    /// </summary>
    List<StatisticUpdate> teststatisticUpdateList;

    void PlayFabUpdatePlayerStatisticTESTACCOUNT(List<StatisticUpdate> statisticUpdate)
    {
        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = statisticUpdate
        };

        PlayFabClientAPI.UpdatePlayerStatistics(request,
            result =>
            {
                Debug.Log("STATISIC UPDATES FOR TEST ACCOUNT");

                // Clearing the flag here is what lets CreateTestAccounts start the next index.
                isMakingTestAccount = false;
            },
            error =>
            {
                Debug.Log("User Data Can’t Updated");
                Debug.Log(error.ErrorMessage);
                Debug.Log(error.ErrorDetails);
                StopAllCoroutines();
            });
    }

    /// <summary>
    /// Runs 25 chains in turn with indexes 1 to 25, one account at a time.
    /// </summary>
    IEnumerator CreateTestAccounts()
    {
        Debug.Log("STARTING PROCESS");

        for (int i = 0; i < 25; i++)
        {
            // Polls once a second until the previous chain clears isMakingTestAccount. A failed
            // chain calls StopAllCoroutines, which ends this loop as well.
            while(isMakingTestAccount == true)
            {
                Debug.Log("WAITING " + isMakingTestAccount);
                yield return new WaitForSeconds(1f);
            }

            PlayFabCustomIDLogInTESTACCOUNTLOOPS(i + 1);

            // This one-second pause after each start comes on top of any polling wait.
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// This runs each step in turn. It clears isPlayFabNextCallFinished, starts one request, and
    /// waits until that request's success callback sets the flag. Each step needs the data the
    /// previous step stored in PlayfabDataStore, so the order matters. A failed request stops the
    /// sequence, except a failed score submission, which it passes over.
    /// isFinishedInitializingPlayFab is set only after every other step has succeeded.
    /// </summary>
    IEnumerator PlayFabLogInProcess()
    {
        Debug.Log("~!~!~!~!~!~! RETURNING USER ~!~!~!~!~!~!");

        // Google login is tried only when GoogleManager reports a signed-in user. A failed Google
        // login still ends up in device login inside PlayFabGoogleSignIn.
        if (GoogleManager.instance.isLoggedIn)
        {
            isPlayFabNextCallFinished = false;
            PlayFabGoogleSignIn(PlayfabDataStore.playStoreServerAuthCode);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }
        else
        {
            isPlayFabNextCallFinished = false;
            PlayFabAndroidDeviceLogIn();
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }

        isPlayFabNextCallFinished = false;
        PlayFabGetAccountInfo();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        // A null name after the account read marks an account that was never named, such as a
        // device account the login step has just created.
        if (PlayfabDataStore.displayName == null)
        {
            isPlayFabNextCallFinished = false;
            PlayFabUpdateUserTitleDisplayName();
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }

        isPlayFabNextCallFinished = false;
        // The version codes must arrive before the check below compares them with the stored
        // LeaderboardVersion.
        PlayFabGetLeaderBoardVersionCodes();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);




        // A stored version that differs from the server's active version means the weekly board
        // has reset since the last run. The local best and current scores then go back to 1 before
        // the submission below, so an old week's score is not submitted again. On a first run the
        // stored default is 0.
        int playerPrefsVersion = PlayerPrefs.GetInt("LeaderboardVersion", 0);
        if (playerPrefsVersion != PlayfabDataStore.currentlyActiveLeaderboardVersionCode)
        {
            Debug.Log(">PLAYFAB: NOT CURRENT VERSION - RESETTING SCORES");
            PlayerPrefs.SetInt("LeaderboardVersion", PlayfabDataStore.currentlyActiveLeaderboardVersionCode);

            ScoreCurrencyManager.Instance.BestScore = 1;
            ScoreCurrencyManager.Instance.CurrentScore = 1;
        }
        else
        {
            Debug.Log(">PLAYFAB: USER IS ON CURRENT VERSION");
        }


        isPlayFabNextCallFinished = false;
        PlayFabGetLeaderboardWinData();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);




        // The win flag picks the score step. "true" sends the value 1 as a direct statistic
        // update, "false" sends the local best score through the cloud script, and null writes
        // "false" and sends no score this run. Any other string skips all three.
        if (PlayfabDataStore.leaderboardWinValue == "true")
        {
            Debug.Log(">PLAYFAB: PLAYER WON - SUBMITTING SCORE OF 0 TO PLAYFAB");

            StatisticUpdate statisticUpdate = new StatisticUpdate();
            statisticUpdate.StatisticName = playFabStatisticName;
            statisticUpdate.Value = 1;
            List<StatisticUpdate> statisticUpdateList = new List<StatisticUpdate>();
            statisticUpdateList.Add(statisticUpdate);

            isPlayFabNextCallFinished = false;
            PlayFabUpdatePlayerStatistic(statisticUpdateList);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }
        else if (PlayfabDataStore.leaderboardWinValue == "false")
        {
            Debug.Log(">PLAYFAB: SUBMITTING SCORE TO PLAYFAB");
            isPlayFabNextCallFinished = false;
            // If the version check above found a new version, BestScore has already been reset to
            // 1.
            PlayFabUpdatePlayerStatisticCloudScript(ScoreCurrencyManager.Instance.BestScore);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }
        else if (PlayfabDataStore.leaderboardWinValue == null)
        {
            Debug.Log(">PLAYFAB: WIN DATA NOT SET - ERROR");
            isPlayFabNextCallFinished = false;
            PlayFabUpdatePlayerClaimedRewardData(false);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }





        isPlayFabNextCallFinished = false;
        // The catalog comes last, after every score step has been answered.
        PlayFabGetCatalogItems();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        Debug.Log("##################################");
        // Dumps the gathered PlayfabDataStore values before the sequence is marked finished.
        PlayfabDataStore.OutputData();

        isFinishedInitializingPlayFab = true;
    }

    /// <summary>
    /// Runs on the first launch of this install. An account with no display name gets, in order, a
    /// name, a win flag of "false" and the statistic value 1. A named account, such as an existing
    /// player on a fresh install, skips that setup. Unlike the returning path it sends no local
    /// best score, and failures stop it the same way.
    /// </summary>
    IEnumerator PlayFabLogInProcessFirstTime()
    {
        if (GoogleManager.instance.isLoggedIn)
        {
            isPlayFabNextCallFinished = false;
            PlayFabGoogleSignIn(PlayfabDataStore.playStoreServerAuthCode);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }
        else
        {
            isPlayFabNextCallFinished = false;
            PlayFabAndroidDeviceLogIn();
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }

        isPlayFabNextCallFinished = false;
        PlayFabGetAccountInfo();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        if (PlayfabDataStore.displayName == null)
        {
            Debug.Log("/////////////// TRUE FIRST TIME /////////////");
            isPlayFabNextCallFinished = false;
            PlayFabUpdateUserTitleDisplayName();        //If display name does not exist they are a new user
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);



            isPlayFabNextCallFinished = false;
            // The win flag is written before the first score, so a later returning-user run finds
            // "false" and submits the best score.
            PlayFabUpdatePlayerClaimedRewardData(false);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);



            isPlayFabNextCallFinished = false;
            StatisticUpdate statisticUpdate = new StatisticUpdate();
            statisticUpdate.StatisticName = playFabStatisticName;
            statisticUpdate.Value = 1;
            List<StatisticUpdate> statisticUpdateList = new List<StatisticUpdate>();
            statisticUpdateList.Add(statisticUpdate);
            PlayFabUpdatePlayerStatistic(statisticUpdateList);
            yield return new WaitUntil(() => isPlayFabNextCallFinished == true);
        }
        else
        {
            Debug.Log("-/-/-/-/-/-/- NOT TRUE FIRST TIME -/-/-/-/-/-/-");
            Debug.Log("User may have reinstalled the game");
        }





        isPlayFabNextCallFinished = false;
        // The win flag read here stays in PlayfabDataStore. This sequence does not branch on it.
        PlayFabGetLeaderboardWinData();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);








        isPlayFabNextCallFinished = false;
        // The version codes are fetched after the new-account setup, so that setup's score write
        // does not depend on them.
        PlayFabGetLeaderBoardVersionCodes();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);




        // Example: on a first run the stored version is 0, and with an active version of 3 the
        // check stores 3 and resets the local scores to 1. This reset only changes local values;
        // the value 1 already written to the board is untouched.
        int playerPrefsVersion = PlayerPrefs.GetInt("LeaderboardVersion", 0);
        if (playerPrefsVersion != PlayfabDataStore.currentlyActiveLeaderboardVersionCode)
        {
            Debug.Log(">PLAYFAB: NOT CURRENT VERSION - RESETTING SCORES");
            PlayerPrefs.SetInt("LeaderboardVersion", PlayfabDataStore.currentlyActiveLeaderboardVersionCode);

            ScoreCurrencyManager.Instance.BestScore = 1;
            ScoreCurrencyManager.Instance.CurrentScore = 1;
        }
        else
        {
            Debug.Log(">PLAYFAB: USER IS ON CURRENT VERSION");
        }






        isPlayFabNextCallFinished = false;
        PlayFabGetCatalogItems();
        // As in the returning path, the catalog step must succeed before
        // isFinishedInitializingPlayFab is set.
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        Debug.Log("##################################");
        PlayfabDataStore.OutputData();

        isFinishedInitializingPlayFab = true;
    }


    /// <summary>
    /// Fetches both boards and hands each to the UI, then fetches and fills the player's own
    /// entries, sets the countdown and rereads the win flag. The UI calls run synchronously between
    /// clearing and setting the flag, so their waits are already met; only the network requests
    /// wait on callbacks.
    /// </summary>
    IEnumerator RefreshLeaderboards()
    {
        isPlayFabNextCallFinished = false;
        PlayFabGetLeaderboardData(true);
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        isPlayFabNextCallFinished = false;
        // Passes the list the previous step's success callback stored, so the fetch must come
        // first.
        playFabLeaderboardUIController.FillCurrentLeaderBoardUI(currentLeaderboardEntries);
        isPlayFabNextCallFinished = true;
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);


        isPlayFabNextCallFinished = false;
        PlayFabGetLeaderboardData(false);
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        isPlayFabNextCallFinished = false;
        playFabLeaderboardUIController.FillLastWeekLeaderBoardUI(lastWeekleaderboardEntries);
        isPlayFabNextCallFinished = true;
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);





        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////


        isPlayFabNextCallFinished = false;
        Debug.Log("AROUND PLAYER CURRENT");
        // The around-player requests run after both full boards, and each replaces its stored
        // entry only when the response holds one.
        PlayFabGetLeaderboardAroundPlayerData(true);
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        isPlayFabNextCallFinished = false;
        Debug.Log("AROUND PLAYER LAST WEEK");
        PlayFabGetLeaderboardAroundPlayerData(false);
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);




        

        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////


        isPlayFabNextCallFinished = false;
        // May pass null, or an entry from an earlier refresh, when the around-player response was
        // empty.
        playFabLeaderboardUIController.FillPlayerCurrentEntry(currentLeaderboardEntryAroundPlayer);
        isPlayFabNextCallFinished = true;
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        isPlayFabNextCallFinished = false;
        playFabLeaderboardUIController.FillPlayerLastWeekEntry(lastWeekLeaderboardEntryAroundPlayer);
        isPlayFabNextCallFinished = true;
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);





        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        isPlayFabNextCallFinished = false;
        // Uses the reset time stored by the active-version request at the start of this refresh.
        playFabLeaderboardUIController.SetCountDownTimer(PlayfabDataStore.nextBoardResetDateTime);
        isPlayFabNextCallFinished = true;
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);

        isPlayFabNextCallFinished = false;
        // Rereads the win flag so PlayfabDataStore holds its value after each refresh.
        PlayFabGetLeaderboardWinData();
        yield return new WaitUntil(() => isPlayFabNextCallFinished == true);




        isRefreshingLeaderboards = false;
        yield return null;
    }
}

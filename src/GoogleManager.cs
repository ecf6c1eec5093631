using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Signs the player in to Google Play Games at start, keeps the server auth code for PlayFab's
/// Google log-in, then starts the PlayFab log-in either way.
/// </summary>
public class GoogleManager : MonoBehaviour
{
    public static GoogleManager instance;

    public bool isLoggedIn = false;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Social.localUser.Authenticate(success =>
        {
            isLoggedIn = success;
            if (success)
            {
                Debug.Log(">GOOGLE: Signed in as " + Social.localUser.userName);
                PlayfabDataStore.playStoreServerAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
            }
            else
            {
                Debug.Log(">GOOGLE: Sign in failed");
            }

            PlayfabApiCalls.instance.PlayFabLogIn();
        });
    }
}

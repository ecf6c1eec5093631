/*
 * Shared static slots that the PlayFab and Google sign-in code writes and other classes read, with
 * no checks. A value is only as fresh as the last call that set it. OutputData writes the current
 * values to the log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

/// <summary>
/// What the PlayFab calls fetch, kept for the rest of the game.
/// </summary>
public static class PlayfabDataStore
{
    public static string playFabID;
    public static string displayName;
    /// <summary>
    /// Set by GoogleManager only after a successful Google sign-in; otherwise it keeps its last
    /// value, which starts as null.
    /// </summary>
    public static string playStoreServerAuthCode;
    public static string leaderboardWinValue;

    public static int currentlyActiveLeaderboardVersionCode;
    public static int lastWeekLeaderboardVersionCode;
    public static int currentLeaderboardPlacement;
    public static int currentLeaderboardScore;
    public static int lastWeekLeaderboardPlacement;
    public static int lastWeekLeaderboardScore;
    /// <summary>
    /// DateTime.MinValue until something assigns it.
    /// </summary>
    public static DateTime nextBoardResetDateTime;

    /// <summary>
    /// Null until the catalogue is fetched. Purchaser.Initialize iterates it, so it must be set
    /// first; OutputData counts null as 0 items.
    /// </summary>
    public static List<CatalogItem> catalogItems;

    // The server auth code is a credential and is left out of the log.
    public static void OutputData()
    {
        Debug.Log(">PLAYFAB DATA: playFabID: " + playFabID);
        Debug.Log(">PLAYFAB DATA: displayName: " + displayName);
        Debug.Log(">PLAYFAB DATA: leaderboardWinValue: " + leaderboardWinValue);
        Debug.Log(">PLAYFAB DATA: currentlyActiveLeaderboardVersionCode: " + currentlyActiveLeaderboardVersionCode);
        Debug.Log(">PLAYFAB DATA: lastWeekLeaderboardVersionCode: " + lastWeekLeaderboardVersionCode);
        Debug.Log(">PLAYFAB DATA: currentLeaderboardPlacement: " + currentLeaderboardPlacement + ", currentLeaderboardScore: " + currentLeaderboardScore);
        Debug.Log(">PLAYFAB DATA: lastWeekLeaderboardPlacement: " + lastWeekLeaderboardPlacement + ", lastWeekLeaderboardScore: " + lastWeekLeaderboardScore);
        Debug.Log(">PLAYFAB DATA: nextBoardResetDateTime: " + nextBoardResetDateTime);
        Debug.Log(">PLAYFAB DATA: catalogItems: " + (catalogItems == null ? 0 : catalogItems.Count));
    }
}

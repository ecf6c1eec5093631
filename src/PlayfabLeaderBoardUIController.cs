using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;

/// <summary>
/// Writes the leaderboards into the UI: a row (rank, name, score) for each entry of this week's and
/// last week's boards, the player's own entry on each, and the time left until the weekly reset.
/// </summary>
public class PlayfabLeaderBoardUIController : MonoBehaviour
{
    [SerializeField] private Text[] currentLeaderboardRows;
    [SerializeField] private Text[] lastWeekLeaderboardRows;
    [SerializeField] private Text playerCurrentEntryText;
    [SerializeField] private Text playerLastWeekEntryText;
    [SerializeField] private Text countDownTimerText;

    private DateTime nextResetDateTime;
    private bool isCountingDown = false;

    void Update()
    {
        if (!isCountingDown)
            return;

        TimeSpan timeLeft = nextResetDateTime - DateTime.UtcNow;
        if (timeLeft < TimeSpan.Zero)
            timeLeft = TimeSpan.Zero;
        countDownTimerText.text = string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
    }

    public void FillCurrentLeaderBoardUI(List<PlayerLeaderboardEntry> entries)
    {
        FillRows(currentLeaderboardRows, entries);
    }

    public void FillLastWeekLeaderBoardUI(List<PlayerLeaderboardEntry> entries)
    {
        FillRows(lastWeekLeaderboardRows, entries);
    }

    public void FillPlayerCurrentEntry(PlayerLeaderboardEntry entry)
    {
        playerCurrentEntryText.text = EntryText(entry);
    }

    public void FillPlayerLastWeekEntry(PlayerLeaderboardEntry entry)
    {
        playerLastWeekEntryText.text = EntryText(entry);
    }

    public void SetCountDownTimer(DateTime nextReset)
    {
        nextResetDateTime = nextReset;
        isCountingDown = true;
    }

    private void FillRows(Text[] rows, List<PlayerLeaderboardEntry> entries)
    {
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i].text = (entries != null && i < entries.Count) ? EntryText(entries[i]) : string.Empty;
        }
    }

    // PlayFab positions start at 0; the rank shown starts at 1. A null entry shows as empty.
    private string EntryText(PlayerLeaderboardEntry entry)
    {
        return (entry == null) ? string.Empty : (entry.Position + 1) + ". " + entry.DisplayName + " " + entry.StatValue;
    }
}

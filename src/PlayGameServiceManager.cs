/*
 * Connects to Google Play Games. Init activates the platform and signs the player in, opening the
 * leaderboard only after a successful sign-in. The other methods report sign-in state, open the
 * leaderboard again or post a score to it.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using UnityEngine;

public class PlayGameServiceManager : MonoBehaviour
{
    private static Action<bool> vm;
    public void Init()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.LogError("Authentication " + success.ToString());
            if (success)
            {
                ShowLeaderBoard();
            }
        });
    }

    public bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public void ShowLeaderBoard()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }

    public void PostScoreToLeaderboard(long _score)
    {
        // Posts the score without checking sign-in first. The callback only logs whether posting
        // succeeded.
        Social.ReportScore(_score, "YOUR_LEADERBOARD_ID", (bool success) =>
        {
            Debug.LogError("Post score " + success.ToString());
        });
    }
}

// Stand-in for the Google Play Games sign-in service (GooglePlayGames, GooglePlayGames.BasicApi): after Activate, sign-in succeeds; scores are kept while signed in.
using System;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance = new PlayGamesPlatform();

        bool signedIn;
        long best = -1;

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return instance; } }

        internal static void ResetState() { instance = new PlayGamesPlatform(); }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in succeeds at once with no UI, whereas Play Games sign-in can fail or be
            // cancelled and calls back later.
            signedIn = true;
            Debug.Log("[PlayGames] signed in");
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn) best = Math.Max(best, score);
            Debug.Log("[PlayGames] score " + score + " for " + board + (signedIn ? " recorded" : " refused: not signed in"));
            callback(signedIn);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("[PlayGames] leaderboard " + leaderboardId + " shown, best score " + (best < 0 ? "none" : best.ToString()));
        }
    }
}

// Stand-in for GooglePlayGames.PlayGamesPlatform: Activate makes it Unity's Social backend; sign-in succeeds with a local player;
// reported scores, achievement progress and increments are kept (Scores, Achievements, Increments) and logged by the UI calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName => authenticated ? "Local Player" : "";
        public bool authenticated { get; internal set; }
        public void Authenticate(Action<bool> callback) => PlayGamesPlatform.Instance.Authenticate(callback);
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        public readonly Dictionary<string, int> Increments = new Dictionary<string, int>();


        // A world reset (Host.Reset clears Social.Active) gives a fresh platform: nobody signed in, nothing reported.
        public static PlayGamesPlatform Activate()
        {
            if (instance == null || Social.Active != instance) instance = new PlayGamesPlatform();
            Social.Active = instance;
            Log("activated");
            return instance;
        }

        public ILocalUser localUser => user;

        public void Authenticate(Action<bool> callback)
        {
            // Always succeeds at once with no sign-in screen; the real platform answers
            // asynchronously and can fail or be cancelled.
            user.authenticated = true;
            Log("signed in as " + user.userName);
            callback?.Invoke(true);
        }

        public void SignOut()
        {
            user.authenticated = false;
            Log("signed out");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            // Only a higher score replaces the kept one, whatever the leaderboard's sort order,
            // which on the real service can rank lower scores first.
            if (ok && (!Scores.TryGetValue(board, out long best) || score > best)) Scores[board] = score;
            Log("score " + score + " to " + board + (ok ? "" : " refused: not signed in"));
            callback?.Invoke(ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok) Achievements[achievementID] = Math.Max(progress, Achievements.TryGetValue(achievementID, out double p) ? p : 0);
            Log("progress " + progress.ToString(CultureInfo.InvariantCulture) + " on " + achievementID + (ok ? "" : " refused: not signed in"));
            callback?.Invoke(ok);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool ok = user.authenticated;
            // Steps are summed without limit, while the real service caps an incremental
            // achievement at its total steps.
            if (ok) Increments[achievementID] = (Increments.TryGetValue(achievementID, out int s) ? s : 0) + steps;
            Log("increment " + achievementID + " by " + steps + (ok ? "" : " refused: not signed in"));
            callback?.Invoke(ok);
        }

        public void ShowLeaderboardUI()
        {
            Log("leaderboards: " + (Scores.Count == 0 ? "(no scores)" : string.Join(", ", Scores.Select(s => s.Key + "=" + s.Value))));
        }

        public void ShowAchievementsUI()
        {
            IEnumerable<string> all = Achievements.Select(a => a.Key + "=" + a.Value.ToString(CultureInfo.InvariantCulture) + "%")
                .Concat(Increments.Select(i => i.Key + "+" + i.Value));
            Log("achievements: " + (Achievements.Count + Increments.Count == 0 ? "(none)" : string.Join(", ", all)));
        }

        static void Log(string line) { Debug.Log("[PlayGames] " + line); }
    }
}

/*
 * Contract for a social platform service: Initialize, then Authenticate before reporting scores,
 * achievement progress or step increments, or opening the leaderboard and achievement screens.
 * Each report has a matching event that carries the report's arguments plus a success flag.
 * OnApplicationPause lets the host pass on Unity's pause events.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface ISocialPlatformManager
    {
        event Action<bool> AuthenticateCallback;
        event Action<long, string, bool> ReportScoreCalback;
        event Action<string, double, bool> ReportProgressCallback;
        event Action<string, int, bool> IncrementAchievementCallback;

        void Initialize(bool logEnabled = false);
        void Authenticate(Action<bool> callback = null);
        bool IsAuthenticated { get; }
        bool IsLoggedin { get; set; }
        void ReportScore(long score, string boardID);
        void ReportProgress(string achievementID, double progress);
        void IncrementAchievement(string achievementID, int steps);
        void ShowLeaderboards();
        void ShowAchievements();

        void SignOut();

        void OnApplicationPause(bool paused);
    }
}

// Stand-in for Unity's UnityEngine (Social, SocialPlatforms): Social forwards to Social.Active (Play Games sets it); the default local platform logs and answers success.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;
        /// <summary>
        /// The default here is always the local platform; Unity picks Game Center on iOS.
        /// </summary>
        public static ISocialPlatform Active { get => s_Active ??= new Local(); set => s_Active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social (local): authenticated");
                callback?.Invoke(true);
            }
        }

        readonly LocalUser m_User = new LocalUser();
        public ILocalUser localUser => m_User;
        /// <summary>
        /// Reports succeed even before Authenticate is called; Unity's local platform requires an
        /// authenticated user first.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback) { Debug.Log($"Social (local): ReportScore {score} to {board}"); callback?.Invoke(true); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Debug.Log($"Social (local): ReportProgress {achievementID} {progress}"); callback?.Invoke(true); }
        public void ShowAchievementsUI() => Debug.Log("Social (local): ShowAchievementsUI");
        public void ShowLeaderboardUI() => Debug.Log("Social (local): ShowLeaderboardUI");
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
}

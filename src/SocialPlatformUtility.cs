/*
 * Leaderboard IDs the game reports to (from GPGSIds) and the handler GameManager hooks to the
 * social platform's sign-in: after a successful sign-in the saved bests are reported, because
 * scores reached while signed out were never sent.
 */
using DalraVo.TransportLayer;

public static class SocialPlatformUtility
{
    public const string ScoreLeaderboardID = GPGSIds.leaderboard_high_score_elimination;
    public const string MaxLevelLeaderboardID = GPGSIds.leaderboard_max_level_elimination;
    public const string VersusWinsLeaderboardID = GPGSIds.leaderboard_total_wins_eliminationversus;
    public const string SoloPercentageLeaderboardID = GPGSIds.leaderboard_completion_percentage_solo_run;
    public const string ClassicWinsLeaderboardID = GPGSIds.leaderboard_total_wins_classic;

    public static void SocialPlatformManager_AuthenticateCallback(bool success)
    {
        if (!success)
            return;

        SaveState state = SaveManager.Instance.state;
        TransportLayer.SocialPlatformManager.ReportScore(state.bestScore, ScoreLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(state.bestLevel, MaxLevelLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(state.totalWinsCount, VersusWinsLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore((long)(state.bestFreeModePercentage * 100f), SoloPercentageLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(state.totalWinsInClassicMode, ClassicWinsLeaderboardID);
    }
}

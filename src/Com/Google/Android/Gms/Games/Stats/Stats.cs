/*
 * C# mirrors of the Play Games stats interfaces: loadPlayerStats returns a pending result whose
 * result exposes PlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
using Com.Google.Android.Gms.Common.Api;

public interface Stats_LoadPlayerStatsResult : Result
{
    PlayerStats getPlayerStats();
}

public interface Stats
{
     PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(
        GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
}
}

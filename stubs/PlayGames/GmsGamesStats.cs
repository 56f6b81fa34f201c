// Stand-in for the Google Play services stats wrappers (Com.Google.Android.Gms.Games.Stats) that src's Stats.cs uses:
// PlayerStats and the load result object; plain values.
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
    {
        readonly Status status;
        readonly PlayerStats playerStats;
        public Status getStatus() => status;
        public PlayerStats getPlayerStats() => playerStats;
    }
}

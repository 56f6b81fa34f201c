/*
 * Play Games basic API option types: data source for metadata reads, leaderboard start, time span
 * and collection, video capture mode, quality and overlay state, an invitation delegate, and popup
 * Gravity.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The data sources that you can choose when getting metadata for the player or the current game.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read the data from cache if available. If the data is not cached,
        /// fetch the data from server.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// This will force a network access for all calls and hence ignore any cached data.
        /// </summary>
        ReadNetworkOnly
    }

    /// <summary>
    /// Leaderboard start.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Values start at 1, so default(LeaderboardStart) is 0 and names no member.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2,
    }

    /// <summary>
    /// Leaderboard time span.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Numbered 1 to 3, so 0 is not a valid time span.
        /// </summary>
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    /// <summary>
    /// Leaderboard collection.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Public is 1 and Social is 2, so 0 matches neither collection.
        /// </summary>
        Public = 1,
        Social = 2,
    }

    /// <summary>
    /// Video capture mode
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// Unknown is -1, so a default-initialized field is 0 and reads as File, not Unknown.
        /// </summary>
        Unknown = -1,
        File = 0,
        Stream = 1
    }

    /// <summary>
    /// Video quality level
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Unknown is -1, so a default-initialized field is 0 and reads as SD.
        /// </summary>
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }

    /// <summary>
    /// Video capture overlay state
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// No member is 0, so a default-initialized field is neither Unknown nor any real state.
        /// </summary>
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }


    /// <summary>
    /// Invitation received delegate.
    /// </summary>
    public delegate void InvitationReceivedDelegate(
        GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

    /// <summary>
    /// Gravity determines where the Play Games popups appear on the screen.
    /// </summary>
    public enum Gravity {    
        /// <summary>
        /// Popups appear at the top center of the screen.
        /// </summary>
        TOP = 48,

        /// <summary>
        /// Popups appear at the bottom center of the screen.
        /// </summary>
        BOTTOM = 80,

        /// <summary>
        /// Popups appear at the left side of the screen.
        /// </summary>
        LEFT = 3,

        /// <summary>
        /// Popups appear at the right side of the screen.
        /// </summary>
        RIGHT = 5,

        /// <summary>
        /// Popups appear at the horizontal center of the screen.
        /// </summary>
        CENTER_HORIZONTAL = 1,    
    }
}

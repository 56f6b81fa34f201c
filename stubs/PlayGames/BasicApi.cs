// Stand-in for Google Play Games (GooglePlayGames.BasicApi, .Multiplayer, .Native.PInvoke, TokenClient): the types src's
// IClientImpl and PlatformService name; plain data, no native client.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SuccessCached = -1, Success = 0, ServiceMissing = 1, ServiceVersionUpdateRequired = 2, ServiceDisabled = 3,
        SignInRequired = 4, InvalidAccount = 5, ResolutionRequired = 6, NetworkError = 7, InternalError = 8,
        ServiceInvalid = 9, DeveloperError = 10, LicenseCheckFailed = 11, Error = 13, Interrupted = 14, Timeout = 15,
        Canceled = 16, ApiNotConnected = 17
    }

    public class PlayerStats
    {
        public bool Valid { get; set; }
        public int NumberOfPurchases { get; set; }
        public float AvgSessonLength { get; set; }
        public int DaysSinceLastPlayed { get; set; }
        public int NumberOfSessions { get; set; }
        public float SessPercentile { get; set; }
        public float SpendPercentile { get; set; }
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
        public bool EnableSavedGames { get; private set; }
        public bool IsRequestingIdToken { get; private set; }
        public bool IsRequestingEmail { get; private set; }
        public bool IsRequestingAuthCode { get; private set; }
        public string[] Scopes { get; private set; }

        public class Builder
        {
            bool savedGames, idToken, email, authCode;
            readonly List<string> scopes = new List<string>();
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public Builder RequestIdToken() { idToken = true; return this; }
            public Builder RequestEmail() { email = true; return this; }
            public Builder RequestServerAuthCode(bool forceRefresh) { authCode = true; return this; }
            public Builder AddOauthScope(string scope) { scopes.Add(scope); return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration
                { EnableSavedGames = savedGames, IsRequestingIdToken = idToken, IsRequestingEmail = email, IsRequestingAuthCode = authCode, Scopes = scopes.ToArray() };
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
        public string InvitationId { get; }
        public Invitation(string invitationId) { InvitationId = invitationId; }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
        public GooglePlayGames.BasicApi.PlayGamesClientConfiguration Configuration { get; }
        public PlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration configuration) { Configuration = configuration; }
    }
}

namespace GooglePlayGames
{
    public interface TokenClient
    {
        string GetEmail();
        string GetIdToken();
        void Signout();
    }
}

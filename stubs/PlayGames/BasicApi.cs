// Stand-in for Google Play Games (GooglePlayGames.BasicApi, .Multiplayer, .Native.PInvoke, TokenClient): the types src's
// IClientImpl and PlatformService name; plain data, no native client.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0
    }

    public class PlayerStats
    {
    }

    public struct PlayGamesClientConfiguration
    {

    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames
{
    public interface TokenClient
    {
    }
}

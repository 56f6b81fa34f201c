/*
 * Enums for social networks, numbered from 1, and for rewarded web ad placements, numbered from 0.
 * Because SocialPlatform starts at 1, its default value 0 matches no named network.
 */
using UnityEngine;
using UnityEngine.Events;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using DalraVo.TransportLayer;

public enum SocialPlatform
{ 
    Facebook = 1,
    Twitter = 2,
    Youtube = 3,
    Instagram = 4
}

public enum WebAds
{
    Rewarded_ClaimBadge = 0,
    Rewarded_SkipLevel = 1,
    Rewarded_FreeModeRevive = 2,
    Rewarded_StartBigger = 3,
    Rewarded_Try = 4,
    Rewarded_WatchAd = 5,
    Rewarded_OfferSkin = 6
}

/*
 * Everything SaveManager keeps between launches, written as JSON (Helper.Serialize), encrypted and
 * stored under the "save" PlayerPrefs key. A new save starts with vibration on, no opened days
 * counted yet (-1, so the first launch counts day 0), badge 0 equipped and badge 1 as the next
 * quest (SaveManager unlocks badge 0 for every new save), and empty lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveState
{
    public int bestScore;
    public int lastScore;
    public int bestLevel;
    public int bestWinStreak;
    public int totalWinsCount;
    public int totalWinsInClassicMode;
    public int totalCoins;
    public List<int> bestEatenObjectCountInLevelList = new List<int>();

    public bool isFirstPlay;
    public int defaultSkinColorId;
    public bool isActiveVibration = true;

    public bool facebookLiked;
    public bool twitterFollowed;
    public bool youtubeSubscribed;
    public bool instagramFollowed;
    public int socialButtonNextId;

    public int rewardedCount;
    public int interstitialCount;

    public bool isTutorialFinished;
    public bool isSkippedTutorial;
    public float tutorialTime;

    public int nextBadgeQuestIndex = 1;
    public int equippedBadgeIndex;
    public List<int> unlockedBadgeIndexList = new List<int>();

    public float bestFreeModePercentage;
    public float lastFreeModePercentage;

    public int playCountForElimination;
    public int playCountForClassic;
    public int playCountForSoloMode;

    public string selectedSkinUUID;
    public List<SkinStatus> skinStatusList = new List<SkinStatus>();

    public string lastGameOpenedDate;
    public int gameOpenedDaysCount = -1;

    public int appTrackingAdGoalIndexNew;
    public int appTrackingAdGoalPointsNew;

    [Serializable]
    public class SkinStatus
    {
        public string UUID;
        public bool isLocked;
        public int watchAdCount;
        public string lastAdTime;
    }
}

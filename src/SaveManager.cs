/*
 * Keeps one persistent SaveState for the game and writes it to PlayerPrefs under the key "save" as
 * a string that Helper serializes and encrypts. Load reads it back when Awake runs on the first
 * instance, or builds a fresh state if nothing is stored. Other code reaches the state through the
 * static Instance. Most setters change one field of the state and call Save at once, so
 * PlayerPrefs tracks memory after each change. Record setters save only when the new value beats
 * the stored one.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine.Serialization;

using UnityEngine;

public class SaveManager : MonoBehaviour
{    
    public SaveState state;

    /// <summary>
    /// Set only by the first Awake. Code that reads it before that Awake sees null.
    /// </summary>
    public static SaveManager Instance { get; set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            Load();
        }
        else
        {
            // Destroy(this) removes only this component, so the first instance stays registered
            // and its loaded state is the only one in use.
            Destroy(this);
        }
    }

    public void Save()
    {
        // The state is serialized, then encrypted. Load must undo these two steps in reverse
        // order.
        PlayerPrefs.SetString("save", Helper.Encrypt(Helper.Serialize(state)));

        PlayerPrefs.Save();
    }
    public void Load()
    {
        if (PlayerPrefs.HasKey("save"))
        {
            state = Helper.Deserialize<SaveState>(Helper.Decrypt(PlayerPrefs.GetString("save")));
        }
        else
        {
            // On a first run badge index 0 starts unlocked, and the new state is written at once
            // so the next Load takes the stored branch.
            state = new SaveState();
            
            UnlockedBadge(0);
            
            Save();
            
            Debug.Log("No save file found, creating a new one!");
        }
    }

    public void ResetSave()
    {
        // Only the stored key is removed. The state in memory is unchanged, so the next setter
        // that calls Save writes the current values back.
        PlayerPrefs.DeleteKey("save");
    }

    public void ResetBestScore()
    {
        state.bestScore = 0;
        this.Save();
    }
    /// <summary>
    /// Saves only on a strict improvement. A tie or lower score changes nothing and writes nothing.
    /// </summary>
    public void SetBestScore(int score)
    {
        if (score > state.bestScore)
        {
            state.bestScore = score;
            this.Save();
        }
    }
    /// <summary>
    /// An existing entry is raised only when objectCount is higher. Otherwise the value is appended
    /// at index Count, not at levelIndex. With 2 entries and levelIndex 5 it lands at index 2, so
    /// entries match level indices only when each level is first reported in order.
    /// </summary>
    public void SetBestEatenObjectCountInLevel(int objectCount,int levelIndex)
    {
        if(state.bestEatenObjectCountInLevelList.Count > levelIndex)
        {
            if (state.bestEatenObjectCountInLevelList[levelIndex] < objectCount)
            {
                state.bestEatenObjectCountInLevelList[levelIndex] = objectCount;
                this.Save();
            }
        }
        else
        {
            state.bestEatenObjectCountInLevelList.Add(objectCount);
            this.Save();
        }
        
    }
    
    public void SetBestWinStreak(int winStreakCount)
    {
        if (winStreakCount > state.bestWinStreak)
        {
            state.bestWinStreak = winStreakCount;
            this.Save();
        }

    }
    
    
    public void SetBestLevel(int level)
    {
        if (level > state.bestLevel)
        {
            state.bestLevel = level;
            this.Save();
        }
    }
    
    
    public void AddWinToTotalWins()
    {
        state.totalWinsCount = state.totalWinsCount+1;
        this.Save();
        
    }    
    
    public void SetLastScore(int score)
    {
        state.lastScore = score;
        this.Save();
    }

    public void SetFirstPlay(bool setBool)
    {
        state.isFirstPlay = setBool;
        this.Save();
    }
    
    public void SetDefaultSkinColor(int colorId)
    {
        state.defaultSkinColorId = colorId;
        this.Save();
    }

    #region Social

    /// <summary>
    /// Each social action marks its network and points socialButtonNextId at the next one in the
    /// cycle 1, 2, 3, 0 (Facebook, Twitter, YouTube, Instagram).
    /// </summary>
    public void LikeFacebook()
    {
        state.facebookLiked = true;
        state.socialButtonNextId = 1;
        this.Save();
    }    
    
    public void FollowTwitter()
    {
        state.twitterFollowed = true;
        state.socialButtonNextId = 2;
        this.Save();
    }    
    
    public void SubscribeYoutube()
    {
        state.youtubeSubscribed = true;
        state.socialButtonNextId = 3;
        this.Save();
    }    
    
    public void FollowInstagram()
    {
        state.instagramFollowed = true;
        state.socialButtonNextId = 0;
        this.Save();
    }

    #endregion

    #region AdCounts

    public void AddRewardedCount()
    {
        state.rewardedCount = state.rewardedCount + 1;
        this.Save();
    }

    public void AddInterstitialCount()
    {
        state.interstitialCount = state.interstitialCount + 1;
        this.Save();
    }
    #endregion

    /// <summary>
    /// True only when all four networks are marked.
    /// </summary>
    public bool IsAllSocialNetworksFollowed()
    {
        return state.facebookLiked && state.twitterFollowed && state.youtubeSubscribed && state.instagramFollowed;
    }
    
    public void SetActiveVibration(bool isActive)
    {
        state.isActiveVibration = isActive;
        this.Save();
    }

    #region Tutorial
    public void FinishTutorial()
    {
        state.isTutorialFinished = true;
        this.Save();
    }
    
    public bool IsTutorialFinished()
    {
        return state.isTutorialFinished;
    }
    
    public void ResetTutorial()
    {
        state.isTutorialFinished = false;
        this.Save();
    }

    public void SetTutorialTime(float time)
    {
        state.tutorialTime = time;
        this.Save();
    }

    public void SkipTutorial()
    {
        state.isSkippedTutorial = true;
        this.Save();
    }
    
    #endregion

    #region Badge

    /// <summary>
    /// Moves to the next quest index, wrapping around the quest list and skipping unlocked indices.
    /// With 4 quests, {0, 1} unlocked and index 3, it goes 0, then 1, then stops at 2. The guard
    /// also stops the modulo when the quest list is empty, because the count check is then already
    /// true.
    /// </summary>
    public void NextBadgeQuest()
    {
        if (!IsUnlockedAllBadges())
        {
            state.nextBadgeQuestIndex++;
            state.nextBadgeQuestIndex = state.nextBadgeQuestIndex % GameManager.Instance.gameConfig.badgeQuestList.Count;

            while (state.unlockedBadgeIndexList.Contains(state.nextBadgeQuestIndex))
            {
                state.nextBadgeQuestIndex++;
                state.nextBadgeQuestIndex = state.nextBadgeQuestIndex % GameManager.Instance.gameConfig.badgeQuestList.Count;
            }
            this.Save();
        }
    }
    
    public void SetEquippedNextBadge(int index)
    {
        state.equippedBadgeIndex = index;
        this.Save();
    } 
    
    /// <summary>
    /// Duplicate indices are ignored, and Save runs only when a new index is added.
    /// </summary>
    public void UnlockedBadge(int index)
    {
        if (!state.unlockedBadgeIndexList.Contains(index))
        {
            state.unlockedBadgeIndexList.Add(index);
            
            this.Save();
        }
    }
    
    /// <summary>
    /// Compares counts only, so which indices are in the list does not matter.
    /// </summary>
    public bool IsUnlockedAllBadges()
    {
        return state.unlockedBadgeIndexList.Count >= GameManager.Instance.gameConfig.badgeQuestList.Count;
    }

    #endregion

    #region FreeMode Percentage

    public void SetBestFreeModePercentage(float percentage)
    {
        if (percentage > state.bestFreeModePercentage)
        {
            state.bestFreeModePercentage = percentage;
            this.Save();
        }
    } 
    
    public void SetLastFreeModePercentage(float percentage)
    {
        state.lastFreeModePercentage = percentage;
        this.Save();

    }

    #endregion

    #region PlayCounts

    public void AddPlayCountForElimination()
    {
        state.playCountForElimination = state.playCountForElimination+1;
        this.Save();
    } 
    
    public void AddPlayCountForClassic()
    {
        state.playCountForClassic = state.playCountForClassic+1;
        this.Save();
    } 
    
    public void AddPlayCountForSoloMode()
    {
        state.playCountForSoloMode = state.playCountForSoloMode+1;
        this.Save();
    }    
    
    public void AddWinInClassicMode()
    {
        state.totalWinsInClassicMode = state.totalWinsInClassicMode+1;
        this.Save();
    }
    #region SkinManager
    
    public void SetSelectedSkinUUID(string skinUUID)
    {
        state.selectedSkinUUID = skinUUID;
        this.Save();
    }
    
    /// <summary>
    /// Appends without checking for an existing UUID. The lookups below use Find, which returns the
    /// first matching entry.
    /// </summary>
    public void AddSkinStatus(string skinUUID, bool isLocked = true)
    {
        var newSkinStatus = new SaveState.SkinStatus()
        {
            UUID = skinUUID,
            isLocked = isLocked,
            watchAdCount = 0,
            lastAdTime = string.Empty
        };
        
        state.skinStatusList.Add(newSkinStatus);
        this.Save();
    }
    
    public void SetSkinIsLocked(string skinUUID, bool isLocked)
    {
        SaveState.SkinStatus skinStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (skinStatus != null)
        {
            skinStatus.isLocked = isLocked;
            this.Save();
            return;
        }

    }
    
    public bool GetSkinIsLocked(string skinUUID)
    {
        SaveState.SkinStatus skinStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        // A UUID with no saved entry counts as locked.
        return skinStatus == null ? true : skinStatus.isLocked;
    }

    /// <summary>
    /// A skin blocks this result only if it is locked in the save and its SkinController in
    /// GameManager.Instance.skinsList has watchAdCount of zero or less. That count comes from the
    /// controller, not the saved one. An empty skin list gives true.
    /// </summary>
    public bool IsAllSkinsUnlocked()
    {
        bool value = true;
        for (int i = 0; i < state.skinStatusList.Count; i++)
        {
            SkinController _skinController =
                GameManager.Instance.skinsList.Find(x => x.UUID == state.skinStatusList[i].UUID);
            if (state.skinStatusList[i].isLocked && _skinController.watchAdCount <= 0)
            {
                value = false;
                break;
            }
        }
        return value;
    }
    
    /// <summary>
    /// Uses the same filter as IsAllSkinsUnlocked, so it returns null exactly when that method
    /// returns true.
    /// </summary>
    public SkinController GetRandomLockedSkinController()
    {
        List<SkinController> tmpSkinList = new List<SkinController>();
        for (int i = 0; i < state.skinStatusList.Count; i++)
        {
            if (state.skinStatusList[i].isLocked)
            {
                SkinController _skinController =
                    GameManager.Instance.skinsList.Find(x => x.UUID == state.skinStatusList[i].UUID);
                
                if (_skinController.watchAdCount <= 0)
                {
                    tmpSkinList.Add(_skinController);
                }
            }
        }
        
        if (tmpSkinList.Count > 0)
        {
            // The integer Range excludes its upper bound, so every index in the list can be
            // picked.
            int randomNumber =  UnityEngine.Random.Range(0, tmpSkinList.Count);
            
            return tmpSkinList[randomNumber];

        }
        
        return null;
    }
    
    public void SetSkinWatchAdCount(string skinUUID, int watchAdCount)
    {
        SaveState.SkinStatus skinStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (skinStatus != null)
        {
            skinStatus.watchAdCount = watchAdCount;
            this.Save();
        }
 
    }
    
    public int GetSkinWatchAdCount(string skinUUID)
    {
        SaveState.SkinStatus skinStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        
        if (skinStatus != null)
        {
            return skinStatus.watchAdCount;
        }

        return 0;
    }
    
    public void SetSkinLastAdTime(string skinUUID, DateTime lastAdTime)
    {
        SaveState.SkinStatus skinStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (skinStatus != null)
        {
            // Stored as the decimal text of DateTime.ToBinary, which keeps the DateTimeKind.
            // GetSkinLastAdTime reverses this with FromBinary.
            skinStatus.lastAdTime = lastAdTime.ToBinary().ToString();
            this.Save();
        }
 
    }
    
    public DateTime GetSkinLastAdTime(string skinUUID)
    {
        SaveState.SkinStatus skinStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        
        if (skinStatus != null && !string.IsNullOrEmpty(skinStatus.lastAdTime))
        {
            return DateTime.FromBinary(Convert.ToInt64(skinStatus.lastAdTime));
        }

        // A missing skin or a never-set time gives DateTime.MinValue, which is earlier than any
        // real ad time.
        return DateTime.MinValue;
    }
    #endregion
    
    #endregion

    #region Daily Player Tracking

    public void SetLastGameOpenedDate(DateTime date)
    {
        state.lastGameOpenedDate = date.ToBinary().ToString();
        this.Save();
    }

    /// <summary>
    /// Before any date is stored this returns DateTime.Today, so a first launch reads as opened
    /// today.
    /// </summary>
    public DateTime GetLastGameOpenedDate()
    {
        if (string.IsNullOrEmpty(state.lastGameOpenedDate))
        {
            return DateTime.Today;
        }
        
        return DateTime.FromBinary(Convert.ToInt64(state.lastGameOpenedDate));
    }
    
    public void IncreaseGameOpenedDaysCount()
    {
        state.gameOpenedDaysCount++;
        this.Save();
    }
    
    public int GetGameOpenedDaysCount()
    {
        return state.gameOpenedDaysCount;
    }
    #endregion
    #region AppTrackingAd

    public void AddAppTrackingAdGoalIndex()
    {
        state.appTrackingAdGoalIndexNew = state.appTrackingAdGoalIndexNew + 1;
        this.Save();
    }
    
    public int GetAppTrackingAdGoalIndex()
    {
        return state.appTrackingAdGoalIndexNew;
    }
    
    public void AddAppTrackingAdGoalPoints(int points)
    {
        state.appTrackingAdGoalPointsNew = state.appTrackingAdGoalPointsNew + points;
        this.Save();
    }
    
    public int GetAppTrackingAdGoalPoints()
    {
        return state.appTrackingAdGoalPointsNew;
    }

    #endregion
    
    #region Economy

    public void AddCoinsToTotalCoins(int coins)
    {
        state.totalCoins = state.totalCoins + coins;
        this.Save();

    }
    
    /// <summary>
    /// Clamps at zero instead of going negative. A total of 30 minus 50 gives 0, and 30 minus 20
    /// gives 10.
    /// </summary>
    public void RemoveCoinsToTotalCoins(int coins)
    {
        if (coins > state.totalCoins)
        {
            state.totalCoins = 0;
        }
        else
        {
            state.totalCoins = state.totalCoins - coins;
        }            
        this.Save();
    }

    /// <summary>
    /// Inclusive: a total equal to the price is enough.
    /// </summary>
    public bool IsCoinEnough(int coins)
    {
        return state.totalCoins >= coins;
    }

    public int GetTotalCoins()
    {
        return state.totalCoins;
    }
    #endregion
}

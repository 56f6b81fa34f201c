using System;
using System.Collections.Generic;
using System.Reflection;
using DalraVo.TransportLayer;
using GooglePlayGames;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    // Round times come from the scene's remote-config defaults, read on the first start of a game.
    static void ShortRounds()
    {
        // This sets the one-level and free-mode times to 3 s, and the loop below sets each level's
        // time the same way. Callers run it after Start and before the first Play tap. The tests'
        // waits assume a 3-second round: 8 s in ClassicRound, and 3.5 s plus 5 s in the runs that
        // force a win.
        GameManager.remoteConfigManager.gameConfigData.oneLevelModeRoundTime = 3f;
        GameManager.remoteConfigManager.gameConfigData.freeModeRoundTime = 3f;
        // This covers every level in the list, so an Elimination run also gets the 3-second round.
        foreach (GameManager.LevelConfig level in GameManager.remoteConfigManager.levelConfigData.levelConfigList)
            level.roundTime = 3f;
    }

    /// <summary>
    /// These commands open mode select, start Classic and let 8 s of game time pass. The first play
    /// then ends on TimeOut, and the second ends with Rate on top of TimeOut.
    /// </summary>
    static readonly string[] ClassicRound = { "tap MainPanel/PlayButton", "tap ClassicButton", "wait 8" };

    /// <summary>
    /// This returns the messages logged while the commands ran, in order. Only the message text is
    /// kept; the stack and log type are dropped.
    /// </summary>
    List<string> Logged(params string[] commands)
    {
        var lines = new List<string>();
        Application.LogCallback keep = (message, stack, type) => lines.Add(message);
        Application.logMessageReceived += keep;
        // Removing the handler in finally keeps a failing command from leaving it attached, where
        // it would keep collecting lines during later tests.
        try { Do(commands); }
        finally { Application.logMessageReceived -= keep; }
        return lines;
    }

    /// <summary>
    /// This uses activeInHierarchy, so an object counts as hidden when it or any ancestor is
    /// inactive.
    /// </summary>
    static bool Shown(string path) => Program.Find(path).activeInHierarchy;
    static bool Locked(string uuid) => Save.skinStatusList.Find(s => s.UUID == uuid).isLocked;
    /// <summary>
    /// This is the name of the first child under ModelParent. Tests match it with
    /// StartsWith("Head_" + skin UUID) to tell which skin the preview shows.
    /// </summary>
    static string Preview => Program.Find("ChooseColorObjects/ModelParent").transform.GetChild(0).name;

    // ---- the jobs, played ----

    [Fact]
    public void MainPanelShowsCoinsBadgeAndSkinAndItsSettingsNameRateAndPlayButtonsWork()
    {
        Start(afterTutorial: true);
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal("0", Text("MainPanel/CoinText"));
        Assert.Equal("Rookie", Text("MainPanel/BadgeNameText"));
        Assert.StartsWith("Head_default", Preview);

        // The haptic count is taken before the toggle is touched. With vibration off, Vibrate must
        // leave the count unchanged. After the restart and re-enabling, one call must add exactly
        // one.
        int haptics = MMVibrationManager.Count;
        Do("tap SettingsButton");
        Assert.True(Shown("SettingsPopup"));
        Do("tap VibrationToggle", "call GameManager Vibrate", "tap SettingsPopupExitButton");
        Assert.False(Shown("SettingsPopup"));
        Assert.Equal(haptics, MMVibrationManager.Count);

        Do("type MainPanel/NameInputField Bob");
        // Contains on the returned list compares whole messages, so the logged line must be
        // exactly the OpenURL text with the store link for Application.identifier.
        Assert.Contains("Application.OpenURL: market://details?id=" + Application.identifier, Logged("tap MainPanel/RateButton"));
        Do("tap MainPanel/PlayButton");
        Assert.Equal(Panel.Type.SelectMode, Top);
        Do("tap SelectModePanel/ExitButton");
        Assert.Equal(Panel.Type.Main, Top);

        // After the relaunch, the name typed earlier, the rated flag and the vibration-off setting
        // must all have been kept.
        Restart();
        Assert.Equal("Bob", Get<TMPro.TMP_InputField>("MainPanel/NameInputField").text);
        Assert.True(Game.isRated);
        Assert.False(Get<Toggle>("VibrationToggle").isOn);
        Do("tap SettingsButton", "tap VibrationToggle", "call GameManager Vibrate");
        Assert.True(Save.isActiveVibration);
        Assert.Equal(haptics + 1, MMVibrationManager.Count);
    }

    [Theory]
    [InlineData("RateButton", true)]
    [InlineData("CloseButton", false)]
    public void RatePopupOnTheSecondPlayOpensTheStoreOrClosesAndTheTimeOutFlowGoesOn(string button, bool rated)
    {
        Start(afterTutorial: true);
        ShortRounds();
        Do(ClassicRound);
        Assert.Equal(Panel.Type.TimeOut, Top);
        // A 1.5 s wait follows each tap on Menu so the return to Main finishes before the next
        // ClassicRound.
        Do("tap MenuButton", "wait 1.5");
        Do(ClassicRound);
        // On the second play the Rate popup is Top while Current stays TimeOut, so the popup
        // overlays the results rather than replacing them.
        Assert.Equal(Panel.Type.Rate, Top);
        Assert.Equal(Panel.Type.TimeOut, Current);

        List<string> log = Logged("tap RatePanel/" + button, "wait 3");
        Assert.Equal(Panel.Type.TimeOut, Top);
        // Both buttons close the popup. Only RateButton logs the store link and sets the GameRated
        // pref to 1.
        Assert.Equal(rated, log.Contains("Application.OpenURL: market://details?id=" + Application.identifier));
        Assert.Equal(rated, PlayerPrefs.GetInt("GameRated") == 1);
        // The Buttons row of TimeOutPanel ends at x 0 here. In the offer test it is nonzero while
        // the offer popup is up.
        Assert.Equal(0f, Get<RectTransform>("TimeOutPanel/Buttons").anchoredPosition.x);
        Do("tap MenuButton", "wait 1.5");
        Assert.Equal(Panel.Type.Main, Top);
    }

    [Fact]
    public void SkinsPanelShowsEachSkinAndUnlocksWithCoinsSelectsAndRecoloursTheDefault()
    {
        Start(afterTutorial: true);
        // Page 8 of the skins panel is the coin skin, titled Golden and priced at 300.
        Do("tap ChangeSkinButton", "swipe 8");
        Assert.Equal(Panel.Type.Skins, Top);
        Assert.Equal("Golden", Text("Skin_coins/SkinTitleText"));
        Assert.Equal("Unlock with coins.", Text("DescriptionText"));
        Assert.Equal("300", Text("UnlockWithCoinText"));
        Assert.False(Shown("VIDEOREWARD/SelectButton"));

        // With 0 coins, the tap shows NotEnoughCoinsImage and the skin stays locked.
        Do("tap UnlockWithCoinButton");
        Assert.True(Shown("NotEnoughCoinsImage"));
        Assert.True(Locked("coins"));

        Do("swipe 1");
        Assert.Equal("Reach level 2 in Elimination.", Text("DescriptionText"));
        Assert.Equal("最佳:  0", Text("ProgressText"));
        // Six taps of the Try button at 50 coins each (see the TryButton test) give 6 × 50 = 300,
        // exactly Golden's price.
        Do("tap TryButton", "tap TryButton", "tap TryButton", "tap TryButton", "tap TryButton", "tap TryButton");
        Assert.Equal("300", Text("VIDEOREWARD/CoinText"));

        Do("swipe 8", "tap UnlockWithCoinButton", "wait 0.5");
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal("Golden", Text("SkinUnlockPanel/SkinTitleText"));
        // 300 − 300 leaves 0 coins, and the newly unlocked skin is equipped at once.
        Assert.Equal(0, Save.totalCoins);
        Assert.False(Locked("coins"));
        Assert.Equal("coins", Game.player.equippedSkin.UUID);

        Do("tap SkinUnlockPanel/OkButton", "swipe 0", "tap ChangeColorPreviousButton");
        Assert.Equal(Panel.Type.Skins, Top);
        // If colours step with wrap-around, ids 3 and then 1 fit only four colours starting at id
        // 0. Previous gives 3, and Next twice gives 0 and then 1.
        Assert.Equal(3, Save.defaultSkinColorId);
        Assert.Equal(Game.snakeProperties[3].leaderboardFrontColor, Get<Image>("ColorFront").color);
        Do("tap ChangeColorNextButton", "tap ChangeColorNextButton", "tap VIDEOREWARD/SelectButton");
        Assert.Equal(1, Save.defaultSkinColorId);
        Assert.Equal("default", Save.selectedSkinUUID);
        // The player's default-skin property index follows the colour id chosen with Select.
        Assert.Equal(1, Game.player.defaultSkinPropertyIndex);
        Assert.StartsWith("Head_default", Preview);

        Do("tap VIDEOREWARD/ExitButton");
        Assert.Equal(Panel.Type.Main, Top);
    }

    [Fact]
    public void SkinUnlockedPopupAfterAClassicWinContinuesTheTimeOutFlowOnOk()
    {
        Start(afterTutorial: true);
        ShortRounds();
        // Adding 300 eat score to the named player 3.5 s into the 3-second round makes Ann win the
        // Classic match, which counts one Classic win.
        Do("type MainPanel/NameInputField Ann", "tap MainPanel/PlayButton", "tap ClassicButton", "wait 3.5", "call Player/Ann AddEatScore 300", "wait 5");
        Assert.Equal(1, Save.totalWinsInClassicMode);
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal("Crowned", Text("SkinUnlockPanel/SkinTitleText"));
        Assert.Equal("You won a Classic match!", Text("SkinUnlockPanel/InfoText"));
        // The badge claim button stays hidden while the unlock popup is up, and it appears on
        // TimeOut only after Ok.
        Assert.False(Shown("ClaimBadgeButton"));

        Do("tap SkinUnlockPanel/OkButton", "wait 3");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.False(Locked("classic"));
        Assert.True(Shown("ClaimBadgeButton"));
        Assert.Equal(0f, Get<RectTransform>("TimeOutPanel/Buttons").anchoredPosition.x);
    }

    [Fact]
    public void LeaderboardButtonSignsInSendsTheSavedBestsToTheFiveBoardsAndShowsThem()
    {
        Start(afterTutorial: true);
        ShortRounds();
        Do("type MainPanel/NameInputField Ann", "tap MainPanel/PlayButton", "tap EliminationButton", "wait 3.5", "call Player/Ann AddEatScore 300", "wait 5");
        // A finished round sends no scores before the player has signed in.
        Assert.Empty(PlayGamesPlatform.Instance.Scores);
        Do("tap GiveUpButton", "wait 1.5", "tap SettingsButton");

        List<string> log = Logged("tap LeaderboardButton");
        Assert.True(Social.localUser.authenticated);
        // A sign-in from Settings sends the saved bests to five boards: the best score and a max
        // level of 1 for this first-level win.
        Assert.Equal(5, PlayGamesPlatform.Instance.Scores.Count);
        Assert.True(Save.bestScore > 0);
        Assert.Equal(Save.bestScore, PlayGamesPlatform.Instance.Scores[SocialPlatformUtility.ScoreLeaderboardID]);
        Assert.Equal(1, PlayGamesPlatform.Instance.Scores[SocialPlatformUtility.MaxLevelLeaderboardID]);
        Assert.Contains(log, l => l.StartsWith("[PlayGames] leaderboards: ") && l.Contains(SocialPlatformUtility.ScoreLeaderboardID + "=" + Save.bestScore));
    }

    [Fact]
    public void NotificationsStartOnceFromTheSecondPlayAndOpenedOnesArriveAsCgosTypes()
    {
        // A fresh process: the notification SDK was not started by an earlier test.
        TransportLayer.NotificationManager = null;
        // Together with nulling NotificationManager, this clears the private static isInitialized
        // flag through reflection. The test then sees the SDK start for the first time.
        typeof(DalraVo.TransportLayer.Production.NotificationManager).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Start(afterTutorial: true);
        ShortRounds();
        Do(ClassicRound);
        Do("tap MenuButton", "wait 1.5");
        // After the first play the notification manager is still unset, because it starts only
        // from the second play on.
        Assert.Null(TransportLayer.NotificationManager);

        Do(ClassicRound);
        List<string> log = Logged("tap RatePanel/CloseButton", "tap MenuButton", "wait 1.5");
        // The start is logged once, after closing the second play's Rate popup and going back to
        // the menu, and the permission-shown pref becomes 1.
        Assert.Contains("[OneSignal] initialized app local-onesignal-app (in focus: None)", log);
        Assert.Equal(1, PlayerPrefs.GetInt("IsNotificationPermissionShown"));
        Do(ClassicRound);
        // The third play shows the skin offer, which is closed after 1 s as in the offer test. The
        // log must show neither a second start nor the already-initialized message.
        log = Logged("wait 1", "tap OfferSkinPanel/CloseButton", "tap MenuButton", "wait 1.5");
        Assert.Equal(Panel.Type.Main, Top);
        Assert.DoesNotContain(log, l => l.StartsWith("[OneSignal] initialized") || l == "SDK already initialized.");

        CGOSNotificationOpenedResult opened = null;
        TransportLayer.NotificationManager.OnNotificationOpened += r => opened = r;
        var result = new OSNotificationOpenedResult();
        result.notification.payload.title = "Come back!";
        result.notification.displayType = OSNotification.DisplayType.InAppAlert;
        result.action.actionID = "play";
        result.action.type = OSNotificationAction.ActionType.ActionTaken;
        // An opened OneSignal result must reach the handler as CGOS types, with the title, display
        // type, action id and action type copied across field for field.
        OneSignal.Open(result);
        Assert.Equal("Come back!", opened.notification.payload.title);
        Assert.Equal(CGOSNotification.DisplayType.InAppAlert, opened.notification.displayType);
        Assert.Equal("play", opened.action.actionID);
        Assert.Equal(CGOSNotificationAction.ActionType.ActionTaken, opened.action.type);
    }

    // ---- the rules they rest on ----

    [Theory]
    [InlineData(9, "FacebookButton", "Liker", "facebookLiked")]
    [InlineData(10, "TwitterButton", "Tweeter", "twitterFollowed")]
    [InlineData(11, "YoutubeButton", "Streamer", "youtubeSubscribed")]
    [InlineData(12, "InstagramButton", "Snapper", "instagramFollowed")]
    public void EachSocialButtonRecordsTheFollowAndUnlocksItsSkinAfterOneAndAHalfSeconds(int page, string button, string title, string followed)
    {
        Start(afterTutorial: true);
        // The page index is also the skin's position in Game.skinsList, which the selection check
        // below relies on. The followed flag is set by 1.2 s, but the unlock popup appears only
        // once 1.5 s have passed (1.2 + 0.3).
        Do("tap ChangeSkinButton", "swipe " + page, "tap VIDEOREWARD/" + button, "wait 1.2");
        Assert.True((bool)typeof(SaveState).GetField(followed).GetValue(Save));
        Assert.Equal(Panel.Type.Skins, Top);
        Do("wait 0.3");
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal(title, Text("SkinUnlockPanel/SkinTitleText"));
        Assert.Equal(Game.skinsList[page].UUID, Save.selectedSkinUUID);
        // The Ok tap comes 0.5 s after the popup opens, as every Ok on the unlock popup does in
        // these tests.
        Do("wait 0.5", "tap SkinUnlockPanel/OkButton");
        Assert.Equal(Panel.Type.Skins, Top);
        Assert.True(Shown("VIDEOREWARD/SelectButton"));
    }

    [Fact]
    public void WatchAdCountsAViewThenShowsTheCooldownAndTheSkinUnlocksAtItsCountThenOffersNoMoreAds()
    {
        Start(afterTutorial: true);
        Do("tap ChangeSkinButton", "swipe 7");
        Assert.Equal("0/1", Text("ProgressText"));
        // One watched ad returns to Main and records a view count of 1 for the skin "watchad".
        Do("tap WatchAdButton");
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal(1, SaveManager.Instance.GetSkinWatchAdCount("watchad"));

        Do("tap ChangeSkinButton", "swipe 7");
        Assert.Equal("1/1", Text("ProgressText"));
        Assert.False(Shown("WatchAdButton"));
        // Just after the view, the cooldown reads a little under one hour. Moving the last ad time
        // an hour back ends it on the next 0.1 s tick, and the button shows again.
        Assert.StartsWith("00 : 59 : 5", Text("CooldownText"));
        SaveManager.Instance.SetSkinLastAdTime("watchad", DateTime.Now.AddHours(-1));
        Do("wait 0.1");
        Assert.True(Shown("WatchAdButton"));
        Assert.False(Shown("WatchAdCooldownPanel"));

        Restart();
        // The view count of 1 meets the 0/1 goal, so the unlock popup for Viewer opens at launch.
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal("Viewer", Text("SkinUnlockPanel/SkinTitleText"));
        Assert.False(Locked("watchad"));

        Do("wait 0.5", "tap SkinUnlockPanel/OkButton", "tap ChangeSkinButton", "swipe 7", "wait 0.1");
        // Once the skin is unlocked, neither the ad button nor the progress text is shown.
        Assert.False(Shown("WatchAdButton"));
        Assert.False(Shown("ProgressText"));
    }

    [Theory]
    [InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, 50, "获得50金币！")]
    [InlineData(NetworkReachability.ReachableViaCarrierDataNetwork, 50, "获得50金币！")]
    [InlineData(NetworkReachability.NotReachable, 0, "网络未连接！")]
    public void TryButtonGivesFiftyCoinsOnlyWhenOnline(NetworkReachability network, int coins, string toast)
    {
        Start(afterTutorial: true);
        // Reachability is set after Start and before the tap. LAN and carrier data both count as
        // online, and only NotReachable gives no coins.
        Application.Reachability = network;
        Do("tap ChangeSkinButton", "swipe 1");
        // The toast is read from the log line that contains "makeText" and the expected text.
        Assert.Contains(Logged("tap TryButton"), l => l.Contains("makeText") && l.Contains(toast));
        Assert.Equal(coins, Save.totalCoins);
        Assert.Equal(coins.ToString(), Text("VIDEOREWARD/CoinText"));
    }

    // Moves the save one step short of a skin's rule (met: false) or onto it (met: true).
    static void Progress(string rule, bool met)
    {
        // The rule names double as skin UUIDs, as Locked(rule) and the selected-skin check show.
        // For "level" the best level is 1 short of 2, and for "solo" it is 49.9% against 50%. For
        // "wins", "classic" and "badge", met false does nothing. For "days" both calls add one, so
        // the met-false call followed by the met-true call gives 2, which matches "1/2" and the
        // unlock in the days test.
        SaveManager save = SaveManager.Instance;
        switch (rule)
        {
            case "level": save.SetBestLevel(met ? 2 : 1); break;
            case "wins": if (met) save.AddWinToTotalWins(); break;
            case "classic": if (met) save.AddWinInClassicMode(); break;
            case "solo": save.SetBestFreeModePercentage(met ? 50f : 49.9f); break;
            case "badge": if (met) save.UnlockedBadge(1); break;
            case "days": save.IncreaseGameOpenedDaysCount(); break;
        }
    }

    [Theory]
    [InlineData("level", "Climber", "You reached level 2!")]
    [InlineData("wins", "Duelist", "You won a duel!")]
    [InlineData("classic", "Crowned", "You won a Classic match!")]
    [InlineData("solo", "Wrecker", "You destroyed half the map!")]
    [InlineData("badge", "Collector", "You claimed a badge!")]
    [InlineData("days", "Regular", "You came back!")]
    public void ASkinUnlocksWithItsPopupOnlyOnceItsRuleIsMet(string rule, string title, string info)
    {
        Start(afterTutorial: true);
        Progress(rule, met: false);
        // Each Restart makes the rule check run at launch. One step short leaves Main on top and
        // the skin locked.
        Restart();
        Assert.Equal(Panel.Type.Main, Top);
        Assert.True(Locked(rule));

        Progress(rule, met: true);
        Restart();
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal(title, Text("SkinUnlockPanel/SkinTitleText"));
        Assert.Equal(info, Text("SkinUnlockPanel/InfoText"));
        Assert.False(Locked(rule));
        // A skin unlocked by its rule becomes the selected skin.
        Assert.Equal(rule, Save.selectedSkinUUID);
    }

    [Fact]
    public void TwoRulesMetShowTheirPopupsInTurnAndTheLastOkReturnsToMain()
    {
        Start(afterTutorial: true);
        Progress("level", met: true);
        Progress("classic", met: true);
        Restart();
        // Both rules are met before one launch. Their popups show in turn, Climber and then
        // Crowned, and the last skin unlocked, classic, ends up previewed.
        Assert.Equal("Climber", Text("SkinUnlockPanel/SkinTitleText"));
        Do("wait 0.5", "tap SkinUnlockPanel/OkButton");
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal("Crowned", Text("SkinUnlockPanel/SkinTitleText"));
        Do("wait 0.5", "tap SkinUnlockPanel/OkButton");
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal(Panel.Type.Main, Current);
        Assert.StartsWith("Head_classic", Preview);

        Do("tap ChangeSkinButton", "tap VIDEOREWARD/ExitButton");
        Assert.Equal(Panel.Type.Main, Top);
        // Opening Skins and exiting again leaves no previous panel type, so the two popups left
        // nothing in the panel history.
        Assert.Equal(Panel.Type.None, UIManager.Instance.GetFirstPreviousPanelType());
    }

    [Fact]
    public void AWinOnTheSecondPlayStacksTheRatePopupOverTheSkinPopupAndEachClosesBackToTheOneBeneath()
    {
        Start(afterTutorial: true);
        // With PlayCount set to 1 before the relaunch, the coming match is the second play, which
        // brings up the Rate popup.
        PlayerPrefs.SetInt("PlayCount", 1);
        Restart();
        ShortRounds();
        Do("type MainPanel/NameInputField Ann", "tap MainPanel/PlayButton", "tap ClassicButton", "wait 3.5", "call Player/Ann AddEatScore 300", "wait 5");
        Assert.Equal(Panel.Type.Rate, Top);
        // While Rate is on top, the skin popup is not shown. Closing Rate shows it next.
        Assert.False(Shown("SkinUnlockPanel"));

        Do("tap RatePanel/CloseButton");
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal("Crowned", Text("SkinUnlockPanel/SkinTitleText"));
        Do("wait 0.5", "tap SkinUnlockPanel/OkButton", "wait 3");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.True(Shown("ClaimBadgeButton"));
        // After Ok and 3 s, TimeOut is on top and Game is the first previous panel type.
        Assert.Equal(Panel.Type.Game, UIManager.Instance.GetFirstPreviousPanelType());
    }

    [Fact]
    public void ACoinUnlockKeepsTheChangeAndTheSkinStaysUnlockedAndSelectedAfterARestart()
    {
        Start(afterTutorial: true);
        SaveManager.Instance.AddCoinsToTotalCoins(350);
        Do("tap ChangeSkinButton", "swipe 8", "tap UnlockWithCoinButton", "wait 0.5", "tap SkinUnlockPanel/OkButton", "tap VIDEOREWARD/ExitButton");
        // 350 coins minus Golden's price of 300 leaves 50, and that balance survives the relaunch.
        Assert.Equal("50", Text("MainPanel/CoinText"));

        Restart();
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal("50", Text("MainPanel/CoinText"));
        Assert.StartsWith("Head_coins", Preview);
        Do("tap ChangeSkinButton");
        // The skins panel reopens on the skin last viewed, which is now unlocked and shows Select
        // instead of the coin button.
        Assert.Equal("coins", UIManager.Instance.skinsPanel.lastViewedSkin.UUID);
        Assert.True(Shown("VIDEOREWARD/SelectButton"));
        Assert.False(Shown("UnlockWithCoinButton"));
    }

    [Fact]
    public void DaysOpenedCountsEachNewDayOnceAcrossRestarts()
    {
        Start(afterTutorial: true);
        Restart();
        // A relaunch on the same day adds no day.
        Assert.Equal(0, Save.gameOpenedDaysCount);

        SaveManager.Instance.SetLastGameOpenedDate(DateTime.Today.AddDays(-3));
        Restart();
        // A last-opened date three days back adds one day, not three, and sets the stored date to
        // today. The same-day relaunch after it adds nothing.
        Assert.Equal(1, Save.gameOpenedDaysCount);
        Assert.Equal(DateTime.Today, SaveManager.Instance.GetLastGameOpenedDate());
        Restart();
        Assert.Equal(1, Save.gameOpenedDaysCount);
        Do("tap ChangeSkinButton", "swipe 6");
        Assert.Equal("1/2", Text("ProgressText"));

        SaveManager.Instance.SetLastGameOpenedDate(DateTime.Today.AddDays(-1));
        Restart();
        // One day back adds the second day, meeting the 2-day rule of the skin on page 6, so
        // Regular's unlock popup opens at launch.
        Assert.Equal(2, Save.gameOpenedDaysCount);
        Assert.Equal("Regular", Text("SkinUnlockPanel/SkinTitleText"));
    }

    [Theory]
    [InlineData("WatchButton")]
    [InlineData("CloseButton")]
    public void OfferSkinPanelOnASpecialOfferLevelUnlocksOnWatchAndEitherWayTheTimeOutFlowGoesOn(string button)
    {
        Start(afterTutorial: true);
        ShortRounds();
        // This marks level 1 as a special-offer level; it is set after ShortRounds and before the
        // Elimination run that wins level 1.
        GameManager.remoteConfigManager.gameConfigData.specialOfferLevelIdList = new List<int> { 1 };
        Do("type MainPanel/NameInputField Ann", "tap MainPanel/PlayButton", "tap EliminationButton", "wait 3.5", "call Player/Ann AddEatScore 300", "wait 5");
        Assert.Equal(Panel.Type.OfferSkin, Top);
        // The offered skin is captured while its popup is up, so both branches can check its title
        // and lock state later.
        SkinController offered = Game.lastOfferSkin;
        Assert.Equal(offered.skinTitleText.text, Text("OfferSkinPanel/SkinTitleText"));
        Assert.NotEqual(0f, Get<RectTransform>("TimeOutPanel/Buttons").anchoredPosition.x);

        Do("wait 1", "tap OfferSkinPanel/" + button, "wait 0.5");
        if (button == "WatchButton")
        {
            Assert.Equal(Panel.Type.SkinUnlock, Top);
            Assert.Equal(offered.skinTitleText.text, Text("SkinUnlockPanel/SkinTitleText"));
            Do("tap SkinUnlockPanel/OkButton");
        }
        Do("wait 3");
        Assert.Equal(Panel.Type.TimeOut, Top);
        // Only Watch unlocks the offered skin. Either way the flow ends on TimeOut with
        // NextLevelButton shown and the Buttons row back at x 0.
        Assert.Equal(button == "CloseButton", Locked(offered.UUID));
        Assert.Equal(0f, Get<RectTransform>("TimeOutPanel/Buttons").anchoredPosition.x);
        Assert.True(Shown("NextLevelButton"));
    }

    [Fact]
    public void AfterASignInTheNextLaunchSignsInByItselfAndRoundEndsReportDirectly()
    {
        Start(afterTutorial: true);
        Do("tap SettingsButton", "tap LeaderboardButton");
        Restart();
        ShortRounds();
        // One earlier sign-in makes the next launch authenticated without a tap. The launch itself
        // sends no scores.
        Assert.True(Social.localUser.authenticated);
        Assert.Empty(PlayGamesPlatform.Instance.Scores);

        Do("type MainPanel/NameInputField Ann", "tap MainPanel/PlayButton", "tap EliminationButton", "wait 3.5", "call Player/Ann AddEatScore 300", "wait 5");
        Assert.Equal(Game.player.score, PlayGamesPlatform.Instance.Scores[SocialPlatformUtility.ScoreLeaderboardID]);
        Assert.Equal(1, PlayGamesPlatform.Instance.Scores[SocialPlatformUtility.MaxLevelLeaderboardID]);
        // A round end while signed in reports three boards: the round's score, the max level and
        // one more. The manual sign-in sends five.
        Assert.Equal(3, PlayGamesPlatform.Instance.Scores.Count);
    }

    [Fact]
    public void MainRateButtonFollowsTheConfig()
    {
        Start(afterTutorial: true);
        Game.gameConfig.isActiveRateMainMenu = false;
        // The trip through SelectMode and back brings Main up again after the flag change, before
        // the button is checked.
        Do("tap MainPanel/PlayButton", "tap SelectModePanel/ExitButton");
        Assert.False(Shown("MainPanel/RateButton"));
    }
}

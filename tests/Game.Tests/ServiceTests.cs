/*
 * Exercises the game end to end through the Play base's helpers: each test starts the game, drives
 * it with Do command strings such as tap, wait, call and choose, then asserts on panels, game
 * state, saved data and the event lists recorded for GameAnalytics, Firebase, Facebook and Adjust.
 * The constructor clears those lists and the MoPub flags and closes any open file browser, so
 * every test begins from the same shared static state. ShortRounds and NextAd change state that
 * later actions read, so each is called before the game start or ad it is meant to affect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalraVo.TransportLayer;
using com.adjust.sdk;
using Facebook.Unity;
using Firebase.Analytics;
using GameAnalyticsSDK;
using RuntimeInspectorNamespace;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : Play
{
    const string Rewarded = "mopub-rewarded-1";

    public ServiceTests()
    {
        GameAnalytics.Sent.Clear();
        FirebaseAnalytics.Sent.Clear();
        FB.Sent.Clear();
        Adjust.Sent.Clear();
        // The chained assignment clears both flags, so a flag left set by an earlier test cannot
        // carry into this test's first ad.
        MoPub.FailNextAd = MoPub.SkipNextAd = false;
        // A dialog left open by a config test is cancelled so that this test's choose or cancel
        // commands meet a fresh dialog.
        if (FileBrowser.IsOpen)
            FileBrowser.Cancel();
    }

    // Rounds end a few seconds after their countdown: the remote values the first StartGame applies.
    static void ShortRounds(float seconds = 2f)
    {
        // Every level's round time and all three mode round times get the same value, so whichever
        // mode a test starts ends after the same number of seconds.
        foreach (GameManager.LevelConfig level in GameManager.remoteConfigManager.levelConfigData.levelConfigList)
            level.roundTime = seconds;
        RemoteGameConfig.Data data = GameManager.remoteConfigManager.gameConfigData;
        data.oneLevelModeRoundTime = data.freeModeRoundTime = data.versusModeRoundTime = seconds;
    }

    /// <summary>
    /// Built from the player's current name each time it is read, and used by call commands once a
    /// round is running.
    /// </summary>
    static string PlayerPath => "Player/" + Game.player.name;

    /// <summary>
    /// Maps an outcome onto the two flags: ERROR sets only FailNextAd, CLOSE sets only SkipNextAd,
    /// and REWARD leaves both cleared.
    /// </summary>
    static void NextAd(AdResult outcome)
    {
        MoPub.FailNextAd = outcome == AdResult.ERROR;
        MoPub.SkipNextAd = outcome == AdResult.CLOSE;
    }

    // ---- jobs ----

    [Fact]
    public void ButtonPlayerLevelAndTutorialEventsReachAnalyticsAndAdjust()
    {
        Start();
        // After 20 seconds of tutorial the skip button is tapped, which must produce both the skip
        // design event and Adjust's tutor1 event.
        Do("type NameInputField Ann", "tap FirstPanel/PlayButton", "wait 20", "tap SkipTutorialButton");

        // One button press is expected in all three sinks: a design event name for GameAnalytics
        // and a ui_button event with panel and button parameters for Firebase and Facebook.
        Assert.Contains("design UI_Button_FirstMenu_Play", GameAnalytics.Sent);
        Assert.Contains("event ui_button (panel=FirstMenu, button=Play)", FirebaseAnalytics.Sent);
        Assert.Contains("event ui_button (panel=FirstMenu, button=Play)", FB.Sent);
        Assert.Contains("design GD_Player_Tutorial_Skipped", GameAnalytics.Sent);
        Assert.Contains("event gd_player (subject=Tutorial, action=Skipped)", FB.Sent);
        Assert.Contains("event tutor1", Adjust.Sent);

        Restart();
        // The restart reaches the main panel, and starting the first elimination level fires the
        // level1 events with a level,1 callback for Adjust.
        Do("tap MainPanel/PlayButton", "tap EliminationButton", "wait 3");
        Assert.Contains("event gd_player (subject=Level1)", FirebaseAnalytics.Sent);
        Assert.Contains("event level1 callback=level,1", Adjust.Sent);
    }

    [Fact]
    public void AdsShowAroundEliminationRoundsAndAFailedRewardedAdTakesTheFailureBranch()
    {
        Start(afterTutorial: true);
        ShortRounds();
        // With two-second rounds set, the banner must already be showing 8.5 seconds after start.
        Do("wait 8.5");
        Assert.True(TransportLayer.AdManager.IsBannerShown("mopub-banner-1"));

        Do("tap MainPanel/PlayButton", "tap EliminationButton", "wait 3");
        // Adding 300 eat score and then waiting past the two-second round leaves the TimeOut panel
        // as the current screen.
        Do("call " + PlayerPath + " AddEatScore 300", "wait 3");
        Assert.Equal(Panel.Type.TimeOut, Current);
        // Going to the next level shows an interstitial first, as the recorded CLOSE event
        // confirms, and then play resumes on level 2.
        Do("tap NextLevelButton");
        Assert.Contains("design AD_INT_SHOW_CLOSE_MoPub", GameAnalytics.Sent);
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal(2, Game.currentLevelCount);

        // After the rate popup is closed, failad arms a failing rewarded ad before the claim; the
        // error event, level 3 and a badge list of only index 0 show the failure branch ran.
        Do("wait 8", "tap RatePanel/CloseButton", "failad", "tap ClaimBadgeButton");
        Assert.Contains("design AD_REW_SHOW_ERROR_MoPub", GameAnalytics.Sent);
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal(3, Game.currentLevelCount);
        Assert.Equal(new[] { 0 }, Save.unlockedBadgeIndexList);

        Do("wait 5");
        // Giving up passes through LockUI for about a second before Main returns, and this exit
        // accounts for the second interstitial.
        Do("tap GiveUpButton");
        Assert.Equal(Panel.Type.LockUI, Top);
        Do("wait 1.2");
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal(2, Save.interstitialCount);
        // Only ad-related Adjust events are compared, in order: interstitial, rewarded, the ad
        // goal event, then the second interstitial; level1 events are filtered out.
        Assert.Equal(new[] { "event inter1 callback=mediation,mopub", "event rewar1 callback=mediation,mopub",
            "event adgoal3 callback=ad_goal_points,3", "event inter1 callback=mediation,mopub" },
            Adjust.Sent.Where(e => e.StartsWith("event ") && !e.StartsWith("event level1")));
    }

    [Fact]
    public void ConfigToolSavesLoadsAndRestoresTheLiveConfig()
    {
        Start(afterTutorial: true);
        Do("tap ShowConfigButton", "tap ConfigsButton");
        // Assert.Same shows the inspector holds the live gameConfig object itself, so edits made
        // in it act on the running game.
        Assert.Same(Game.gameConfig, Get<RuntimeInspector>("RuntimeInspector").InspectedObject);
        Assert.Contains("respawnCooldown=3", Get<RuntimeInspector>("RuntimeInspector").Fields);

        GameManager before = Game;
        Do("tap SaveConfigsButton", "choose easy");
        // Choosing the name easy is expected to write easy.txt, put a different GameManager
        // instance in place and hide the runtime panels.
        string file = Path.Combine(Application.persistentDataPath, "easy.txt");
        Assert.True(File.Exists(file));
        Assert.NotSame(before, Game);
        Assert.False(Program.Find("RuntimePanels").activeSelf);

        string json = File.ReadAllText(file);
        // respawnCooldown is rewritten everywhere, but firstSpeed only at its first match, which
        // is level 0, as the assertion after loading checks.
        json = Regex.Replace(json, "\"respawnCooldown\":[0-9.]+", "\"respawnCooldown\":5");
        json = new Regex("\"firstSpeed\":[0-9.]+").Replace(json, "\"firstSpeed\":12", 1);
        json = json.Replace("\"isActiveRateMainMenu\":true", "\"isActiveRateMainMenu\":false");
        File.WriteAllText(file, json);
        Do("tap ShowConfigButton", "tap LoadConfigsButton", "choose easy.txt");
        Assert.Equal(5f, Game.gameConfig.respawnCooldown);
        Assert.Equal(12f, Game.gameConfig.levels[0].firstSpeed);
        Assert.False(Game.gameConfig.isActiveRateMainMenu);
        Do("tap MainPanel/PlayButton", "tap EliminationButton");
        // The respawn timer text shows the loaded cooldown of 5 once an elimination game starts.
        Assert.Equal("5", Text("RespawnTimerText"));

        Restart();
        // After the restart the cooldown is back at its value of 3.
        Assert.Equal(3f, Game.gameConfig.respawnCooldown);

        // LoadValue 4 sets the current value while the default text stays 2.5, and the Default
        // button later copies 2.5 into the input field.
        Do("tap ShowConfigButton", "call ConfigValue SetDefaultValue 2.5", "call ConfigValue LoadValue 4");
        Assert.Equal("2.5", Text("ConfigValue/DefaultValueText"));
        Assert.Equal(4f, Get<ConfigValue>("ConfigValue").GetValue());
        Do("tap ConfigValue/DefaultButton");
        Assert.Equal("2.5", Get<InputField>("ConfigValue/Input").text);
    }

    [Fact]
    public void SocialPagesOpenTheAppLinkThenTheWebPageUnlessTheAppPaused()
    {
        var urls = new List<string>();
        // URLs are read from log messages carrying the OpenURL prefix; the handler is removed in
        // finally so it cannot collect messages from other tests.
        Application.LogCallback onLog = (message, stack, type) =>
        {
            if (message.StartsWith("Application.OpenURL: "))
                urls.Add(message.Substring("Application.OpenURL: ".Length));
        };
        Application.logMessageReceived += onLog;
        try
        {
            Start(afterTutorial: true);
            // Two calls in a row record a single app URL; one second later the web address follows
            // as the fallback.
            Do("call Utils OpenFacebookPage", "call Utils OpenFacebookPage");
            Assert.Equal(new[] { "fb://page/100000000000000" }, urls);
            Do("wait 1");
            Assert.Equal("https://www.facebook.com/examplestudio/", urls.Last());

            urls.Clear();
            Do("call Utils OpenTwitterPage");
            // Pausing and resuming right after the Twitter call leaves it with only its app URL,
            // while Instagram with no pause gets both app and web URLs, and YouTube records only
            // its web address.
            Host.Pause(true);
            Host.Pause(false);
            Do("wait 1", "call Utils OpenInstagramPage", "wait 1", "call Utils OpenYoutubePage", "wait 1");
            Assert.Equal(new[] { "twitter://user?screen_name=examplestudio", "instagram://user?username=examplestudio",
                "https://www.instagram.com/examplestudio", "http://www.youtube.com/examplestudio" }, urls);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
        }
    }

    [Theory]
    [InlineData("Elimination", "EliminationButton")]
    [InlineData("Classic", "ClassicButton")]
    [InlineData("SoloRun", "SoloRunButton")]
    [InlineData("NextLevel", "NextLevelButton")]
    public void WebStartStartsTheSameModeAsItsButton(string mode, string button)
    {
        Start(afterTutorial: true);
        // Each mode is started once by its button and once by a StartGame call after a restart;
        // both paths must yield the same game type, snake count, level and top panel.
        var byButton = StartMode(mode, "tap " + button);
        Restart();
        Assert.Equal(byButton, StartMode(mode, "call GameManager StartGame " + mode));
        Assert.Equal(GameManager.GameState.GAME, Game.gameState);
    }

    (GameManager.GameType, int, int, Panel.Type) StartMode(string mode, string command)
    {
        // With five-second rounds, the 9-second wait after scoring lets the first elimination
        // round reach TimeOut before NextLevel is tried.
        ShortRounds(5f);
        if (mode == "NextLevel")
        {
            Do("tap MainPanel/PlayButton", "tap EliminationButton", "wait 3");
            Do("call " + PlayerPath + " AddEatScore 300", "wait 9");
            Assert.Equal(Panel.Type.TimeOut, Current);
        }
        else if (command.StartsWith("tap"))
            Do("tap MainPanel/PlayButton");
        Do(command, "wait 3");
        // Tuples compare by value, which is what the Assert.Equal in
        // WebStartStartsTheSameModeAsItsButton relies on.
        return (Game.gameType, Game.snakeList.Count, Game.currentLevelCount, Top);
    }

    [Fact]
    public void FpsCounterShowsItsFiguresAndMainPanelFitsTheSafeArea()
    {
        Start();
        SaveManager.Instance.FinishTutorial();
        Host.Quit();
        Host.Reset();
        // The safe area is set before the scene is registered again, so the main panel is laid out
        // with it: y 96 and height 1728 give anchors 96/1920 = 0.05 and 1824/1920 = 0.95, which
        // implies a 1920-pixel tall screen.
        Screen.SetSafeArea(new Rect(0f, 96f, 1080f, 1728f));
        Host.RegisterScene(Scene.Build);
        Host.Run(0.1f);

        var panel = (RectTransform)UIManager.Instance.mainPanel.transform;
        Assert.Equal(new Vector2(0f, 0.05f), panel.anchorMin);
        Assert.Equal(new Vector2(1f, 0.95f), panel.anchorMax);

        Do("tap ShowConfigButton", "wait 1");
        // Frames of 20 ms must read as 50 fps on both the average line and the end of the frame
        // line.
        Assert.StartsWith("Avg: 20.0 ms (50 fps)\nFrame: ", Text("FPSCounter"));
        Assert.EndsWith("ms (50 fps)", Text("FPSCounter"));
    }

    // ---- rules ----

    [Fact]
    public void EventNamesSentByKeyAreDistinctAndFitFirebasesFortyCharacters()
    {
        // Every public static field of AnalyticsKeys is read as a string; each must be 1 to 40
        // characters, Firebase's limit for event names, and no two may be equal.
        string[] names = typeof(AnalyticUtility.AnalyticsKeys).GetFields().Select(f => (string)f.GetValue(null)).ToArray();
        Assert.All(names, name => Assert.InRange(name.Length, 1, 40));
        Assert.Equal(names.Length, names.Distinct().Count());
    }

    [Theory]
    [InlineData("revive", AdResult.REWARD)]
    [InlineData("revive", AdResult.CLOSE)]
    [InlineData("freeModeRevive", AdResult.REWARD)]
    [InlineData("freeModeRevive", AdResult.ERROR)]
    [InlineData("claimBadge", AdResult.REWARD)]
    [InlineData("claimBadge", AdResult.CLOSE)]
    [InlineData("startBigger", AdResult.REWARD)]
    [InlineData("startBigger", AdResult.CLOSE)]
    [InlineData("trySkin", AdResult.REWARD)]
    [InlineData("trySkin", AdResult.ERROR)]
    [InlineData("watchAdSkin", AdResult.REWARD)]
    [InlineData("watchAdSkin", AdResult.CLOSE)]
    [InlineData("offerSkin", AdResult.REWARD)]
    [InlineData("offerSkin", AdResult.ERROR)]
    public void RewardedAdOutcomeTakesTheRewardOrFailureBranchOfItsSource(string from, AdResult outcome)
    {
        Start(afterTutorial: true);
        ShortRounds();
        // An offer gap of 1 is what the offerSkin case expects, letting the OfferSkin panel appear
        // after a single solo round.
        GameManager.remoteConfigManager.gameConfigData.soloAndClassicModeSpecialOfferGap = 1;
        Do("wait 3.1");
        bool rewarded = outcome == AdResult.REWARD;
        switch (from)
        {
            case "revive":
            case "freeModeRevive":
                Do("tap MainPanel/PlayButton", from == "revive" ? "tap EliminationButton" : "tap SoloRunButton", "wait 3");
                // Giving every AI 50 eat score before the round ends brings up the Revive panel
                // for the player.
                foreach (Snake ai in Game.snakeList.Where(snake => snake != Game.player))
                    ai.AddEatScore(50);
                Do("wait 3");
                Assert.Equal(Panel.Type.Revive, Top);
                NextAd(outcome);
                Do("tap RevivePanel/OkButton", "wait 0.1");
                Assert.Equal(rewarded ? Panel.Type.Game : Panel.Type.TimeOut, Top);
                if (rewarded)
                    Assert.True(from == "revive" ? Game.currentLevelCount == 2 : Game.roundTimer > 5f);
                break;
            case "claimBadge":
                Do("tap MainPanel/PlayButton", "tap EliminationButton", "wait 3");
                Do("call " + PlayerPath + " AddEatScore 300", "wait 6");
                NextAd(outcome);
                Do("tap ClaimBadgeButton", "wait 0.1");
                // A rewarded claim equips badge 1 and stays on level 1; a failed or closed ad
                // leaves badge 0 and moves to level 2.
                Assert.Equal(rewarded ? 1 : 0, Save.equippedBadgeIndex);
                Assert.Equal(rewarded ? 1 : 2, Game.currentLevelCount);
                break;
            case "offerSkin":
                Do("tap MainPanel/PlayButton", "tap SoloRunButton", "wait 8", "tap RevivePanel/ExitButton", "wait 3");
                Assert.Equal(Panel.Type.OfferSkin, Top);
                ShowRewardedAd(from, outcome);
                // The skin in lastOfferSkin is unlocked only on reward; otherwise the flow falls
                // back to TimeOut.
                Assert.Equal(rewarded ? Panel.Type.SkinUnlock : Panel.Type.TimeOut, Top);
                Assert.Equal(!rewarded, SaveManager.Instance.GetSkinIsLocked(Game.lastOfferSkin.UUID));
                break;
            case "startBigger":
                UIManager.Instance.ShowPanel(Panel.Type.Empty);
                ShowRewardedAd(from, outcome);
                // Starting from the Empty panel, a reward opens mode selection with
                // isStartBiggerReady set, and any other outcome returns to Main.
                Assert.Equal(rewarded ? Panel.Type.SelectMode : Panel.Type.Main, Top);
                Assert.Equal(rewarded, Game.isStartBiggerReady);
                break;
            default:
                // Swipe 1 or 7 lands on the skin each source needs; only a rewarded trySkin enters
                // try-skin play, and only a rewarded watchAdSkin adds one view to the watchad
                // skin.
                Do("tap MainPanel/ChangeSkinButton", from == "trySkin" ? "swipe 1" : "swipe 7");
                Game.trySkin = UIManager.Instance.skinsPanel.lastViewedSkin; // set by the original Try button, not by this port's
                ShowRewardedAd(from, outcome);
                Assert.Equal(rewarded && from == "trySkin" ? Panel.Type.Game : Panel.Type.Main, Top);
                Assert.Equal(rewarded && from == "trySkin", Game.isInTrySkinMode);
                Assert.Equal(rewarded && from == "watchAdSkin" ? 1 : 0, SaveManager.Instance.GetSkinWatchAdCount("watchad"));
                break;
        }
        // The outcome name is built into the rewarded-ad event, so ERROR expects
        // AD_REW_SHOW_ERROR_MoPub.
        Assert.Contains("design AD_REW_SHOW_" + outcome + "_MoPub", GameAnalytics.Sent);
    }

    /// <summary>
    /// Arms the outcome, shows the rewarded ad directly with the source name, then waits a tenth of
    /// a second for the result to apply.
    /// </summary>
    void ShowRewardedAd(string from, AdResult outcome)
    {
        NextAd(outcome);
        AdUtility.ShowRewardedAd(Rewarded, from);
        Do("wait 0.1");
    }

    [Fact]
    public void BackStackReturnsThroughScreensAndPopupsAndDropsRemovedPanels()
    {
        Start(afterTutorial: true);
        UIManager ui = UIManager.Instance;
        ui.ShowPanel(Panel.Type.Skins);
        // Passing true stacks Revive over Skins: Revive is on top while Skins stays current and
        // active.
        ui.ShowPanel(Panel.Type.Revive, true);
        Assert.Equal(Panel.Type.Revive, Top);
        Assert.Equal(Panel.Type.Skins, Current);
        Assert.True(ui.skinsPanel.gameObject.activeSelf);

        // Rate shown without the flag still leaves Skins current, and it hides Revive.
        ui.ShowPanel(Panel.Type.Rate);
        Assert.Equal(Panel.Type.Skins, Current);
        Assert.False(ui.revivePanel.gameObject.activeSelf);

        ui.ShowPanel(Panel.Type.SelectMode);
        Assert.Equal(Panel.Type.SelectMode, Current);
        Assert.False(ui.ratePanel.gameObject.activeSelf);
        // Once Revive is removed from the history, going back skips it: Rate, then Skins with
        // SelectMode and Rate deactivated, then Main.
        ui.RemoveFromPreviousPanels(Panel.Type.Revive);
        Assert.Equal(Panel.Type.Rate, ui.ReturnToPreviousPanel());
        Assert.Equal(Panel.Type.Skins, ui.ReturnToPreviousPanel());
        Assert.Equal(Panel.Type.Skins, Current);
        Assert.False(ui.ratePanel.gameObject.activeSelf);
        Assert.False(ui.selectModePanel.gameObject.activeSelf);
        Assert.Equal(Panel.Type.Main, ui.ReturnToPreviousPanel());

        // Shown with the third argument set, Skins leaves nothing to go back to, so
        // ReturnToPreviousPanel gives None and Skins stays on top.
        ui.ShowPanel(Panel.Type.Skins, false, true);
        Assert.Equal(Panel.Type.None, ui.ReturnToPreviousPanel());
        Assert.Equal(Panel.Type.Skins, Top);
    }

    [Fact]
    public void SaveIsStoredEncryptedAndSurvivesARestart()
    {
        Start(afterTutorial: true);
        Do("tap MainPanel/SettingsButton", "tap VibrationToggle");
        SaveManager.Instance.AddCoinsToTotalCoins(120);
        string stored = PlayerPrefs.GetString("save");
        // The stored string must not hold a plain field name, and decrypting it must give exactly
        // the serialized in-memory save.
        Assert.DoesNotContain("isActiveVibration", stored);
        Assert.Equal(Helper.Serialize(Save), Helper.Decrypt(stored));

        Restart();
        Assert.True(Save.isTutorialFinished);
        Assert.False(Save.isActiveVibration);
        Assert.Equal(120, Save.totalCoins);
        // The coin text shows the restored total straight after the restart.
        Assert.Equal("120", Text("MainPanel/CoinText"));
    }

    [Fact]
    public void RemoteSettingsAreDecryptedAndEmptyOnesKeepTheLastValues()
    {
        Start(afterTutorial: true);
        RemoteConfigManager remote = GameManager.remoteConfigManager;
        // These are the values in place before any override: 5 players in one-level mode and 4, 3,
        // 2 across the levels.
        Assert.Equal(5, remote.gameConfigData.oneLevelModePlayerCount);
        Assert.Equal(new[] { 4, 3, 2 }, remote.levelConfigData.levelConfigList.Select(l => l.playerCount));

        remote.GameConfigEncryptedString = Helper.Encrypt(JsonUtility.ToJson(new RemoteGameConfig.Data { oneLevelModePlayerCount = 3 }));
        // The empty string assigned after a real one leaves the earlier decrypted config in place,
        // which is why Classic starts with 3 snakes.
        remote.GameConfigEncryptedString = "";
        remote.AdGoalParametersConfigEncryptedString = Helper.Encrypt("{\"adGoalPoints\":[1],\"adGoalEventTokens\":[\"first\"]}");
        Do("tap MainPanel/PlayButton", "tap ClassicButton");
        Assert.Equal(3, Game.snakeList.Count);
        Assert.Equal(new[] { 1 }, Game.appTrackingAdGoalParameters.adGoalPoints);
    }

    [Fact]
    public void ConfigFileIsOnlyAppliedWhileTheLoadedFlagIsSet()
    {
        Start(afterTutorial: true);
        GameManager before = Game;
        // Cancelling the save dialog keeps the same GameManager and leaves the IsLoadedConfig flag
        // at 0.
        Do("tap ShowConfigButton", "tap SaveConfigsButton", "cancel");
        Assert.Same(before, Game);
        Assert.Equal(0, PlayerPrefs.GetInt("IsLoadedConfig", 0));

        Do("tap SaveConfigsButton", "choose hard.txt");
        string file = Path.Combine(Application.persistentDataPath, "hard.txt");
        Assert.NotSame(before, Game);
        Assert.True(File.Exists(file));
        // A name already ending in .txt is not given a second extension.
        Assert.False(File.Exists(file + ".txt"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsLoadedConfig", 0));

        File.WriteAllText(file, File.ReadAllText(file).Replace("\"respawnCooldown\":3", "\"respawnCooldown\":7"));
        // The file is edited to a cooldown of 7, but LoadDefaults gives 3 and clears the flag, so
        // the edited file is not applied.
        Do("tap ShowConfigButton", "tap LoadDefaultsButton");
        Assert.Equal(3f, Game.gameConfig.respawnCooldown);
        Assert.Equal(0, PlayerPrefs.GetInt("IsLoadedConfig", 0));
    }
}

/*
 * Plays whole rounds of the Elimination, SoloRun and Classic modes through the typed commands of
 * Play, then checks panels, UI texts, coins and the saved state. Each test calls Begin first, then
 * moves time forward with "wait" commands. It decides placement either by giving the player eat
 * score through "call" or by feeding every rival with FeedRivals. The asserts depend on the timing
 * of those waits: the 3 s countdown, the shortened round time and the delays before panels and
 * buttons appear. A change to any of these timings on the game side shifts every wait below.
 */
using System;
using System.Linq;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

public class ModeTests : Play
{
    // After the tutorial, with rounds cut to a few seconds in the remote config the game copies on its
    // first start: names the player Ann and picks the mode on Select Mode (the countdown then runs 3 s).
    void Begin(string modeButton, float roundTime = 4f)
    {
        Start(afterTutorial: true);
        var remote = GameManager.remoteConfigManager;
        // Every level gets the same time, so with the default of 4 an Elimination level ends on
        // "wait 3" for the countdown followed by "wait 4".
        foreach (GameManager.LevelConfig level in remote.levelConfigData.levelConfigList)
            level.roundTime = roundTime;
        // The Versus, Classic and SoloRun round times are set too. So is the SoloRun extra time
        // given after an ad, so a revived SoloRun also ends after "wait 3" then "wait 4".
        remote.gameConfigData.versusModeRoundTime = roundTime;
        remote.gameConfigData.oneLevelModeRoundTime = roundTime;
        remote.gameConfigData.freeModeRoundTime = roundTime;
        remote.gameConfigData.freeModeExtraTime = roundTime;
        // The mode name gets "Button" appended: Begin("Classic") taps ClassicButton.
        Do("type MainPanel/NameInputField Ann", "tap MainPanel/PlayButton", "tap " + modeButton + "Button");
    }

    // The AI snakes may share a name, which `call` cannot tell apart: they are fed directly.
    void FeedRivals()
    {
        // Each living rival gets 10 points. The player still has 0, so the player ends last. The
        // ToList makes a snapshot before any score changes.
        foreach (Snake rival in Game.snakeList.Where(s => s != Game.player && !s.isDead).ToList())
            rival.AddEatScore(10);
        // Runs 0.1 s of frames, the same as Do runs after each command, so the new scores are
        // processed before the next step.
        Host.Run(0.1f);
    }

    /// <summary>
    /// Lets an InlineData row carry a command sequence as one string split on '|'. Empty pieces are
    /// dropped, so a doubled or trailing separator adds no empty command.
    /// </summary>
    void DoAll(string commands) => Do(commands.Split('|', StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// Uses activeInHierarchy, so a button that is active itself but sits under a hidden parent
    /// counts as not shown.
    /// </summary>
    static bool Shown(string path) => Program.Find(path).activeInHierarchy;

    [Fact]
    public void EliminationPlaysItsLevelsWithFewerSnakesThenTheHeadToHeadAndCountsTheWin()
    {
        Begin("Elimination");
        // Right after the mode is picked, the countdown shows its first value.
        Assert.Equal("3", Text("GamePanel/RespawnTimerText"));
        Assert.Equal(Game.gameConfig.levelConfigList[0].playerCount, Game.snakeList.Count);

        // 300 points puts the player first. The 4 s wait outlasts the 4 s round that starts when
        // the countdown ends.
        Do("wait 3", "call Ann AddEatScore 300", "wait 4");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("关卡 1", Text("TimeOutPanel/BannerLevelText"));
        Assert.Equal("完成!", Text("TimeOutPanel/CompletedText"));
        // 200 coins is what first place in an Elimination level gives with ads ready, as the first
        // row of LevelCoinsFollowModeAndPlacementAndAreAddedOnce also expects.
        Assert.Equal(200, Save.totalCoins);
        Do("wait 3");
        Assert.Equal("Ann", Text("Position1/LevelCompletedLeaderboardItem(Clone)/NameText"));

        Do("tap NextLevelButton", "wait 3");
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal(Game.gameConfig.levelConfigList[1].playerCount, Game.snakeList.Count);
        // After the second level a rate popup appears. It has to be closed before NextLevelButton
        // can be tapped, which is why there is a second "wait 4".
        Do("call Ann AddEatScore 300", "wait 4", "wait 4", "tap RatePanel/CloseButton", "wait 2", "tap NextLevelButton", "wait 3");
        Assert.Equal(Game.gameConfig.levelConfigList[2].playerCount, Game.snakeList.Count);
        // After the third level a skin unlock popup comes first. Its OK button leads on to the
        // head-to-head prompt.
        Do("call Ann AddEatScore 300", "wait 4", "wait 3", "tap SkinUnlockPanel/OkButton", "wait 2");
        Assert.Equal("下一场决斗", Text("NextLevelText"));

        Do("tap NextLevelButton");
        Assert.Equal(Panel.Type.Versus, Top);
        Assert.Equal("Ann", Text("VersusPanel/TopInfoNameText"));
        // The Versus intro and the countdown take 6 s before the two-snake round is running.
        Do("wait 6");
        Assert.Equal(2, Game.snakeList.Count);
        Do("call Ann AddEatScore 3000", "wait 4");
        // Checked with Current rather than Top, so this passes even if a popup sits above the
        // TimeOut panel.
        Assert.Equal(Panel.Type.TimeOut, Current);
        Assert.Equal("胜利!", Text("TimeOutPanel/CompletedText"));
        Assert.Equal(1, Save.totalWinsCount);
    }

    [Fact]
    public void ReviveOkPlaysARewardedAdAndTheEliminatedPlayerGoesOnToTheNextLevel()
    {
        Begin("Elimination");
        Do("wait 3");
        // Starving the player makes them last of the first level's snakes, which is placement 4
        // here.
        FeedRivals();
        Do("wait 4");
        Assert.Equal(Panel.Type.Revive, Top);
        Assert.Equal(4, Game.playerPlacement);

        // The test waits half a second after the Revive panel opens before tapping its OK button.
        Do("wait 0.5", "tap RevivePanel/OkButton");
        // A rewarded count of 1 shows that the revive went through an ad.
        Assert.Equal(1, Save.rewardedCount);
        Assert.Equal(Panel.Type.Game, Top);
        // Even though the player was eliminated, the revive moves them on to level 2 instead of
        // replaying level 1. No coins are paid for the lost level.
        Assert.Equal(2, Game.currentLevelCount);
        Assert.Equal(Game.gameConfig.levelConfigList[1].playerCount, Game.snakeList.Count);
        Assert.Equal(0, Save.totalCoins);
    }

    [Fact]
    public void SoloRunShowsThePercentageEatenGivesExtraTimeForAnAdAndSavesTheBest()
    {
        Begin("SoloRun");
        Assert.Equal(GameManager.GameType.FREE_MODE, Game.gameType);
        Do("wait 3", "call Ann AddEatScore 10", "wait 0.5");
        // 10 eaten points shows as "%10.0": a percent sign first, then one decimal place.
        Assert.Equal("%10.0", Text("GamePanel/PercentageText"));

        Do("wait 4");
        // In SoloRun the end of the round opens the Revive panel as an extra-time offer, and it
        // shows the completion reached so far.
        Assert.Equal(Panel.Type.Revive, Top);
        Assert.Equal("%10.0", Text("RevivePanel/CompletionText"));
        Do("wait 0.5", "tap RevivePanel/OkButton");
        Assert.Equal(Panel.Type.Game, Top);
        // The extra time continues the same run, so the percentage adds up from 10 to 20.
        Do("wait 3", "call Ann AddEatScore 10", "wait 4");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("%20.0", Text("TimeOutPanel/BannerLevelText"));
        Assert.Equal("已破坏!", Text("TimeOutPanel/CompletedText"));
        Assert.Equal(20f, Save.bestFreeModePercentage);

        // Retry starts a new run. It begins paused with the percentage reset and adds one to the
        // SoloRun play count.
        Do("wait 3", "tap RetryButton");
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal(GameManager.GameState.PAUSED, Game.gameState);
        Assert.Equal(0f, Game.player.totalFreeModePercentage);
        Assert.Equal(2, Save.playCountForSoloMode);
    }

    // Steers as a player does through the round: a loop as wide as the snake's body allows around the
    // nearby spot with the most objects left, then the next.
    void SteerLoopsAroundObjects()
    {
        Vector3 centre = Vector3.zero;
        float radius = 0f;
        int count = 0;
        Vector3[] left;
        // Stops when the round leaves GAME or no uneaten targets remain. Each pass sends one steer
        // command, which runs 0.1 s of frames.
        while (Game.gameState == GameManager.GameState.GAME && (left = Game.GetCurrentLevel().targetArray.Where(t => !t.isEaten).Select(t => t.transform.position).ToArray()).Length > 0)
        {
            Vector3 head = Game.player.transform.position;
            // Picks a new centre on the first pass, or when fewer targets remain inside the circle
            // than when it was chosen, meaning some were eaten.
            if (count == 0 || left.Count(p => Vector3.Distance(p, centre) < radius) < count)
            {
                // The radius follows body length and is clamped: 45 parts gives 5, while 10 parts
                // gives 2.8.
                radius = Mathf.Clamp(Game.player.bodyParts.Count / 9f, 2.8f, 9f);
                // Scores each remaining target as a candidate centre: its neighbours within radius
                // minus 1, less 0.15 per unit of distance from the head. For example, 6 neighbours
                // at 10 units away scores 4.5.
                centre = left.OrderByDescending(c => left.Count(p => Vector3.Distance(p, c) < radius - 1f) - 0.15f * Vector3.Distance(c, head)).First();
                count = left.Count(p => Vector3.Distance(p, centre) < radius);
            }
            Vector3 to = centre - head;
            // Flattens the vector onto the ground plane, so height differences do not affect the
            // steering.
            to.y = 0f;
            // The tangent is the radial direction turned a quarter turn in the xz plane: radial
            // (1,0,0) gives tangent (0,0,1).
            Vector3 radial = to.normalized, tangent = new Vector3(-radial.z, 0f, radial.x);
            // Beyond twice the radius the snake heads straight for the centre. Closer in, it
            // circles and is pulled back toward the radius. At distance 5 with radius 4 the steer
            // is the tangent plus 0.8 times the radial direction; at distance 3 it is the tangent
            // minus 0.8 times the radial direction.
            Vector3 steer = to.magnitude > 2f * radius ? radial : tangent + radial * (to.magnitude - radius) * 0.8f;
            // Invariant formatting keeps '.' as the decimal separator whatever the machine's
            // culture, so the command parses.
            Do(FormattableString.Invariant($"steer {steer.x} {steer.z}"));
        }
    }

    [Fact]
    public void ClassicFirstPlaceByLoopsCountsAClassicWinAndEarnsTheBadgeOffer()
    {
        // 30 s rounds leave time for the looping to build a first place.
        Begin("Classic", 30f);
        Assert.Equal(Game.gameConfig.oneLevelModePlayerCount, Game.snakeList.Count);
        Do("wait 3");
        SteerLoopsAroundObjects();
        // Waits out whatever round time is left, plus one second, so the round is sure to have
        // ended.
        Do(FormattableString.Invariant($"wait {Game.roundTimer + 1f}"));
        Assert.Equal(Panel.Type.TimeOut, Current);
        Assert.Equal("1名", Text("TimeOutPanel/BannerLevelText"));
        Assert.Equal(1, Save.totalWinsInClassicMode);
        // First place in Classic pays 300 coins.
        Assert.Equal(300, Save.totalCoins);

        Do("wait 3");
        Assert.Equal("Crowned", Text("SkinUnlockPanel/SkinTitleText"));
        Do("tap SkinUnlockPanel/OkButton", "wait 2");
        // Winning the round also offers a badge through ClaimBadgeButton once the skin popup is
        // closed.
        Assert.True(Shown("ClaimBadgeButton"));
        Assert.Equal("Hunter 徽章", Text("ClaimBadgeButton/BadgeNameText"));
    }

    [Fact]
    public void ClaimBadgePlaysARewardedAdUnlocksAndEquipsTheBadgeAndUnlocksTheBadgeSkin()
    {
        Begin("Elimination");
        // The second "wait 3" after the round end is what brings up ClaimBadgeButton.
        Do("wait 3", "call Ann AddEatScore 300", "wait 4", "wait 3");
        Assert.True(Shown("ClaimBadgeButton"));

        Do("tap ClaimBadgeButton");
        // Claiming unlocks badge 1 and equips it, then a skin unlock panel follows.
        Assert.Contains(1, Save.unlockedBadgeIndexList);
        Assert.Equal(1, Save.equippedBadgeIndex);
        Assert.Equal(Panel.Type.SkinUnlock, Top);
        Assert.Equal("Collector", Text("SkinUnlockPanel/SkinTitleText"));

        Do("wait 0.5", "tap SkinUnlockPanel/OkButton");
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal(2, Game.currentLevelCount);
        // The claim adds no coins on top of the 200 for the level.
        Assert.Equal(200, Save.totalCoins);
    }

    /// <summary>
    /// Rows: leading in Elimination with ads ready pays 200 and offers the badge. Last in
    /// Elimination with ads off pays 100 and offers no badge. Not leading in Classic still pays 200
    /// with no badge.
    /// </summary>
    [Theory]
    [InlineData("Elimination", true, true, 200, true)]
    [InlineData("Elimination", false, false, 100, false)]
    [InlineData("Classic", false, true, 200, false)]
    public void LevelCoinsFollowModeAndPlacementAndAreAddedOnce(string mode, bool lead, bool adReady, int coins, bool badgeOffered)
    {
        Begin(mode);
        if (!adReady)
            TransportLayer.AdManager.SetMopubStatus(false);
        Do("wait 3");
        if (lead) Do("call Ann AddEatScore 300"); else FeedRivals();
        Do("wait 4");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal(coins, Save.totalCoins);
        // The gained-coins text starts with the amount and a line break, e.g. "+200\n".
        Assert.StartsWith("+" + coins + "\n", Text("TimeOutPanel/GainedCoinText"));

        // After 7 more seconds the total is unchanged, showing the coins were added only once.
        Do("wait 7");
        Assert.Equal(coins, Save.totalCoins);
        Assert.Equal(coins.ToString(), Text("TimeOutPanel/CoinText"));
        Assert.Equal(badgeOffered, Shown("ClaimBadgeButton"));
        // None of these rows counts a Classic win.
        Assert.Equal(0, Save.totalWinsInClassicMode);
    }

    /// <summary>
    /// The three ways to a loss are: tapping Exit after 2.5 s, letting the revive countdown run out
    /// over 8.5 s, or an ad failing after OK.
    /// </summary>
    [Theory]
    [InlineData("wait 2.5|tap RevivePanel/ExitButton|wait 0.5")]
    [InlineData("wait 8.5")]
    [InlineData("wait 0.5|failad|tap RevivePanel/OkButton")]
    public void ReviveExitCountdownOrAFailedAdLeadsToTheTimeOutPanel(string commands)
    {
        Begin("Elimination");
        Do("wait 3");
        FeedRivals();
        Do("wait 4");
        Assert.Equal(Panel.Type.Revive, Top);

        DoAll(commands);
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("失败!", Text("TimeOutPanel/CompletedText"));
        // A lost run offers only the menu, not the next level, and the level count stays at 1.
        Assert.True(Shown("MenuButton"));
        Assert.False(Shown("NextLevelButton"));
        Assert.Equal(1, Game.currentLevelCount);
        Do("wait 5");
        // Once the panel settles, the last place pays 100 coins.
        Assert.Equal(100, Save.totalCoins);
    }

    [Fact]
    public void EliminationDropsOnlyTheLastPlaceAndOffersReviveOncePerRun()
    {
        Begin("Elimination");
        Snake[] rivals = Game.snakeList.Where(s => s != Game.player).ToArray();
        // The player's 100 beats only the unfed third rival, so the player is third of four and
        // goes through, because only last place is dropped.
        Do("wait 3", "call Ann AddEatScore 100", "call " + rivals[0].snakeName + " AddEatScore 300", "call " + rivals[1].snakeName + " AddEatScore 300", "wait 4");
        Assert.Equal(3, Game.playerPlacement);
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("完成!", Text("TimeOutPanel/CompletedText"));

        Do("wait 3", "tap NextLevelButton", "wait 3");
        FeedRivals();
        // The first elimination in this run uses the revive, which carries the player on to level
        // 3.
        Do("wait 4", "wait 0.5", "tap RevivePanel/OkButton", "wait 3");
        Assert.Equal(3, Game.currentLevelCount);
        // A second elimination in the same run offers no revive and goes straight to the failed
        // TimeOut panel.
        FeedRivals();
        Do("wait 4");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("失败!", Text("TimeOutPanel/CompletedText"));
    }

    [Theory]
    [InlineData("Elimination", true, "GiveUpButton")]
    [InlineData("Classic", false, "MenuButton")]
    public void GiveUpAndMenuGoBackToMainAfterAnInterstitial(string mode, bool lead, string button)
    {
        Begin(mode);
        Do("wait 3");
        if (lead) Do("call Ann AddEatScore 300"); else FeedRivals();
        Do("wait 4", "wait 3", "tap " + button);
        // LockUI stays on top while the interstitial ad plays. One second later the game is back
        // in the menu with its snakes cleared.
        Assert.Equal(Panel.Type.LockUI, Top);
        Assert.Equal(1, Save.interstitialCount);
        Do("wait 1");
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal(GameManager.GameState.MENU, Game.gameState);
        Assert.Empty(Game.snakeList);
    }

    [Fact]
    public void SoloKeepsTheBestPercentageAndAFailedExtraTimeAdEndsTheRun()
    {
        Begin("SoloRun");
        // Two eats give 20%. A failed extra-time ad after OK ends the run at that value.
        Do("wait 3", "call Ann AddEatScore 10", "call Ann AddEatScore 10", "wait 4", "wait 0.5", "failad", "tap RevivePanel/OkButton");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("%20.0", Text("TimeOutPanel/BannerLevelText"));

        // A second run reaches only 10% and is ended with Exit.
        Do("wait 3", "tap RetryButton", "wait 3", "call Ann AddEatScore 10", "wait 4", "wait 2.5", "tap RevivePanel/ExitButton", "wait 0.5");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.Equal("%10.0", Text("TimeOutPanel/BannerLevelText"));
        // The best percentage keeps the higher 20, while the last percentage records the 10 just
        // played.
        Assert.Equal(20f, Save.bestFreeModePercentage);
        Assert.Equal(10f, Save.lastFreeModePercentage);
    }

    [Theory]
    [InlineData(1, 300)]
    [InlineData(0, 200)]
    public void SoloEarnsTheExtraCoinsOnlyFromItsPercentageUp(int eaten, int coins)
    {
        Begin("SoloRun");
        // A single extra-coin threshold of 10%.
        Game.coinParameters.soloPercentageForExtraCoin = new[] { 10 };
        Do("wait 3");
        // One eat reaches 10%, meeting the threshold, so 300 coins are paid. With no eat the pay
        // is the base 200.
        for (int i = 0; i < eaten; i++)
            Do("call Ann AddEatScore 10");
        Do("wait 4", "wait 2.5", "tap RevivePanel/ExitButton", "wait 5");
        Assert.Equal(Panel.Type.TimeOut, UIManager.Instance.GetCurrentPanelType());
        Assert.Equal(coins, Save.totalCoins);
    }

    /// <summary>
    /// Rows: a failed ad on the claim still moves on to level 2 without advancing the quest.
    /// Tapping Next instead skips the offer and moves the quest index to 2. In Classic a failed
    /// claim returns to Main.
    /// </summary>
    [Theory]
    [InlineData("Elimination", "failad|tap ClaimBadgeButton", Panel.Type.Game, 1)]
    [InlineData("Elimination", "tap NextLevelButton", Panel.Type.Game, 2)]
    [InlineData("Classic", "tap SkinUnlockPanel/OkButton|wait 2|failad|tap ClaimBadgeButton|wait 1", Panel.Type.Main, 1)]
    public void AFailedOrPassedBadgeClaimUnlocksNoBadgeAndTheFlowGoesOn(string mode, string commands, Panel.Type next, int nextQuest)
    {
        Begin(mode);
        Do("wait 3", "call Ann AddEatScore 300", "wait 4", "wait 3");
        DoAll(commands);
        Assert.Equal(next, Top);
        // Only badge 0 stays unlocked in every case.
        Assert.Equal(new[] { 0 }, Save.unlockedBadgeIndexList);
        Assert.Equal(nextQuest, Save.nextBadgeQuestIndex);
    }
}

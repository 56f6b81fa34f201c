/*
 * Checks the game's underlying mechanics: the tutorial, loop eating, growth, speed boosts, AI
 * scoring, the leaderboard with its crowns, skulls and arrows, and target reset. Most tests start
 * past the tutorial, begin an Elimination or Classic round with StartRound, steer with "steer x
 * z", and score with a "call" of AddEatScore on a snake addressed by its parent's and its own
 * object name. Snakes are ranked by following Game.listedIds, and AI snakes are picked out as
 * those with an enemyBrain. Some tests change the game config or a brain's fields directly before
 * acting, so each change applies only from that test's round onward.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = GameManager.GameState;

public class PlayTests : Play
{
    // A square loop from the first Elimination spawn: it closes around the target ahead.
    static readonly string[] EliminationLoop =
    {
        "steer -1 0", "wait 0.1", "steer 0 -1", "wait 0.4", "steer 1 0", "wait 0.3", "steer 0 1", "wait 0.4", "steer -1 0", "wait 0.5",
    };

    /// <summary>
    /// Picks out the AI snakes as those carrying a brain; the player has none.
    /// </summary>
    static Snake[] AiSnakes => Game.snakeList.Where(s => s.enemyBrain != null).ToArray();
    /// <summary>
    /// Follows the leaderboard's id order. Single throws if an id matches no snake or several.
    /// </summary>
    static Snake[] Ranked => Game.listedIds.Select(id => Game.snakeList.Single(s => s.id == id)).ToArray();
    /// <summary>
    /// Addresses the snake by parent and object name, because AI snakes may share a display name.
    /// </summary>
    static string Eat(Snake snake, float score) => "call " + snake.transform.parent.name + "/" + snake.name + " AddEatScore " + score;

    /// <summary>
    /// The 3 s wait covers the countdown, so the round is in GAME when the test goes on.
    /// </summary>
    void StartRound(string modeButton = "EliminationButton")
    {
        Do("tap MainPanel/PlayButton", "tap " + modeButton, "wait 3");
        Assert.Equal(State.GAME, Game.gameState);
    }

    /// <summary>
    /// Finds the target the player ate by the eat material of the player's skin. Single requires
    /// exactly one such target.
    /// </summary>
    Target EatenByPlayer() => Game.GetCurrentLevel().targetArray.Single(t => t.isEaten && t.meshRenderer.sharedMaterial == Game.player.equippedSkin.properties.targetEatMaterial);

    // ---- the jobs ----

    [Fact]
    public void TutorialPausesForTheGhostThenTwoLoopsEatBothTargetsAndTheGameStarts()
    {
        Start();
        Do("type FirstPanel/NameInputField Ann", "tap FirstPanel/PlayButton", "wait 2");
        // Two seconds after Play, the tutorial pauses to show the ghost snake.
        Assert.Equal(State.PAUSED, Game.gameState);
        Assert.True(Game.tutorialLines.ghost.activeSelf);

        // Makes the ghost eat its target, which brings up the eat hint. A tap on the controls
        // resumes the tutorial.
        Do("call GhostSnake EatTargetWithGhost");
        Assert.True(Program.Find("TutorialEatText").activeInHierarchy);
        Do("tap TutorialControls", "wait 0.6");
        Assert.Equal(State.TUTORIAL, Game.gameState);

        // A square loop around the first target earns 10 points. The tutorial then pauses again,
        // with the second target as the current one.
        Do("steer 1 0", "wait 0.2", "steer 0 1", "wait 0.65", "steer -1 0", "wait 0.5", "steer 0 -1", "wait 0.65", "steer 1 0", "wait 0.5");
        Assert.True(Game.tutorialLines.targetArray[0].isEaten);
        Assert.Equal(10, Game.player.score);
        Assert.Equal(State.PAUSED, Game.gameState);
        Assert.Same(Game.tutorialLines.targetArray[1], Game.tutorialLines.currentTarget);

        // The second loop finishes the tutorial. It is saved as finished but not skipped, and a
        // Classic round starts under the typed name.
        Do("tap TutorialControls", "wait 0.2", "steer 0 -1", "wait 0.2", "steer 1 0", "wait 0.65", "steer 0 1", "wait 0.5", "steer -1 0", "wait 0.65", "steer 0 -1", "wait 1.5");
        Assert.True(Game.tutorialLines.targetArray[1].isEaten);
        Assert.True(Save.isTutorialFinished);
        Assert.False(Save.isSkippedTutorial);
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
        Assert.Equal("Ann", Text("Player/Ann/NameText"));
    }

    [Fact]
    public void SteeringALoopAroundATargetEatsItScaledByTheLevelsScoreFactor()
    {
        Start(afterTutorial: true);
        // A score factor of 1.5 turns the target's 10 points into 15.
        Game.gameConfig.levels[0].scoreFactor = 1.5f;
        StartRound();
        int startLevel = Game.player.currentLevel, startParts = Game.player.bodyParts.Count;

        Do(EliminationLoop);
        Target eaten = EatenByPlayer();
        Assert.Equal(10f, eaten.eatScore);
        Assert.Equal(15, Game.player.score);
        Assert.Equal("15", Game.player.scoreText.text);
        // The "+15" gain text appears as a child of the game panel's gain score parent.
        Assert.Contains("+15", UIManager.Instance.gamePanel.gainScoreParent.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        Assert.True(Game.player.currentLevel > startLevel);
        Assert.True(Game.player.bodyParts.Count > startParts);
        // The mesh collider is active while the eat is in progress.
        Assert.True(Game.player.meshCollider.gameObject.activeSelf);

        float y = eaten.transform.localPosition.y;
        Do("wait 0.5");
        // After the eat, the target sinks, and 2.5 s later it is hidden and the collider is off.
        Assert.True(eaten.transform.localPosition.y < y);
        Do("wait 2");
        Assert.False(eaten.meshRenderer.enabled);
        Assert.False(Game.player.meshCollider.gameObject.activeSelf);
    }

    [Fact]
    public void AiSnakesEatTargetsAndTheLeaderboardCrownsSkullsAndArrowsFollowTheScores()
    {
        Start(afterTutorial: true);
        StartRound();
        // At the start of the round, no AI head is on screen.
        Assert.All(AiSnakes, s => Assert.False(s.headCube1Renderer.isVisible));
        // Arrows are checked only for snakes ranked in the top three.
        SnakeArrowIndicator[] leaders = Game.snakeArrowIndicatorList.Where(a => Array.IndexOf(Ranked, a.mySnake) < 3).ToArray();
        Assert.NotEmpty(leaders);
        foreach (SnakeArrowIndicator arrow in leaders)
        {
            Assert.True(arrow.GetComponent<Image>().enabled);
            // The cosine of the arrow's z angle is positive when it points right. Its sign must
            // match whether the snake is right or left of the player.
            float side = Mathf.Cos(arrow.transform.localEulerAngles.z * Mathf.Deg2Rad);
            Assert.Equal(Math.Sign(arrow.mySnake.transform.position.x - Game.player.transform.position.x), Math.Sign(side));
        }

        Do("wait 8");
        Assert.Contains(AiSnakes, s => s.score > 0 && s.currentLevel > Game.GetCurrentLevel().startLevel);
        Assert.Contains(Game.GetCurrentLevel().targetArray, t => t.isEaten);
        // The listed scores are all snake scores in descending order.
        Assert.Equal(Game.snakeList.Select(s => s.score).OrderByDescending(s => s), Game.listedScores);
        foreach (InGameLeaderboardItem item in Game.leaderboardItemList)
        {
            // Each leaderboard item sits under the position slot of its snake's rank.
            Assert.Same(UIManager.Instance.gamePanel.leaderboardPositionArray[Array.IndexOf(Ranked, item.mySnake)], item.transform.parent);
            Assert.Equal(item.mySnake.score.ToString(), item.scoreText.text);
        }
        Assert.True(Ranked[0].goldCrown.activeSelf);
        Assert.True(Ranked[1].silverCrown.activeSelf);
        Assert.True(Ranked[2].bronzeCrown.activeSelf);
        // Fourth place carries the skull in this Elimination round.
        Assert.True(Ranked[3].skullIcon.activeSelf);
    }

    // ---- the rules they rest on ----

    [Fact]
    public void TutorialSkipButtonShowsAfter20SecondsAndSkippingWithAnEmptyNameStartsTheGameUnderTheDefaultName()
    {
        Start();
        // The name is typed empty. At 19.5 s the Skip button is still hidden, so tapping it
        // throws.
        Do("type FirstPanel/NameInputField", "tap FirstPanel/PlayButton", "wait 19.5");
        Assert.Contains("not shown", Assert.ThrowsAny<Exception>(() => Program.Execute("tap SkipTutorialButton")).Message);

        // At 20 s the Skip button can be tapped. The game then starts under the default name, and
        // the skip is saved.
        Do("wait 0.5", "tap SkipTutorialButton", "wait 1.5");
        Assert.True(Save.isTutorialFinished);
        Assert.True(Save.isSkippedTutorial);
        Assert.Equal(Panel.Type.Game, Top);
        Assert.Equal("我是大蛇", Game.player.snakeName);
        Assert.False(Program.Find("SkipTutorialButton").activeInHierarchy);
    }

    [Fact]
    public void SteeringFollowsTheDragKeepsItsCourseWhenReleasedAndTurnsBackAtOnceAfterALongDrag()
    {
        Start(afterTutorial: true);
        StartRound();
        PlayerController controller = Game.playerController;

        Do("steer 1 0");
        Assert.Equal(Vector3.right, controller.lastDirection);
        Do("steer 0 1");
        Assert.Equal(Vector3.forward, controller.lastDirection);
        // "steer 0 0" is the release. The diagonal course is kept normalised, and the velocity
        // equals that direction times the movement speed.
        Do("steer -1 -1", "steer 0 0", "wait 0.3");
        Assert.Equal(new Vector3(-1f, 0f, -1f).normalized, controller.lastDirection);
        Assert.True(Vector3.Distance(controller.lastDirection * Game.player.movementSpeed, controller.GetComponent<Rigidbody>().velocity) < 0.01f);

        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // A touch at the screen centre, then a 400 px drag to the right.
        Input.SetTouch(true, centre);
        Input.SetTouch(true, centre + new Vector2(400f, 0f));
        Do("wait 0.1");
        Assert.Equal(Vector3.right, controller.lastDirection);
        // Moving back to 200 px is still right of the first touch, but the direction turns left at
        // once after the long drag.
        Input.SetTouch(true, centre + new Vector2(200f, 0f));
        Do("wait 0.1");
        Assert.Equal(Vector3.left, controller.lastDirection);
    }

    [Fact]
    public void GrowthPerEatenPointSlowsAsTheSnakeGrowsAndStopsAtTheLevelsMaxLevel()
    {
        Start(afterTutorial: true);
        StartRound();
        Snake player = Game.player;
        GameManager.Level level = Game.GetCurrentLevel();

        // 10 points adds 2 levels, 100 adds 20, and 110 adds only 21, so growth per point slows.
        Do(Eat(player, 10));
        Assert.Equal(level.startLevel + 2, player.currentLevel);
        Do(Eat(player, 90));
        Assert.Equal(level.startLevel + 20, player.currentLevel);
        Do(Eat(player, 10));
        Assert.Equal(level.startLevel + 21, player.currentLevel);
        float scale = player.transform.localScale.x;

        // A very large score stops at the level's max level. The body ends within 10 parts of it,
        // and the snake is scaled up.
        Do(Eat(player, 1000), "wait 1");
        Assert.Equal(level.maxLevel, player.currentLevel);
        Assert.InRange(player.bodyParts.Count, level.maxLevel, level.maxLevel + 10);
        Assert.True(player.transform.localScale.x > scale);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EatingSpeedsTheSnakeUpForLongerTheMoreObjectsOneLoopEats(bool eatsTheMostThatCounts)
    {
        Start(afterTutorial: true);
        StartRound();
        GameManager.GameConfigs config = Game.gameConfig;
        // Either the most objects that count toward a boost, with the longest boost time, or a
        // single object with the shortest boost time.
        int objects = eatsTheMostThatCounts ? config.maxEatenObjectCountForAcceleration : 1;
        float boostTime = eatsTheMostThatCounts ? config.snakeMaxEatSpeedTime : config.snakeMinEatSpeedTime;
        Snake player = Game.player;
        for (int i = 0; i < objects; i++)
            player.AddEatScore(10f);

        // 0.2 s before the boost should end, the speed is still raised. 0.1 s after the end it has
        // settled, and it stays there.
        Do("wait " + (boostTime - 0.2f));
        float boosted = player.movementSpeed;
        Do("wait 0.3");
        float settled = player.movementSpeed;
        Do("wait 0.5");
        Assert.Equal(settled, player.movementSpeed);
        Assert.True(boosted > settled + 0.01f);
    }

    [Fact]
    public void OffScreenAiEatsDropTargetsAtOnceAndPaceItsScoreOverTheTimeLeftUntilTheLevelItIsMeantToFail()
    {
        Start(afterTutorial: true);
        var levels = GameManager.remoteConfigManager.levelConfigData.levelConfigList;
        // The second level is made very long and the third very short. The loser limit is made so
        // high that the limit does not cap the failing AI.
        levels[1].roundTime = 1000f;
        levels[2].roundTime = 1f;
        levels[2].limitScoreForLoserAI = 100000;
        StartRound();
        Target[] targets = Game.GetCurrentLevel().targetArray;
        Material[] colours = targets.Select(t => t.meshRenderer.sharedMaterial).ToArray();
        // Steering away for 5 s keeps the AI snakes off screen, where they eat targets without a
        // loop.
        Do("steer 0 1", "wait 5");

        Assert.All(AiSnakes, s => Assert.False(s.headCube1Renderer.isVisible));
        Assert.Contains(targets, t => t.isEaten);
        for (int i = 0; i < targets.Length; i++)
        {
            // Off-screen eats hide a target at once and leave its material unchanged.
            Assert.Equal(targets[i].isEaten, !targets[i].meshRenderer.enabled);
            Assert.Same(colours[i], targets[i].meshRenderer.sharedMaterial);
        }
        // The AI meant to fail the third level paces its score over the time left until then,
        // landing between 100 and 2000.
        Snake lastLevelLoser = AiSnakes.Single(s => s.enemyBrain.failLevelId == 2);
        Assert.InRange(lastLevelLoser.score, 100, 2000);
    }

    /// <summary>
    /// Worked rows: failing this level uses the loser factor, so 100 × 0.5 = 50. Failing a later
    /// level uses the winner factor, so 100 × 1.5 = 150. For 37 × 1.5 = 55.5, the last digit is
    /// dropped to give 50. A better AI under SINGLE gives 100 × 2 = 200.
    /// </summary>
    [Theory]
    [InlineData(0, false, 100, 50)]
    [InlineData(1, false, 100, 150)]
    [InlineData(3, false, 37, 50)]
    [InlineData(2, true, 100, 200)]
    public void AiExtraScoreTakesItsRoleFactorAndDropsTheLastDigit(int failLevelId, bool better, int eatScore, int expected)
    {
        Start(afterTutorial: true);
        StartRound();
        Brain brain = AiSnakes[0].enemyBrain;
        brain.failLevelId = failLevelId;
        brain.isFirstBetter = better;
        brain.isSecondBetter = false;
        Game.betterAISettingsOfLevels[0] = GameManager.BetterAISetting.SINGLE;
        brain.loserAIScoreFactor = 0.5f;
        brain.winnerAIScoreFactor = 1.5f;
        brain.betterAIScoreFactor = 2f;

        Assert.Equal(expected, brain.CalculateNewEatScore(eatScore));
    }

    [Theory]
    [InlineData("EliminationButton", 1)]
    [InlineData("ClassicButton", 0)]
    public void TheLeaderboardReranksOnEveryScoreCrowningTheTopThreeAndMarkingTheSnakesAboutToBeOut(string mode, int skulls)
    {
        Start(afterTutorial: true);
        StartRound(mode);
        // At the start everyone has 0, and the player is listed first with the gold crown.
        Assert.Equal(Game.player.id, Game.listedIds[0]);
        Assert.True(Game.player.goldCrown.activeSelf);

        Snake last = Ranked.Last();
        // 500 points moves the last snake to first at once. The leaderboard bar reaches its slot
        // after 0.6 s.
        Do(Eat(last, 500));
        Assert.Same(last, Ranked[0]);
        Assert.True(last.goldCrown.activeSelf);
        Assert.False(last.skullIcon.activeSelf);
        Assert.True(Game.player.silverCrown.activeSelf);
        Do("wait 0.6");
        Assert.Same(UIManager.Instance.gamePanel.leaderboardPositionArray[0], Game.leaderboardItemList.Single(i => i.mySnake == last).transform.parent);
        // Skulls mark the last snakes, one in Elimination and none in Classic. Exactly three
        // snakes wear a crown.
        Assert.Equal(Ranked.Skip(Ranked.Length - skulls), Game.snakeList.Where(s => s.skullIcon.activeSelf));
        Assert.Equal(3, Game.snakeList.Count(s => s.goldCrown.activeSelf || s.silverCrown.activeSelf || s.bronzeCrown.activeSelf));
    }

    [Fact]
    public void TiedScoresKeepTheInGameLeaderboardBarsInPlace()
    {
        Start(afterTutorial: true);
        StartRound();
        // Equal scores are set directly, and PrintScores reranks them. No bar position may become
        // NaN.
        foreach (Snake snake in Game.snakeList)
            snake.score = 500;
        Game.PrintScores();
        Do("wait 0.5");
        Assert.All(Game.leaderboardItemList, i => Assert.False(float.IsNaN(i.barRectTransform.anchoredPosition.y)));
    }

    [Fact]
    public void EatenAndFallingTargetsComeBackInPlaceWhenThePlayerGivesUp()
    {
        Start(afterTutorial: true);
        // A 3 s round ends 2 s after the loop's eat.
        GameManager.remoteConfigManager.levelConfigData.levelConfigList[0].roundTime = 3f;
        StartRound();
        Target[] targets = Game.GetCurrentLevel().targetArray;
        Vector3[] places = targets.Select(t => t.transform.localPosition).ToArray();
        Do(EliminationLoop);
        Target eaten = EatenByPlayer();
        Do("wait 2");
        Assert.Equal(Panel.Type.TimeOut, Top);
        Assert.False(eaten.meshRenderer.enabled);

        // A visible, uneaten target is despawned with the player's skin to put it mid-fall when
        // the player gives up.
        Target falling = targets.First(t => !t.isEaten && t.meshRenderer.isVisible);
        falling.Despawn(Game.player.equippedSkin.properties);
        Do("tap GiveUpButton", "wait 2.5");
        Assert.Equal(Panel.Type.Main, Current);
        foreach (Target target in new[] { eaten, falling })
        {
            Assert.False(target.isEaten);
            Assert.True(target.meshRenderer.enabled);
            // Each target returns to its original local position, uneaten and shown, with its
            // colliders off.
            Assert.Equal(places[Array.IndexOf(targets, target)], target.transform.localPosition);
            Assert.All(target.colliderArray, c => Assert.False(c.enabled));
        }
    }

    [Fact]
    public void TargetHintsShowOnTheFirstRoundOnlyAndHideThreeSecondsIntoIt()
    {
        Start(afterTutorial: true);
        // The first icon of the first level.
        GameObject hint = Game.gameConfig.levels[0].targetIconArray[0].gameObject;
        Do("tap MainPanel/PlayButton", "tap EliminationButton", "wait 3");
        Assert.True(hint.activeInHierarchy);
        Do("wait 3");
        // The icon is shown at the start of the first round and hidden 3 s into it.
        Assert.False(hint.activeSelf);

        // With a play count of 1, the test expects the icon to switch itself off as soon as it is
        // activated.
        Game.playCount = 1;
        hint.SetActive(true);
        Assert.False(hint.activeSelf);
    }
}

/*
 * Checks the first-launch path: the first panel and camera show with no opened days and a name
 * list, entering a name and tapping Play starts the tutorial, and once the tutorial is finished a
 * restart opens the main menu without the first-scene camera.
 */
using UnityEngine;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void FirstRunOpensFirstPanelThenTheTutorialAndALaterRunOpensMain()
    {
        Start();
        Assert.Equal(Panel.Type.First, Top);
        Assert.True(Game.firstSceneCamera.gameObject.activeInHierarchy);
        Assert.Equal(0, Save.gameOpenedDaysCount);
        Assert.NotEmpty(Game.pNames);

        Do("type FirstPanel/NameInputField Ann", "tap FirstPanel/PlayButton");
        Assert.Equal(Panel.Type.Tutorial, Top);
        Assert.Equal(GameManager.GameState.TUTORIAL, Game.gameState);

        SaveManager.Instance.FinishTutorial();
        Restart();
        Assert.Equal(Panel.Type.Main, Top);
        Assert.Equal(GameManager.GameState.MENU, Game.gameState);
        Assert.False(Game.firstSceneCamera.gameObject.activeInHierarchy);
    }
}

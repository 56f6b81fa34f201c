// Drives the example in-process: a fresh data folder, the example's scene, its typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly List<string> exceptions = new List<string>();
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Host.Reset();
        UnityEngine.Random.InitState(1);
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception)
            exceptions.Add(message);
    }

    // Starts the game as a player does; afterTutorial starts it again with the tutorial finished.
    protected void Start(bool afterTutorial = false)
    {
        Host.RegisterScene(Scene.Build);
        Host.Run(0.1f);
        if (!afterTutorial)
            return;
        SaveManager.Instance.FinishTutorial();
        Restart();
    }

    // Quits and starts the game again on the same data folder.
    protected void Restart()
    {
        Host.Quit();
        Host.Reset();
        UnityEngine.Random.InitState(1);
        Host.RegisterScene(Scene.Build);
        Host.Run(0.1f);
    }

    // Runs typed commands as the example does: each followed by 0.1 s of frames.
    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Execute(line);
            Host.Run(0.1f);
        }
    }

    protected static GameManager Game => GameManager.Instance;
    protected static SaveState Save => SaveManager.Instance.state;
    protected static Panel.Type Top => UIManager.Instance.GetTopPanelOrPopupType();
    protected static Panel.Type Current => UIManager.Instance.GetCurrentPanelType();
    protected static T Get<T>(string path) where T : Component => Program.Find(path).GetComponent<T>();
    protected static string Text(string path) => Get<TMPro.TMP_Text>(path) is TMPro.TMP_Text t ? t.text : Get<UnityEngine.UI.Text>(path).text;

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        Assert.Empty(exceptions);
    }
}

/*
 * Shows two readings each frame: the mean frame time since the last reset, and a smoothed recent
 * frame time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public Text fpsText;
    private float totalDeltaTime;
    private float frameDeltaTime;
    private float avgMSec;
    private float avgFps;
    private float frameMSec;
    private float frameFps;
    private int frameCount;
    private string text;
    private StringBuilder stringBuilder;

    private void Update()
    {
        frameCount++;
        totalDeltaTime += Time.unscaledDeltaTime;
        // This is a moving average that weights each new frame by 0.1. Right after a reset it
        // starts at 0, so a 20 ms first frame reads as 2 ms and 500 fps until the average settles.
        frameDeltaTime += ((Time.unscaledDeltaTime - frameDeltaTime) * 0.1f);

        avgMSec = totalDeltaTime / frameCount * 1000;
        avgFps = 1 / (totalDeltaTime / frameCount);

        frameMSec = frameDeltaTime * 1000;
        frameFps = 1.0f / frameDeltaTime;

        stringBuilder = new StringBuilder().AppendFormat("Avg: {0:0.0} ms ({1:0.} fps)\nFrame: {2:0.0} ms ({3:0.} fps)",
         avgMSec, avgFps, frameMSec, frameFps);

        fpsText.text = stringBuilder.ToString();
    }

    public void ResetCounter()
    {
        frameCount = 0;
        totalDeltaTime = 0;
        frameDeltaTime = 0;
    }
}

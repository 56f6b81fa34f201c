/*
 * Drives the guided first level: CustomStart picks the first entry of targetArray, points the
 * ghost and a bobbing indicator at it and holds the player's input, then Update moves through the
 * targets as each one is eaten. When the player's head enters this object's trigger, play pauses
 * and the ghost is shown. When the last target is eaten, or FinishTutorial(true) is called for a
 * skip, the tutorial is saved as finished, time and outcome analytics are sent, and one second
 * later the real game starts. Update, OnTriggerEnter and FinishTutorial all do nothing once
 * SaveManager's isTutorialFinished flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalraVo.TransportLayer;
using DG.Tweening;
using UnityEngine;
using Object = System.Object;

public class TutorialLines : MonoBehaviour
{
    private const string FINISHED_TUTORIAL_KEY = "FinishedTutorial";

    private List<GameObject> lineObjects;
    public Transform spawnPoint;
    public Transform targetIndicator;
    public MeshCollider meshCollider;

    public GameObject skipButton;

    public Target[] targetArray;
    public GameObject ghost;
    public Animator ghostAnimator;

    [HideInInspector] public Collider pauseCollider;

    [HideInInspector] public Target currentTarget;

    Tweener targetIndicatorTween;
    Tween skipButtonTween;
    /// <summary>
    /// Index into targetArray of the target the player is steered to; it only ever grows, one step
    /// per frame while the current target is already eaten.
    /// </summary>
    private int currentTargetIndex = 0;

    /// <summary>
    /// Reset to 0 whenever play is paused for the ghost or the tutorial ends.
    /// </summary>
    [HideInInspector] public int loopStartFinishCounter;
    [HideInInspector] public bool isStarted;

    [HideInInspector] public Vector2 stoppedDragPosition;
    [HideInInspector] public bool isFirstDown = true;
    bool firstTargetEaten = false;

    Snake ghostSnake;

    /// <summary>
    /// Clearing isStarted keeps Update idle until CustomStart runs again.
    /// </summary>
    private void OnEnable()
    {
        isStarted = false;
        targetIndicator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Seconds added up in Update while the tutorial is started and unfinished; they are reported
    /// as whole seconds when it ends.
    /// </summary>
    float tutorialTime;
    public void CustomStart()
    {
        pauseCollider = GetComponent<Collider>();
        pauseCollider.enabled = true;
        currentTargetIndex = 0;
        ghostSnake = ghostAnimator.GetComponent<Snake>();
        currentTarget = targetArray[currentTargetIndex];
        ghostSnake.SetGhostTarget(currentTarget);
        lineObjects = new List<GameObject>();
        // The bound stops one short, so every child except the last one is collected.
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            lineObjects.Add(transform.GetChild(i).gameObject);
        }

        // Killing any earlier tween before a new one is made keeps two endless loops from moving
        // the indicator at once when CustomStart runs again.
        if (targetIndicatorTween != null) targetIndicatorTween.Kill();
        if (GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            // Only the height changes here, one unit above the target mesh's height; the relative
            // yoyo tween then bobs it one more unit up and back every half second, so for a mesh 2
            // units tall it moves between 3 and 4.
            targetIndicator.localPosition = new Vector3(targetIndicator.localPosition.x,
                currentTarget.meshRenderer.bounds.size.y + 1, targetIndicator.localPosition.z);
            targetIndicatorTween = targetIndicator.DOLocalMoveY(1, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);

            GameManager.Instance.playerController.GoForward();
            GameManager.Instance.playerController.DisableInput();

            skipButton.SetActive(false);
            // The skip button stays hidden for the first 20 seconds; FinishTutorial kills this
            // delayed call so the button cannot come back afterwards.
            skipButtonTween = DOVirtual.DelayedCall(20, () => skipButton.SetActive(true));
        }

        isStarted = true;
    }

    void Update()
    {
        if (!SaveManager.Instance.state.isTutorialFinished && isStarted)
        {
            tutorialTime += Time.deltaTime;
            // When the current target is eaten and others remain, the index moves on; if the next
            // one is already eaten too, the indicator and camera are left alone and the next frame
            // moves on again. With three targets and the second already eaten, eating the first
            // lands on the third one frame later.
            if (currentTarget.isEaten)
            {
                if (currentTargetIndex < targetArray.Length - 1)
                {
                    if (!firstTargetEaten)
                    {
                        firstTargetEaten = true;
                    }

                    currentTargetIndex += 1;
                    currentTarget = targetArray[currentTargetIndex];
                    if (!currentTarget.isEaten)
                    {
                        targetIndicatorTween.Kill();
                        targetIndicator.localPosition = new Vector3(currentTarget.transform.localPosition.x,
                            currentTarget.meshRenderer.bounds.size.y + 1,
                            currentTarget.transform.localPosition.z);
                        targetIndicatorTween = targetIndicator.DOLocalMoveY(1, 0.5f).SetRelative()
                            .SetLoops(-1, LoopType.Yoyo);

                        GameManager.Instance.cameraController.FocusToPosition(currentTarget.transform.position, 1.3f,
                            null);
                        if (Input.GetMouseButton(0))
                        {
                            stoppedDragPosition = Input.mousePosition;
                        }

                        isFirstDown = true;
                    }

                    // The ghost is retargeted on every step, including steps over targets that are
                    // already eaten.
                    ghostAnimator.SetTrigger("NextObject");
                    ghostSnake.SetGhostTarget(currentTarget);
                }
                else if (!SaveManager.Instance.state.isTutorialFinished)
                {
                    // Reached once the last target in targetArray is eaten.
                    ghost.SetActive(false);
                    UIManager.Instance.tutorialPanel.ShowTutorialFinishText();
                    FinishTutorial(false);
                }
            }
        }
    }

    IEnumerator StartGameCoroutine()
    {
        yield return new WaitForSeconds(1f);
        StartGame();
    }
    
    /// <summary>
    /// Ends the tutorial run through the player with GAME_FINISHED before starting a new game of
    /// the type in gameTypeAfterTutorial.
    /// </summary>
    private void StartGame()
    {
        UIManager.Instance.tutorialPanel.HideTutorialFinishText();
        GameManager.Instance.player.OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
        GameManager.Instance.StartGame(0, GameManager.Instance.gameConfig.gameTypeAfterTutorial);
    }

    public void FinishTutorial(bool skipped)
    {
        // The saved flag guards the whole method, so once it is set, further calls do nothing.
        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            if (skipButtonTween != null) skipButtonTween.Kill();
            skipButton.SetActive(false);
            SaveManager.Instance.FinishTutorial();
            targetIndicator.gameObject.SetActive(false);
            GameManager.Instance.playerController.DisableInput();
            GameManager.Instance.playerController.Stop();
            GameManager.Instance.player.OnGameStopped();
            GameManager.Instance.PauseGame();

            loopStartFinishCounter = 0;
            UIManager.Instance.tutorialPanel.TutorialTextCloseAnim();
            AppTrackingAnalyticUtility.TutorialCompletedEvent();
            
            // A skip reports how many entries of targetArray were eaten, while a completion stores
            // the elapsed time in the save. Both report the time cut to whole seconds, so 12.7
            // seconds is sent as 12.
            if (skipped)
            {
                SaveManager.Instance.SkipTutorial();
                AnalyticUtility.SendEvent("GD_Player_Tutorial_Skipped", new AnalyticPlatform[1]);
                AnalyticUtility.LogGD_PlayerEvent("Tutorial","Skipped");
                int eatenObjectCount = 0;
                for (int i = 0; i < targetArray.Length; i++)
                {
                    if (targetArray[i].isEaten) eatenObjectCount++;
                }
                
                AnalyticUtility.SendEvent("GD_Player_Tutorial_EatenObjectCount",eatenObjectCount);
                AnalyticUtility.LogGD_PlayerEvent("Tutorial","EatenObjectCount",eatenObjectCount);
            }
            else
            {
                SaveManager.Instance.SetTutorialTime(tutorialTime);
                AnalyticUtility.SendEvent("GD_Player_Tutorial_Completed", new AnalyticPlatform[1]);
                AnalyticUtility.LogGD_PlayerEvent("Tutorial","Completed");
            }
            AnalyticUtility.SendEvent("GD_Player_Tutorial_FinishTime",(int)tutorialTime);
            AnalyticUtility.LogGD_PlayerEvent("Tutorial","FinishTime",(int)tutorialTime);

            // The one-second wait in StartGameCoroutine leaves the finish text on screen until
            // StartGame hides it.
            StartCoroutine(StartGameCoroutine());
        }
    }

    /// <summary>
    /// A collider tagged HeadTrigger pauses play, centres the camera on the current target and
    /// shows the ghost. pauseCollider is then disabled, so this fires once per CustomStart, which
    /// turns it back on.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            if (other.CompareTag("HeadTrigger"))
            {
                GameManager.Instance.cameraController.FocusToPosition(currentTarget.transform.position, 1, null);
                pauseCollider.enabled = false;
                loopStartFinishCounter = 0;
                GameManager.Instance.playerController.Stop();
                GameManager.Instance.PauseGame();
                ghost.SetActive(true);
                isFirstDown = true;
            }
        }
    }

    /// <summary>
    /// Calls OnDrawMesh on every target not yet eaten and skips the eaten ones.
    /// </summary>
    public void SaveTargetTransforms()
    {
        for (int i = 0; i < targetArray.Length; i++)
        {
            if (!targetArray[i].isEaten)
            {
                targetArray[i].OnDrawMesh();
            }
        }
    }
}

/*
 * Resumes a paused tutorial step when the player touches the screen or drags far enough. A pointer
 * down counts only while tutorialLines.isFirstDown is set; a drag counts once it is more than 150
 * pixels from stoppedDragPosition. StartSnake resumes into TUTORIAL and, once the camera leaves
 * focus, enables input, moves the player forward and closes the controls hint.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialControls : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        if(GameManager.Instance.gameState == GameManager.GameState.PAUSED && !SaveManager.Instance.state.isTutorialFinished && GameManager.Instance.tutorialLines.loopStartFinishCounter >= 1 && GameManager.Instance.tutorialLines.isFirstDown)
        {
            StartSnake();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Vector2.Distance(eventData.position, GameManager.Instance.tutorialLines.stoppedDragPosition) > 150f && GameManager.Instance.gameState == GameManager.GameState.PAUSED && !SaveManager.Instance.state.isTutorialFinished && GameManager.Instance.tutorialLines.loopStartFinishCounter >= 1)
        {
            StartSnake();
        }
    }

    public void StartSnake()
    {
        GameManager.Instance.ResumeGame(GameManager.GameState.TUTORIAL);
        // Clearing the flag stops later taps from starting the snake again; the state is no longer
        // PAUSED either.
        GameManager.Instance.tutorialLines.isFirstDown = false;
        GameManager.Instance.cameraController.DisableFocus(() => 
        {
            GameManager.Instance.playerController.EnableInput();
            GameManager.Instance.playerController.GoForward();
            UIManager.Instance.tutorialPanel.CloseControlsInfo();
        });
    }
}

/*
 * Keeps the camera at an offset from Target, where the offset is a fixed vector scaled by
 * offsetFactor and eased toward its new value on each physics step. The tween methods move the
 * camera with DOTween and set isTweeningMovement, so the follow step stays idle until the tween
 * completes. ChangeZoom, ResetZoom and SetOffsetFactor only change offsetFactor, and the follow
 * step then eases to it.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour
{
    Vector3 _initialOffset;
    public Transform Target;
    Vector3 _currentOffset;
    Vector3 newOffset;

    [HideInInspector]
    public float offsetFactor;
    [HideInInspector]
    public float lerpFactor;
    bool isTweeningMovement;

    GameManager.Level tempLevel;

    Tween cameraTween;

    private void Awake() 
    {
        // This is the base offset at offsetFactor 1, and every later offset is this vector times a
        // factor.
        _initialOffset = new Vector3(0,18.53f,-25.53f) - Target.transform.position;
        lerpFactor = GameManager.Instance.gameConfig.cameraLerpFactor;
        offsetFactor = 0.1f;
        newOffset = _initialOffset * offsetFactor;
        _currentOffset = newOffset;
    }

    private void FixedUpdate() 
    {
       if(Target && !isTweeningMovement)
       {
            newOffset = _initialOffset * offsetFactor;
            // Each step closes deltaTime*lerpFactor of the gap. With a fixed step of 0.02 and a
            // lerpFactor of 5, the offset moves 10% of the way per step.
            _currentOffset = Vector3.Lerp(_currentOffset, newOffset, Time.deltaTime * lerpFactor);
            transform.position = Target.transform.position + _currentOffset;       
       }
    }

    public void TweenHorizontalMovement(TweenCallback Callback = null)
    {
        isTweeningMovement = true;
        // Setting the stored offset to its target value means following resumes after the tween
        // without further easing.
        _currentOffset = _initialOffset * offsetFactor;
        transform.DOMove(Target.transform.position + _currentOffset, 1.5f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            isTweeningMovement = false;
            if(Callback != null)
            {
                Callback();
            }
        });
    }

    public void FocusToPosition(Vector3 pos, float extraOffsetFactor, TweenCallback Callback = null)
    {
        CameraDOMove(pos, 0.5f, extraOffsetFactor, () => 
        {
            if(Callback != null)
            {
                Callback();
            }

            if(GameManager.Instance.gameState == GameManager.GameState.PAUSED)
            {
                // Keeps following suspended while paused, so the camera stays on the focused
                // position instead of returning to Target.
                isTweeningMovement = true;
            }
        });
    }

    public void DisableFocus(TweenCallback Callback = null)
    {
        // A factor of 1 puts the camera back at its normal follow offset from Target.
        CameraDOMove(Target.transform.position, 0.5f, 1f, Callback);
    }

    void CameraDOMove(Vector3 pos, float time, float extraOffsetFactor, TweenCallback Callback = null)
    {
        // Killing the running tween first stops two tweens moving the camera at once, and the old
        // tween's OnComplete does not run.
        if (cameraTween != null && cameraTween.IsActive()) {
            cameraTween.Kill();
        }

        isTweeningMovement = true;
        _currentOffset = _initialOffset * offsetFactor;
        cameraTween = transform.DOMove(pos + _currentOffset * extraOffsetFactor, time).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            isTweeningMovement = false;
            if(Callback != null)
            {
                Callback();
            }
        });
    }

    public void ChangeZoom(int snakeLevel) 
    {
        tempLevel = GameManager.Instance.GetCurrentLevel();
        if(snakeLevel > tempLevel.maxLevel) 
        {
            snakeLevel = tempLevel.maxLevel;
        }
        // The factor grows linearly per level above startLevel, and only the upper end is clamped,
        // at maxLevel. For example, minZoom 0.1, increase 0.02, startLevel 1 and snakeLevel 6 give
        // 0.2.
        offsetFactor = tempLevel.minZoom + tempLevel.cameraOffsetFactorIncrease * (snakeLevel - tempLevel.startLevel);
    }

    public void ResetZoom(int level) 
    {
        offsetFactor = GameManager.Instance.gameConfig.levels[level].cameraMenuZoom;
    }

    public void SetOffsetFactor(float offsetFactor)
    {
        this.offsetFactor = offsetFactor;
    }
}

/*
 * Bobs a marker up and down by twice its scale, and hides it on enable once the tutorial is
 * finished and a game has been played.
 */
using DG.Tweening;
using UnityEngine;

public class TargetIcon : MonoBehaviour
{
    private void OnEnable()
    {
        if (SaveManager.Instance.state.isTutorialFinished && GameManager.Instance.playCount > 0)
        {
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        transform.DOLocalMoveY((2 * transform.localScale.x), 0.5f).SetLoops(-1, LoopType.Yoyo).SetRelative();
    }

    public void Deactivate(float time)
    {
        DOVirtual.DelayedCall(time, () =>
        {
            gameObject.SetActive(false);
        });
    }
}

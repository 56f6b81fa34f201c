/*
 * Plays a short banner notice: a filter slides down from above, then either the thanks banner or
 * the not-complete banner slides in from the left, holds for 2 seconds and slides out, and the
 * filter slides back up before the object deactivates itself. Calling Show again kills any running
 * sequence and resets all three positions first.
 */
using DG.Tweening;
using UnityEngine;

public class RewardedNotificationPanel : Panel {
    public RectTransform filterRectTransform;
    public RectTransform thanksBannerRectTransform;
    public RectTransform notCompleteBannerRectTransform;

    Vector2 tempAnchoredPos;
    Sequence panelSequence;

    public void Show(bool isSuccess) {
        gameObject.SetActive(true);
        if (panelSequence != null && panelSequence.IsActive()) {
            panelSequence.Kill();
        }

        tempAnchoredPos = filterRectTransform.anchoredPosition;
        // Starts the filter above its resting place by its own height plus 300, so it begins fully
        // out of view.
        tempAnchoredPos.y = filterRectTransform.sizeDelta.y + 300f;
        filterRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = thanksBannerRectTransform.anchoredPosition;
        // Both banners are moved off to the left by their width plus 300, though only one
        // animates, so the other is never left visible from an earlier call.
        tempAnchoredPos.x = -thanksBannerRectTransform.sizeDelta.x - 300f;
        thanksBannerRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = notCompleteBannerRectTransform.anchoredPosition;
        tempAnchoredPos.x = -notCompleteBannerRectTransform.sizeDelta.x - 300f;
        notCompleteBannerRectTransform.anchoredPosition = tempAnchoredPos;

        panelSequence = DOTween.Sequence();
        panelSequence.Append(filterRectTransform.DOAnchorPosY(0, 0.25f));
        if (isSuccess) {
            // Total run time is 0.25s filter in, 0.25s banner in, 2s hold from SetDelay, 0.25s
            // banner out and 0.25s filter out, 3 seconds in all.
            panelSequence.Append(thanksBannerRectTransform.DOAnchorPosX(0, 0.25f)).Append(
                thanksBannerRectTransform.DOAnchorPosX(-thanksBannerRectTransform.sizeDelta.x - 300f, 0.25f).SetDelay(2f)
            );
        } else {
            panelSequence.Append(notCompleteBannerRectTransform.DOAnchorPosX(0, 0.25f)).Append(
                notCompleteBannerRectTransform.DOAnchorPosX(-notCompleteBannerRectTransform.sizeDelta.x - 300, 0.25f).SetDelay(2f)
            );
        }

        panelSequence.Append(filterRectTransform.DOAnchorPosY(filterRectTransform.sizeDelta.y + 300f, 0.25f)).OnComplete(()=> {
            gameObject.SetActive(false);
        });
    }
}
